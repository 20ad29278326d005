using System;
using System.Collections.Generic;
using System.IO;
using SocketIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: plays the engine's part of loading scenes and prefabs. Boot registers every scene
/// and prefab the scripts load and builds the persistent object; Execute runs one typed command.
/// </summary>
public static partial class Host
{
    /// <summary>Registers the scenes and prefabs and builds the persistent object, without opening a scene.</summary>
    public static void Boot()
    {
        string dir = Environment.GetEnvironmentVariable("HOST_DATA_DIR");
        if (string.IsNullOrEmpty(dir))
            dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cardgame");
        Directory.CreateDirectory(dir);
        Engine.PersistentDataPath = dir;

        RegisterPrefabs();
        Engine.RegisterScene("Login", BuildLogin);
        Engine.RegisterScene("Avatar", BuildAvatar);
        Engine.RegisterScene("HomeScene", BuildHome);
        Engine.RegisterScene("HowToPlay", () => BuildTable(true));
        Engine.RegisterScene("GameScene", () => BuildTable(false));
        Engine.RegisterScene("GamePlay", BuildGamePlay);

        Engine.Build(BuildPersistent);
    }

    /// <summary>
    /// The object that lives across scenes: GeneralFunction with its views and socket, the web
    /// service, the sign-in managers, localisation, invitations, the store and the sound settings.
    /// </summary>
    static void BuildPersistent()
    {
        sceneButtons = false;
        GameObject root = Obj("GeneralFunction");
        root.AddComponent<WebSeviceData>();
        Fill(root.AddComponent<LocalizationManager>());
        SocketIOComponent socket = root.AddComponent<SocketIOComponent>();

        GeneralFunction gf = root.AddComponent<GeneralFunction>();
        gf.socketIo = socket;
        Fill(gf);
        gf.blankSprite = Resources.Load<Sprite>("blank");
        foreach (GameObject v in new[] { gf.loadingView1, gf.loadingView2, gf.networkError, gf.maintenanceView }) v.SetActive(false);
        Label(gf.maintenanceView.transform, string.Empty, "message");
        gf.toastView.alpha = 0;
        UnderPrefix(gf, "confirmDialog", "CD");
        Under(gf, "CDYesBtn", "CDYesLbl");
        Under(gf, "CDNoBtn", "CDNoLbl");

        root.AddComponent<FBManger>();
        root.AddComponent<GoogleManager>();

        InviteFriendManager ifm = Add<InviteFriendManager>("InviteFriendManager", root.transform);
        ifm._prefab = Asset<InvitationItem>("Host/InvitationItem");
        Under(ifm, "_popup", "_content");

        InAppPurchaseManager iap = Add<InAppPurchaseManager>("InAppPurchaseManager", root.transform);
        iap.buySilverPrefab = Resources.Load<GameObject>("Host/StoreItem");
        iap.buyGoldPrefab = iap.buySilverPrefab;
        iap.buyDiamondPrefab = iap.buySilverPrefab;
        iap.convertDiamondPrefab = iap.buySilverPrefab;
        iap.convertDiamondList = new List<ConvertDiamondOption>
        {
            new ConvertDiamondOption { diamonds = 10, silver = 10000 },
            new ConvertDiamondOption { diamonds = 50, silver = 60000 },
            new ConvertDiamondOption { diamonds = 100, silver = 130000 },
        };
        // The item lists stay outside the (inactive) popup: the script reads labels from new items
        // with GetComponentsInChildren, which finds active objects only.
        Under(iap, "inAppPopup", "buyChipToggle", "buyGoldToggle", "buyDiamondToggle", "convertDiamondToggle");
        ShownWith(iap, "inAppPopup", "convertDiamondContent", "buySilverContent", "buyDiamondContent", "buyGoldContent");
        UnderPrefix(iap, "convertDiamondPopup", "CD_");
        Group(iap.buyChipToggle, iap.buyGoldToggle, iap.buyDiamondToggle, iap.convertDiamondToggle);

        SoundSetting ss = Add<SoundSetting>("SoundSetting", root.transform);
        // The toggles stay outside the (inactive) popup: their images are found with GetComponentInChildren.
        Under(ss, "toggleGroup", "vibrationToggle", "ttsToggle", "disableAllToggle", "backgroundMusicToggle", "effectSoundToggle", "playerTurnSoundToggle");
    }

    /// <summary>Puts the toggles in one ToggleGroup, so turning one on turns the others off.</summary>
    static void Group(params Toggle[] toggles)
    {
        GameObject parent = toggles[0].transform.parent.gameObject;
        ToggleGroup g = parent.GetComponent<ToggleGroup>() ?? parent.AddComponent<ToggleGroup>();
        foreach (Toggle t in toggles) t.group = g;
    }

    /// <summary>Item prefabs that scenes and the persistent object hold, registered under Host/.</summary>
    static void RegisterItemPrefabs()
    {
        Engine.RegisterPrefab("Host/InvitationItem", () => Add<InvitationItem>("InvitationItem").gameObject);
        Engine.RegisterPrefab("Host/InviteFriendItem", () => Add<InviteFriendItem>("InviteFriendItem").gameObject);
        Engine.RegisterPrefab("Host/LeaderboardItem", () =>
        {
            LeaderboardItem li = Add<LeaderboardItem>("LeaderboardItem");
            li.statusColor = new[] { Color.gray, Color.green, Color.yellow, Color.red };
            return li.gameObject;
        });
        // A store or diamond-conversion row: two labels (name, price) then the buy button.
        Engine.RegisterPrefab("Host/StoreItem", () =>
        {
            GameObject go = Obj("StoreItem");
            Label(go.transform, string.Empty, "label");
            Label(go.transform, string.Empty, "price");
            AddTo(Obj("buyBtn", go.transform), typeof(Button));
            return go;
        });
    }
}

using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The menu scenes: Login, Avatar and HomeScene.</summary>
public static partial class Host
{
    static void BuildLogin()
    {
        sceneButtons = true;
        Add<LoginScene>("LoginScene");
    }

    static void BuildAvatar()
    {
        sceneButtons = true;
        AvatarScene a = Add<AvatarScene>("AvatarScene");
        Transform models = Obj("Models", a.transform).transform;
        for (int i = 1; i <= 5; i++)
        {
            a.maleList.Add(Model("Players/Boy" + i, models));
            a.femaleList.Add(Model("Players/Girl" + i, models));
        }
        // Index 0 is female, 1 male (GameManager.PlayerGender).
        Transform gender = Obj("Gender", a.transform).transform;
        a.genderToggle.Add(Add<Toggle>("female", gender));
        a.genderToggle.Add(Add<Toggle>("male", gender));
        Group(a.genderToggle.ToArray());
        a.fbBtn.AddComponent<Image>();
        a.fbBtn.AddComponent<Button>().onClick.AddListener(a.OnFBBtn);
    }

    static GameObject Model(string path, Transform parent)
    {
        GameObject m = Object.Instantiate(Resources.Load<GameObject>(path), parent);
        m.name = path.Substring(path.IndexOf('/') + 1);
        m.SetActive(false);
        return m;
    }

    static void BuildHome()
    {
        sceneButtons = true;
        HomeScene h = Add<HomeScene>("HomeScene");
        h.invitationContainer.SetActive(false);
        Under(h, "invitationContainer", "invitationText");
        Under(h, "ETC_Popup", "ETC_codeInput");

        // Seven daily-bonus items in a row, each with two labels (day, amount) and an "Earned" mark;
        // outside the (inactive) popup, since the labels are found with GetComponentsInChildren.
        Transform row = Obj("bonusItems", h.transform).transform;
        for (int i = 0; i < 7; i++)
        {
            GameObject item = Obj("day" + (i + 1), row);
            Label(item.transform, string.Empty, "day");
            Label(item.transform, string.Empty, "amount");
            Obj("Earned", item.transform, false);
            h.bonusItems.Add(item);
        }
        Under(h, "dailyBonus", "dailyBonusMessage");
        ShownWith(h, "dailyBonus", "bonusItems");

        // One toggle per language, in the order of the localisation data.
        Transform langs = Obj("languages", h.transform).transform;
        foreach (JSONObject language in new JSONObject(Resources.Load<TextAsset>("Localization").text).GetField("Languages").list)
            h.settingLanguageToggles.Add(Add<Toggle>(language.GetField("Name").MyStr, langs));
        Group(h.settingLanguageToggles.ToArray());

        CreateTableDialoag ct = Add<CreateTableDialoag>("CreateTableDialoag");
        Under(ct, "createTablePopup", "CTVariationToggle", "ChipsLbl", "MinLbl", "MaxLbl", "RightLbl", "LeftLbl", "slider", "createTableBtn");

        LeaderboardManger lb = Add<LeaderboardManger>("LeaderboardManger");
        lb.prefab = Asset<LeaderboardItem>("Host/LeaderboardItem");
        Under(lb, "popup", "silverToggle", "goldToggle", "silverContent", "goldContent", "loadingView");
        lb.loadingView.SetActive(false);
        Group(lb.silverToggle, lb.goldToggle);

        ShareDialoagManager sd = Add<ShareDialoagManager>("ShareDialoagManager");
        UnderPrefix(sd, "ECD_Dialog", "ECD_");
        Wire(sd.SD_EnterCodeBtn, sd.ECD_Dialog.Open);
    }
}

/*
 * Registers prefab factories under Resources-style paths and builds three scenes from code with
 * blank art: GameScene and HowToPlay through BuildTable, and the local hand table through
 * BuildGamePlay. BuildTable creates five seats with Seat. It reaches the scene script's fields by
 * name through Field and SetField, so one routine serves both scene types, and it hands HowToPlay
 * on to BuildTutorial. Wire gives plain objects Buttons that call scene methods, and both scene
 * builders set the shared sceneButtons flag.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The table scenes (GameScene, HowToPlay), the local hand table (GamePlay) and the prefabs the
/// scripts load by path, all with blank art.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// Eight descriptions, copied in this order into GameScene.varitioanInfoString by BuildTable.
    /// </summary>
    static readonly string[] VariationInfo =
    {
        "Simple: the usual ranking of three-card hands.",
        "AK47: every Ace, King, Four and Seven is a joker.",
        "Joker: the card shown on the table and every card of its value are jokers.",
        "Lowest joker: the lowest card in each hand is a joker.",
        "Face off: only cards from Ten to Ace are dealt.",
        "999: the hand whose points come closest to 999 wins.",
        "Muflis: the lowest hand wins.",
        "4X boot: the boot is four times the usual amount.",
    };

    /// <summary>
    /// These are the paths the scripts load with Resources.Load: "Dealers/Dealer1" to
    /// "Dealers/Dealer3" from DealerManager.dealerModelPaths, and "Chips/Chip" from
    /// ChipViewManager.chipPrefabPath.
    /// </summary>
    static void RegisterPrefabs()
    {
        RegisterItemPrefabs();
        for (int i = 1; i <= 5; i++)
        {
            // Each pass gets its own copy because the lambdas run later; if they captured i
            // itself, every factory would see the loop's final value, 6.
            int n = i;
            Engine.RegisterPrefab("Players/Boy" + n, () => PlayerModel("Boy" + n));
            Engine.RegisterPrefab("Players/Girl" + n, () => PlayerModel("Girl" + n));
        }
        for (int i = 1; i <= 4; i++)
        {
            int n = i;
            Engine.RegisterPrefab("ChipContainer/ChipContainer" + n, () =>
            {
                GameObject go = Obj("ChipContainer" + n);
                // Twice n chips, so ChipContainer3 asks for 6 and ChipContainer4 for 8.
                Many<Transform>("chips", n * 2, go.transform);
                return go;
            });
        }
        for (int i = 1; i <= 3; i++)
        {
            int n = i;
            Engine.RegisterPrefab("Dealers/Dealer" + n, () =>
            {
                GameObject go = Obj("Dealer" + n);
                // The Dealer sits on a child, not on the root, and DealerManager finds it with
                // GetComponentInChildren.
                Dealer d = Add<Dealer>("Model", go.transform);
                d.dealerName = "Dealer " + n;
                return go;
            });
        }
        Engine.RegisterPrefab("Chips/Chip", () => Obj("Chip"));
        // BuildGamePlay loads GamePlayManger.cardPrefab from this path.
        Engine.RegisterPrefab("Host/Card", () =>
        {
            // The table deals each copy its card; the prefab holds none.
            CardObject c = Add<CardObject>("Card");
            c.card = null;
            return c.gameObject;
        });
    }

    /// <summary>An avatar model: PlayerAnimation on a child of the root, with three hidden 3D cards.</summary>
    static GameObject PlayerModel(string name)
    {
        GameObject root = Obj(name);
        PlayerAnimation pa = Add<PlayerAnimation>("Model", root.transform);
        Transform hand = Obj("Hand", pa.transform).transform;
        pa.cards3d = Many<CardObject3D>("card", 3, hand, false);
        // The seat gives the cards their values; the prefab holds none.
        pa.cards3d.ForEach(c => c.card = null);
        // With worldPositionStays false, the look transform keeps its local offset, so it follows
        // the neck.
        pa.lookTranform.SetParent(pa.neckTranform, false);
        return root;
    }

    /// <summary>Gives a GameObject a Button that calls action.</summary>
    static void Wire(GameObject go, UnityAction action)
    {
        // An existing Button is reused, so wiring the same object again adds one more listener
        // rather than a second component.
        Button b = go.GetComponent<Button>() ?? (Button)AddTo(go, typeof(Button));
        b.onClick.AddListener(action);
    }

    /// <summary>
    /// GameScene or HowToPlay: the scene script with its Camera and Animator, five seats (slot 2 the
    /// local player), winner cards, joker, popups and the table's managers.
    /// </summary>
    static void BuildTable(bool howToPlay)
    {
        sceneButtons = true;
        GameObject root = Obj(howToPlay ? "HowToPlay" : "GameScene");
        root.AddComponent<Camera>();
        root.AddComponent<Animator>();
        // s is typed as MonoBehaviour so that fields of either HowToPlay or GameScene can be
        // reached by name through Field and SetField.
        MonoBehaviour s = (MonoBehaviour)AddTo(root, howToPlay ? typeof(HowToPlay) : typeof(GameScene));

        Transform seats = Obj("Seats", root.transform).transform;
        List<PlayerController> players = new List<PlayerController>();
        // Seat makes index 2 a MyPlayerController, and the cast to MyPlayerController further down
        // depends on that.
        for (int i = 0; i < 5; i++) players.Add(Seat(i, seats));
        SetField(s, "players", players);

        // The three winner cards are placed under the transform of the scene's winnerCardAnimator.
        Transform winner = ((Animator)Field(s, "winnerCardAnimator")).transform;
        SetField(s, "winnerCards", Many<CardObject3D>("winnerCard", 3, winner).ToArray());
        ((CardObject3D)Field(s, "jokerObject")).gameObject.SetActive(false);
        SetActive(s, false, "messageUI", "dealCoin", "PP_privateMessage");
        Under(s, "messageUI", "messageText");
        UnderPrefix(s, "profilePopup", "PP_");
        Under(s, "PP_privateMessage", "PP_privateMessageInput", "PP_sendMessageBtn");
        // PP_privateMessage was hidden above, so the message panel only replaces the player
        // details after this button is pressed.
        Wire((GameObject)Field(s, "PP_MessageBtn"), () =>
        {
            ((GameObject)Field(s, "PP_playerDetail")).SetActive(false);
            ((GameObject)Field(s, "PP_privateMessage")).SetActive(true);
        });
        UnderPrefix(s, "sideShowPopup", "SS_");
        MyPlayerController me = (MyPlayerController)players[2];
        Transform sideShow = ((Popup)Field(s, "sideShowPopup")).transform;
        // These buttons are moved under the side-show popup with their local layout kept, so they
        // show and hide with it while the local seat still references them.
        me.sideshowAccept.transform.SetParent(sideShow, false);
        me.sideshowDeclin.transform.SetParent(sideShow, false);

        // The back menu's buttons and the switch-table button, as the scene wires them.
        Transform back = ((Popup)Field(s, "backMenuPopup")).transform;
        // Binds the scene script's parameterless method of that name. Delegate.CreateDelegate
        // throws ArgumentException when the runtime type has no such method, so each name used
        // here must exist on both scene types.
        UnityAction handler(string m) => (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), s, m);
        // Each back-menu button object is named after the method it calls.
        foreach (string m in new[] { "OnBackToLobby", "OnSwitchTable", "OnSoundSetting" }) Wire(Obj(m, back), handler(m));
        // The table's own switch button calls the same OnSwitchTable as the back menu.
        Wire((GameObject)Field(s, "switchTableBtn"), handler("OnSwitchTable"));

        if (!howToPlay)
        {
            GameScene g = (GameScene)s;
            g.variationDescription.SetActive(false);
            Under(g, "variationDescription", "variationInfoText");
            // Three 2D cards under the my-cards popup.
            g.myCards = Many<CardObject>("myCard", 3, g.myCardPopup.transform).ToArray();
            // The scene holds the my-cards popup's cards face up.
            foreach (CardObject c in g.myCards) SetField(c, "_isOpen", true);
            // A new list, so changes the scene makes to it do not touch the static array.
            g.varitioanInfoString = new List<string>(VariationInfo);
        }

        // Each of these managers keeps itself in a static intance field set in Awake; Dealer
        // reaches the pot's chips through ChipViewManager.intance.
        Add<DealerManager>("DealerManager", root.transform);
        Add<ChipViewManager>("ChipViewManager", root.transform);
        Add<ChatManager>("ChatManager", root.transform);

        VariationPopupManager v = Add<VariationPopupManager>("VariationPopupManager", root.transform);
        Under(v, "variationSelectionPopup", "timerText");
        Under(v, "variationPopup", "otherTimerText", "playerDetailText", "playerImage");

        InviteFriendPopup inv = Add<InviteFriendPopup>("InviteFriendPopup", root.transform);
        inv.prefab = Asset<InviteFriendItem>("Host/InviteFriendItem");
        Under(inv, "popup", "content", "loadingView", "inviteBtn", "tableCodeText");
        // The invite popup's loading view starts hidden.
        inv.loadingView.SetActive(false);
        Wire(inv.inviteBtn, inv.OnInviteFrinds);

        // Only the how-to-play table gets a tutorial, and its pages highlight the local seat's
        // move buttons.
        if (howToPlay) BuildTutorial(root.transform, me);
    }

    /// <summary>One seat: a PlayerController (slot 2: MyPlayerController) with its UI, 2D cards and particles.</summary>
    static PlayerController Seat(int i, Transform parent)
    {
        // Slot 2 is the local player, both in its component type and in isMyPlayer.
        bool mine = i == 2;
        PlayerController p = (PlayerController)AddTo(Obj("Player" + i, parent), mine ? typeof(MyPlayerController) : typeof(PlayerController));
        p.isMyPlayer = mine;
        p.ChairNo = i;
        Under(p, "PlayerUI", "profileImage", "nameLbl", "messageLbl");
        p.cards2d = Many<CardObject>("card", 3, p.card2dContainer.transform);
        // The seat starts with its 2D cards, timer and star particle hidden and its chat message
        // fully transparent.
        p.card2dContainer.SetActive(false);
        p.PlayerTimer.SetActive(false);
        p.starParticle.gameObject.SetActive(false);
        p.chatMessageUI.alpha = 0;
        if (mine)
        {
            MyPlayerController m = (MyPlayerController)p;
            // The local seat is never empty, so it offers no invitation.
            m.inviteBtn.gameObject.SetActive(false);
            m.winParticle.gameObject.SetActive(false);
            Under(m, "playerUI1", "playerMessage1");
            // The move buttons stay on the seat: their labels are found with GetComponentInChildren,
            // which skips inactive objects, and the script shows and hides each one itself.
            Under(m, "playerUI2", "playerMessage2");
        }
        return p;
    }

    /// <summary>
    /// Nine pages, each a title followed by a description; BuildTutorial pairs page i with entry i
    /// of its highlight array.
    /// </summary>
    static readonly string[][] TutorialPages =
    {
        new[] { "Welcome", "This is the table. You sit at the front; the other players sit around you." },
        new[] { "Boot", "Every round starts with the boot: each player puts the same amount in the pot." },
        new[] { "Blind", "You may play without looking at your cards. A blind bet costs half of a seen bet." },
        new[] { "See", "Tap See to look at your cards. From then on you bet as a seen player." },
        new[] { "Chaal", "On your turn, Chaal puts in the current bet; Raise doubles it." },
        new[] { "Side show", "A seen player may ask the previous seen player to compare cards; the weaker hand packs." },
        new[] { "Show", "When two players are left, Show opens both hands and the better one takes the pot." },
        new[] { "Pack", "Pack gives up the round and what you have put in the pot." },
        new[] { "Ready", "That's all. Have fun at the table!" },
    };

    static void BuildTutorial(Transform parent, MyPlayerController me)
    {
        TutorialManager t = Add<TutorialManager>("TutorialManager", parent);
        Wire(t.nextBtn, t.Next);
        Wire(t.skipBtn, t.Skip);
        Wire(t.rightBtn, t.Right);
        // There is one entry per tutorial page, indexed by the page loop, so this array must stay
        // as long as TutorialPages (nine). Entries 3 to 7 match See, Chaal, Side show, Show and
        // Pack. A longer TutorialPages would run past the end of this array.
        GameObject[] highlight = { null, null, null, me.seeBtn.gameObject, me.chalBtn.gameObject, me.sideShowBtn.gameObject, me.showBtn.gameObject, me.packBtn.gameObject, null };
        for (int i = 0; i < TutorialPages.Length; i++)
        {
            PageInfo page = new PageInfo();
            page.title = TutorialPages[i][0];
            page.discription = TutorialPages[i][1];
            page.highLightObjects = new List<GameObject>();
            // Pages without a highlight keep an empty list rather than null.
            if (highlight[i] != null) page.highLightObjects.Add(highlight[i]);
            // Each page gets its own empty event, to which listeners can be added.
            page.onDisplay = new UnityEvent();
            t.pages.Add(page);
        }
    }

    /// <summary>GamePlay: the local hand table of GamePlayManger with five Player seats.</summary>
    static void BuildGamePlay()
    {
        sceneButtons = true;
        GamePlayManger g = Add<GamePlayManger>("GamePlayManger");
        g.cardPrefab = Asset<CardObject>("Host/Card");
        // Seven labels are appended in order after any options the dropdown already holds, and the
        // selected index follows this order.
        foreach (string o in new[] { "Simple", "Wild cards (A K 4 7)", "Random wild card", "Lowest wild card", "Ten to Ace", "999 points", "Lowest wins" })
            g.dropdown.options.Add(new Dropdown.OptionData(o));
        // Only the deal button is showing when the table opens.
        g.resultBtn.SetActive(false);
        g.resetBtn.SetActive(false);
        Wire(g.dealBtn, g.onDeal);
        Wire(g.resultBtn, g.onResultPress);
        Wire(g.resetBtn, g.ResetGame);
        Transform table = Obj("Players", g.transform).transform;
        for (int i = 0; i < 5; i++)
        {
            // Players here are named Player1 to Player5, while BuildTable's seats are named
            // Player0 to Player4.
            Player p = Add<Player>("Player" + (i + 1), table);
            p.playerName = "Player " + (i + 1);
            // Each player gets three card positions under its own transform.
            p.cardPos = Many<Transform>("cardPos", 3, p.transform);
            p.winParticle.SetActive(false);
            g.players.Add(p);
        }
    }
}

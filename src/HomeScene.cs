/*
 * Drives the home screen: on start it shows the loading overlay, fills the profile, balance and
 * invitation widgets from GameManager and waits for the profile picture. It then either starts the
 * socket or, when already connected, refreshes the user and resumes a pending table switch or
 * invitation. Each play button goes through ShowCurrencySelection, which picks currency 0 at once
 * and runs the given action. Most of those actions check the balance before StartGame stores the
 * room type and boot amount in GameManager and emits the game request. Other code reaches this
 * screen through the static intance field; the diamond conversion response does this to refresh
 * the GUI.
 */
using Facebook.Unity;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class HomeScene : MonoBehaviour
{
    public Popup selectCurrencyPopup;
    [Header("Conter")]
    public GameObject invitationContainer;
    public TextMeshProUGUI invitationText;
    [Header("Profile")]
    public RawImage profileImage;
    public TextMeshProUGUI profileName;
    public TextMeshProUGUI profileSilver;

    public GameObject privatePlayBtn;
    public GameObject kittySimplePlayBtn;
    public GameObject kittyVariationPlayBtn;

    [Header("ProfilePopup")]
    public RawImage profilePopupImage;
    public TextMeshProUGUI profilePopupName;
    public TextMeshProUGUI profilePopupSilver;
    public TextMeshProUGUI profilePopupGold;
    public TextMeshProUGUI profilePopupDiamonds;
    [Header("Enter Table Code")]
    public Popup ETC_Popup;
    public TMP_InputField ETC_codeInput;

    [Header("DailyBonus")]
    public Popup dailyBonus;
    public List<GameObject> bonusItems;
    public TextMeshProUGUI dailyBonusMessage;


    [Header("SettingPopup")]
    public List<Toggle> settingLanguageToggles;
    public AudioSource bgMusic;

    /// <summary>
    /// Set in Awake to the latest instance; other code checks it for null before calling UpdateGUI.
    /// </summary>
    public static HomeScene intance;
    /// <summary>
    /// Action waiting for a currency choice; each ShowCurrencySelection call replaces it, and it
    /// stays set afterwards, so a later OnSelectCurrency call runs the last action again.
    /// </summary>
    UnityAction onCurrencySelect;
    /// <summary>
    /// Countdown of taps before SendLogFile uploads the log; that method traces the sequence.
    /// </summary>
    int totalDebugCount = 10;

    void Awake()
    {
        intance = this;
    }
    /// <summary>
    /// Runs as a coroutine so the profile picture download finishes before any socket or scene
    /// work. On the connected path, fixed waits of 1 s and 2 s come before and after the user
    /// detail refresh, ahead of the table switch or invitation check.
    /// </summary>
    private IEnumerator Start()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        setupLanguageToggle();
        UpdateGUI();
        yield return WebSeviceData.intance.downloadProfilePic();
        if (!GeneralFunction.intance.socketIo.IsConnected)
            GeneralFunction.intance.StartSocket();
        else
        {

            yield return new WaitForSeconds(1f);
            GeneralFunction.intance.UpdateUserDetail();
            yield return new WaitForSeconds(2f);
            if (GameManager.switchTable)
            {
                // The flag is cleared before anything else so that reloading this scene does not
                // repeat the switch.
                GameManager.switchTable = false;
                yield return new WaitForSeconds(4);
                // After a further 4 s, the balance must cover 128 times the room boot amount: a
                // boot of 100 needs 12,800, and anything less shows the toast instead of emitting
                // the switch.
                if (GameManager.RoomBootAmount * 128 > GameManager.CurrentCurrency)
                {
                    GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                    GeneralFunction.intance.loadingView1.SetActive(false);
                    UpdateGUI();
                }

                else
                {
                    GeneralFunction.intance.EmitSwitchTable();
                }
                UpdateGUI();
            }
            else if (GameManager.goToInvitation)
            {
                // An invitation reuses the stored invitation room id and loads the game scene with
                // the loading overlay still on.
                GameManager.RoomId = GameManager.goToInvitationRoomId;
                GeneralFunction.intance.LoadSceneWithLoadingScreen("GameScene");
            }
            else
                GeneralFunction.intance.loadingView1.SetActive(false);
        }
    }

    void setupLanguageToggle()
    {
        // The saved language's toggle is switched on before any listener is added, so this initial
        // state neither calls setupLanguage nor plays the click sound.
        settingLanguageToggles[LocalizationManager.intance.currentLanguageIndex].isOn = true;
        for (int i = 0; i < settingLanguageToggles.Count; i++)
        {
            // Copy of the loop variable so that each listener keeps its own index; the for
            // variable is shared across iterations and would otherwise read as the final count.
            int languageIndex = i;
            settingLanguageToggles[i].onValueChanged.AddListener((isOn) =>
            {
                // Only a change to on applies a language, so a toggle that is switched off does
                // nothing.
                if (isOn)
                {
                    LocalizationManager.intance.setupLanguage(languageIndex);
                    SoundSetting.intance.PlayBtnClick();
                }
            });
        }


    }
    /// <summary>
    /// Pushes the GameManager profile and balances into both the header and the profile popup. It
    /// is called again after balance changes, including diamond conversion.
    /// </summary>
    public void UpdateGUI()
    {
        profileImage.texture = GameManager.PlayerProfileTexture;
        profileName.text = GameManager.PlayerName;
        profileSilver.text = " 🔵 " + GameManager.Silver.ToString("N0");

        profilePopupImage.texture = GameManager.PlayerProfileTexture;
        profilePopupName.text = GameManager.PlayerName;
        profilePopupSilver.text = GameManager.Silver.ToString("N0");
        profilePopupGold.text = GameManager.Gold.ToString("N0");
        profilePopupDiamonds.text = GameManager.Diamonds + " Diamonds";

        // The invitation badge shows only when at least one invitation is pending.
        invitationContainer.SetActive(InviteFriendManager.intance.invitationList.Count > 0);
        invitationText.text = "" + InviteFriendManager.intance.invitationList.Count;

        privatePlayBtn.SetActive(true);

        // Both kitty buttons are visible only when the player's gender is Female.
        kittySimplePlayBtn.SetActive(GameManager.PlayerGender == (int)Genders.Female);
        kittyVariationPlayBtn.SetActive(GameManager.PlayerGender == (int)Genders.Female);
        // Muted when all sound is disabled or background sound alone is off. Playback starts
        // either way, so unmuting later needs no restart.
        bgMusic.mute = GameManager.isDisableAllSound || !GameManager.isBGSound;

        if (!bgMusic.isPlaying)
            bgMusic.Play();

        GameManager.needLeaderboardUpdate = true;
    }

    public void OnProfileEdit()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        GameManager.comeFromLogin = false;
        GeneralFunction.intance.LoadSceneWithLoadingScreen("Avatar");
        GameManager.LogEvent("OpenChangeProfile");
    }
    public void OnSoundSetting()
    {
        SoundSetting.intance.ShowSettingPopup();
        SoundSetting.intance.PlayBtnClick();
    }

    [ContextMenu("Log Out")]
    public void Logout()
    {
        StartCoroutine(fireLogoutApi());
        SoundSetting.intance.PlayBtnClick();
    }

    /// <summary>
    /// User data is reset before the logout request runs, and the login scene loads only after the
    /// request coroutine returns.
    /// </summary>
    IEnumerator fireLogoutApi()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        GeneralFunction.intance.ResetUserData();
        yield return WebSeviceData.intance.logOutWebService();
        GeneralFunction.intance.LoadSceneWithLoadingScreen("Login");
    }
    public void OnRateNow()
    {
        ExtentionMethods.Log(GameManager.logFilePath);
        Application.OpenURL(GameManager.storeURL);
        GameManager.LogEvent("RateApp");
    }
    public void OnInvititaion()
    {
        InviteFriendManager.intance.ShowPopup();
    }

    public void OnBuyBtn()
    {
        InAppPurchaseManager.intance.ShowInAppPopup();
    }

    public void showDailyRewrad()
    {
        // Today is a zero-based index into DailyBonusList. With Today = 2, items 0 and 1 are
        // marked Earned, and item 2 is enlarged to 1.15 and labelled Today.
        int day = (int)GameManager.dailyBonusData.GetField("Today").i;
        for (int i = 0; i < bonusItems.Count; i++)
        {
            // Every item's scale is reset first, because an earlier showing may have enlarged a
            // different day.
            bonusItems[i].transform.localScale = Vector3.one;
            bonusItems[i].GetComponentsInChildren<TextMeshProUGUI>()[0].text = "Day " + (i + 1);
            bonusItems[i].GetComponentsInChildren<TextMeshProUGUI>()[1].text = " 🔵 " + GameManager.dailyBonusData.GetField("DailyBonusList").list[i].GetField("Silver").i.ToString("N0");
            bonusItems[i].transform.Find("Earned").gameObject.SetActive(i < day);
        }
        bonusItems[day].transform.localScale = Vector3.one * 1.15f;
        bonusItems[day].GetComponentsInChildren<TextMeshProUGUI>()[0].text = "Today";
        dailyBonusMessage.text = "Congrats! you earned daily reward of " + GameManager.dailyBonusData.GetField("DailyBonusList").list[day].GetField("Silver").i + " chips and " + GameManager.dailyBonusData.GetField("DailyBonusList").list[day].GetField("Diamonds").i + " Diamonds. Keep coming back.";
        dailyBonus.Open();

        // Shifts the row left by 290 units per day so that today's item is in view; Today = 3
        // gives an x of -870, while y and z are unchanged.
        bonusItems[0].transform.parent.localPosition = new Vector3(-290 * day, bonusItems[0].transform.parent.localPosition.y, bonusItems[0].transform.parent.localPosition.z);
        // Clearing the data means this display is built only once from each set of bonus data.
        GameManager.dailyBonusData = null;
    }

    /// <summary>
    /// The popup is not shown; currency 0 is chosen immediately, so the action runs synchronously
    /// inside this call.
    /// </summary>
    public void ShowCurrencySelection(UnityAction action)
    {
        onCurrencySelect = action;
        OnSelectCurrency(0);
    }
    public void OnSelectCurrency(int currncyType)
    {
        selectCurrencyPopup.Close();
        // Set before the action runs, so any balance check in the action reads the newly chosen
        // type.
        GameManager.CurrencyType = currncyType;
        if (onCurrencySelect != null)
            onCurrencySelect.Invoke();
    }

    public void OnSimpleGameClick()
    {
        ShowCurrencySelection(() =>
        {
            // Compares the first listed boot amount times 128 against the balance, although the
            // game then starts with playbleBootAmount.
            if (GameManager.bootAmountList[0] * 128 > GameManager.CurrentCurrency)
            {
                GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                return;
            }
            SoundSetting.intance.PlayBtnClick();
            StartGame((int)RoomTypes.Practice, GameManager.playbleBootAmount);
        });
    }

    public void OnVariationGameClick()
    {
        ShowCurrencySelection(() =>
        {
            if (GameManager.bootAmountList[0] * 128 > GameManager.CurrentCurrency)
            {
                GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                return;
            }
            SoundSetting.intance.PlayBtnClick();
            StartGame((int)RoomTypes.PracticeVariation, GameManager.playbleBootAmount);
        });
    }
    public void OnPrivateGameClick()
    {
        ShowCurrencySelection(() =>
        {
            SoundSetting.intance.PlayBtnClick();
            // No balance check here; the dialog returns a variation flag and a boot amount, which
            // map to room type 3 or 2.
            CreateTableDialoag.intance.ShowDialog((isvariation, bootamount) =>
            {
                StartGame(isvariation ? 3 : 2, bootamount);
                SoundSetting.intance.PlayBtnClick();
            });
        });
    }

    public void OnCustomGameClick()
    {
        ShowCurrencySelection(() =>
        {
            SoundSetting.intance.PlayBtnClick();
            CreateTableDialoag.intance.ShowDialog((isvariation, bootamount) =>
            {
                // Same dialog as the private table, but the flag maps to the practice room types.
                StartGame(isvariation ? (int)RoomTypes.PracticeVariation : (int)RoomTypes.Practice, bootamount);
                SoundSetting.intance.PlayBtnClick();
            });
        });
    }

    public void OnKittySimpleGameClick()
    {
        ShowCurrencySelection(() =>
        {
            if (GameManager.bootAmountList[0] * 128 > GameManager.CurrentCurrency)
            {
                GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                return;
            }
            SoundSetting.intance.PlayBtnClick();
            // Kitty modes use room types 4 and 5 behind the same balance gate as the practice
            // modes.
            StartGame(4, GameManager.playbleBootAmount);
        });
    }

    public void OnKittyVariationGameClick()
    {
        ShowCurrencySelection(() =>
        {
            if (GameManager.bootAmountList[0] * 128 > GameManager.CurrentCurrency)
            {
                GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                return;
            }
            SoundSetting.intance.PlayBtnClick();
            StartGame(5, GameManager.playbleBootAmount);
        });
    }

    public void OnEnterTableCode()
    {
        // Whitespace-only input counts as empty. Otherwise the untrimmed text becomes RoomId, and
        // the same goToInvitation flag that Start reads is set.
        if (ETC_codeInput.text.Trim().Equals(""))
        {
            GeneralFunction.intance.showToast("Enter valid Table Code ", 2.5f);
            return;
        }
        else
        {
            GeneralFunction.intance.loadingView1.SetActive(true);
            GameManager.RoomId = ETC_codeInput.text;
            GameManager.goToInvitation = true;
            GeneralFunction.intance.LoadSceneWithLoadingScreen("GameScene");
        }




    }
    /// <summary>
    /// Stores the room type and boot amount in GameManager before emitting the request, and leaves
    /// the loading overlay on.
    /// </summary>
    void StartGame(long roomType, long bootAmount)
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        GameManager.RoomType = roomType;
        GameManager.RoomBootAmount = bootAmount;
        GeneralFunction.intance.EmitRequestGame();


    }

    public void SendLogFile()
    {
        // Starting from 10, the first five taps count down silently to 5, and the next four toast
        // 4, 3, 2 and 1. The tenth tap sends the log and resets the count to 5, so each later
        // upload takes five more taps.
        if (totalDebugCount <= 1)
        {
            StartCoroutine(WebSeviceData.intance.sendLogWebService());
            GeneralFunction.intance.showToast("Log File sending ...", 2.5f);
            totalDebugCount = 5;
        }
        else
        {
            totalDebugCount--;
            if (totalDebugCount < 5)
                GeneralFunction.intance.showToast("" + totalDebugCount, 2.5f);
        }
    }

    public void OpenHowToPlay()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        GeneralFunction.intance.LoadSceneWithLoadingScreen("HowToPlay");
    }

    public void ShowRewardAds()
    {
        // Allowed only while the count is below the limit; with a limit of 5, an attempt after
        // five watches gets the toast.
        if (GameManager.RewardAdCount < GameManager.RewardAdLimit)
        {
            GeneralFunction.intance.showRewardAds();
        }
        else
        {
            GeneralFunction.intance.showToast("You reached maximum watch limit, Try next day!", 2.5f);
        }
    }
}

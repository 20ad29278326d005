using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
#if FIREBASE_DYNAMIC_LINKS
using Firebase.DynamicLinks;
#endif
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class ShareDialoagManager : MonoBehaviour
{
    public TextMeshProUGUI shareBtnLbl;

    [Header("Share Dialoag")]
    public TextMeshProUGUI SD_InviteCode;
    public TextMeshProUGUI SD_BodyWriteUp;
    public TextMeshProUGUI SD_FotterWriteUp;

    public GameObject SD_EnterCodeBtn;

    [Header("Enter Code Dialoag")]
    public Popup ECD_Dialog;
    public TMP_InputField ECD_InviteCode;
    public TextMeshProUGUI ECD_FotterText;

    public static ShareDialoagManager intance;

    void Awake()
    {
        intance = this;

        UpdateUI();
    }

    private void UpdateUI()
    {
        shareBtnLbl.text = "Free " + GameManager.InviteReward.ToShortAmount();

        SD_InviteCode.text = GameManager.InviteCode;
        SD_BodyWriteUp.text = "AND GET  🔵 "+ GameManager.InviteReward.ToString("N0") +" CHIPS";
        SD_FotterWriteUp.text = "Your friend will get :" + "<color=white>  🔵 " + GameManager.InvitedReward.ToString("N0") + " chips</color> \n" + 
            "Invite Limit : " + GameManager.InviteMembarLimit +" Friends";

        SD_EnterCodeBtn.SetActive(!GameManager.isInvited);

        ECD_FotterText.text = LocalizationManager.intance.getStringWithFont("You and your friend will get %s chips").Replace("%s",
                                                                            "<font=Roboto-Regular SDF>"+GameManager.InvitedReward.ToShortAmount() + "</font>");
    }

    public void OnFacebookShare()
    {
        FBManger.intance.ShareLink(new Uri(GameManager.storeURL),
                            "Share Game", 
                            "Teen Patti " + GameManager.InviteReward + " Chips Invite Code : " + GameManager.InviteCode + "\n"
                            + " Join TeenPatti with my Invite code and get Chips Reward\n");
    }

    public void OnWhatsAppShare()
    {
        NativeShare.ShareOnWhatsApp("Download Royal Teen Patti 3D, The First Ever 3D Teen Patti and It's Awesome. "
                                      + "Play With Me, Use My Code "+ GameManager.InviteCode + " and You'll Get "
                                      + GameManager.InvitedReward.ToString("N0") + " Chips!!\n"
                                      + GameManager.storeURL);
    }

    public void OnShare()
    {
        NativeShare.Share("Download Royal Teen Patti 3D, The First Ever 3D Teen Patti & It's Awesome.\n"
                          +"Play With Me, Use My Code " + GameManager.InviteCode + " & You'll Get "
                                      + GameManager.InvitedReward.ToString("N0") + " Chips!!\n\n"
                                      + GameManager.storeURL,
                          null, null, string.Empty, "text/plain", true, "Select sharing app");
    }

    public void OnInviteCodeSubmit()
    {
        if (ECD_InviteCode.text.Equals(string.Empty))
        {
            GeneralFunction.intance.showToast("Please enter code to submit",2.5f);
            return;
        }

        StartCoroutine(fireEarnInviteApi());
    }

    private IEnumerator fireEarnInviteApi()
    {
        ECD_Dialog.Close();
        yield return (WebSeviceData.intance.earnInviteWebService(ECD_InviteCode.text.Trim()));
        if (WebSeviceData.networkError || WebSeviceData.earnInviteData == null)
        {
            GeneralFunction.intance.showToast("Opps! No Network.", 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);

            yield break;
        }

        if (WebSeviceData.earnInviteData.StatusCode == 200)
        {
            GameManager.Silver = WebSeviceData.earnInviteData.Content.GetField("Silver").i;
            GameManager.Gold = WebSeviceData.earnInviteData.Content.GetField("Gold").i;
            GameManager.Diamonds = WebSeviceData.earnInviteData.Content.GetField("Diamonds").i;
            GameManager.isInvited = true;

            UpdateUI();

            //Home Scene - 
            HomeScene.intance.UpdateGUI();
            GameManager.needLeaderboardUpdate = false;
        }

        GeneralFunction.intance.showToast(WebSeviceData.earnInviteData.Message,2.5f);
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's first scene. After a social sign-in (or at start, for a user already logged in) it
/// logs in through the web API: a known user goes to HomeScene, a new one to Avatar to sign up.
/// </summary>
public class LoginScene : MonoBehaviour
{
    public static LoginScene intance;

    // Set from any thread by afterSocialLogin; Update starts the login on the main thread.
    private volatile bool socialLoginPending;
    private bool loggingIn;

    void Awake()
    {
        intance = this;
    }

    IEnumerator Start()
    {
        if (GameManager.isLogin)
        {
            yield return StartCoroutine(fireLoginApi());
            yield break;
        }
        // The scene change that brought us here puts the loading view back as it was when it
        // started; wait for that before hiding it.
        yield return new WaitForSeconds(0.5f);
        if (!socialLoginPending && !loggingIn)
            GeneralFunction.intance.loadingView1.SetActive(false);
    }

    void Update()
    {
        if (socialLoginPending)
        {
            socialLoginPending = false;
            StartCoroutine(fireLoginApi());
        }
    }

    /// <summary>
    /// Called by the Facebook and Google sign-in callbacks, the Google one off the main thread.
    /// </summary>
    public void afterSocialLogin()
    {
        socialLoginPending = true;
    }

    IEnumerator fireLoginApi()
    {
        loggingIn = true;
        GameManager.LoginType = LoginTypes.Social;
        GeneralFunction.intance.loadingView1.SetActive(true);

        yield return WebSeviceData.intance.loginWebService();

        if (WebSeviceData.networkError || WebSeviceData.userData == null)
        {
            GeneralFunction.intance.showToast("Opps! No Network.", 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);
            loggingIn = false;
        }
        else if (WebSeviceData.userData.StatusCode == 200)
        {
            JSONObject content = WebSeviceData.userData.Content;
            GameManager.comeFromLogin = false;
            GameManager.isLogin = true;
            GameManager.UserId = content.GetField("UserId").MyStr;
            GameManager.PlayerName = content.GetField("Name").MyStr;
            GameManager.PlayerGender = (int)content.GetField("Gender").i;
            GameManager.AvatarIndex = (int)content.GetField("AvatarIndex").i;
            GameManager.Gold = content.GetField("Gold").i;
            GameManager.Silver = content.GetField("Silver").i;
            GameManager.Diamonds = content.GetField("Diamonds").i;

            GameManager.UserLevel = content.GetField("UserLevel").MyStr;
            GameManager.isInvited = content.GetField("IsInvited").i == 1;
            GameManager.InviteCode = content.GetField("InviteCode").MyStr;
            GameManager.InviteMembarLimit = content.GetField("UserInviteLimit").i;
            GameManager.InviteReward = content.GetField("UserInviteReward").i;
            GameManager.InvitedReward = content.GetField("UserInvitedReward").i;

            GameManager.ProfileType = (int)content.GetField("ProfileType").i;
            GameManager.ProfileImageURL = content.GetField("ProfileImage").MyStr;

            GameManager.setAnalyticsUserID();
            GameManager.setAnalyticsUserGender();
            GameManager.LogEvent("Login With LoginType " + GameManager.LoginType);

            GameManager.bootAmountList = new List<long>();
            foreach (string s in content.GetField("BootAmountList").MyStr.Split(','))
            {
                GameManager.bootAmountList.Add(long.Parse(s));
            }

            GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene");
        }
        else
        {
            // Not known to the server: sign up first.
            GameManager.isLogin = false;
            GameManager.comeFromLogin = true;
            GeneralFunction.intance.LoadSceneWithLoadingScreen("Avatar");
        }
    }
}

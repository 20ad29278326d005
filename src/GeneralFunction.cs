/*
 * Keeps one object alive across scene loads that holds the session with the game server. On its
 * first Awake it prepares a log file that is cut when it grows large, clears PlayerPrefs when a
 * stored version number differs, and subscribes to dynamic links and rewarded-video callbacks.
 * StartSocket registers the socket handlers and connects; each connect waits one second and emits
 * LOGIN, and the reply sends the player to the game, the tutorial or the home scene. A polling
 * coroutine mirrors GameManager.socketError onto the network error panel, and ResetUserData with
 * StopSocket ends the session.
 */
using UnityEngine;
using System;
using System.Collections;
using SocketIO;
using System.IO;
using TMPro;
using Firebase;
using Firebase.Analytics;
using UnityEngine.Events;
using System.Collections.Generic;
using Firebase.Extensions;
using Firebase.DynamicLinks;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using ChartboostSDK;

public class GeneralFunction : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves, so every static access
    /// reaches this one object.
    /// </summary>
    public static GeneralFunction intance;
    public GameObject loadingView1, loadingView2, networkError, maintenanceView;
    public TMPro.TextMeshProUGUI CDMessageLbl, CDYesLbl, CDNoLbl;
    public CanvasGroup toastView;
    public Sprite blankSprite;

    public SocketIOComponent socketIo;

    [Header("Confirm Dialoag")]
    public Popup confirmDialog;
    public Button CDYesBtn, CDNoBtn;

    /// <summary>
    /// Time of the last Escape press that only showed a toast; a second press less than one second
    /// later acts.
    /// </summary>
    private float EscTime;
    /// <summary>
    /// Handle kept so StopSocket can stop the CheckNetwork loop that StartSocket began.
    /// </summary>
    private Coroutine checkNetworkCo;

    /// <summary>
    /// Value of realtimeSinceStartup when the app was paused with a working socket; on resume it
    /// decides between a full re-login and a status update.
    /// </summary>
    private float pauseTime;

    private void Awake()
    {
        // A copy brought in by a later scene is destroyed before any setup runs, so the handlers
        // below are subscribed only once.
        if (intance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        int deleteAllLocalDataVersion = 27; // Change version id to reset all local data

        intance = this;
        DontDestroyOnLoad(this.gameObject);
        // The screen never dims, and only one touch is handled at a time.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;

        GameManager.logFilePath = Application.persistentDataPath + "/logfile.txt";
        if (!File.Exists(GameManager.logFilePath))
            File.WriteAllText(GameManager.logFilePath, string.Empty);

        // Every Unity log line is appended to the file, which is created empty above when missing.
        Application.logMessageReceived += delegate (string condition, string stackTrace, LogType type)
        {
            // Messages are appended only while the file exists; if it has been removed, later
            // messages are dropped and the file is not recreated.
            if (File.Exists(GameManager.logFilePath))
            {
                // Each entry holds the wall-clock time with milliseconds, then the message, then
                // its stack trace.
                File.AppendAllText(GameManager.logFilePath, "\n" + DateTime.Now.ToLongTimeString() + "-" + DateTime.Now.Millisecond + " \n" + condition + "\n\n" + stackTrace);
            }
        };

        // A missing key reads as 0, so a first install also differs from 27 and runs the wipe.
        int savedDataVersion = PlayerPrefs.GetInt("DeleteAllLocalDataVerstion", 0);

        if (savedDataVersion != deleteAllLocalDataVersion)
        {
            // DeleteAll also removes the version key, which is why it is written again straight
            // after.
            PlayerPrefs.DeleteAll(); //Delete all local data
            PlayerPrefs.SetInt("DeleteAllLocalDataVerstion", deleteAllLocalDataVersion);
            "Delete All Data...".Log();
        }

        ("Log File : " + GameManager.logFilePath).Log();
        if (File.Exists(GameManager.logFilePath))
        {
            FileInfo f = new FileInfo(GameManager.logFilePath);
            // Past 4194304 bytes (4 MB) the file is cut to its newer half.
            if (f.Length > 4194304)//4MB
            {
                string logText = File.ReadAllText(GameManager.logFilePath);
                // The cut is made by character count, keeping the later text; with 5,000,000
                // characters, Substring(2,500,000) keeps the last 2,500,000, and the first kept
                // entry may be partial.
                File.WriteAllText(GameManager.logFilePath, logText.Substring(logText.Length / 2));
            }
        }

        DynamicLinks.DynamicLinkReceived += OnDynamicLink;

        MobileAds.Initialize(adAppId);

        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;

        // Caches the first rewarded video at startup; closing a video, a failed load and a show
        // without a cached video each request another.
        RequestRewardBasedVideo();
    }
    /// <summary>
    /// Only links containing the invite prefix are handled; removing the prefix leaves Base64 JSON
    /// describing the room and the inviting player. The invitation is added only while logged in
    /// and only when the inviter's UserId is not the player's own, so opening one's own link does
    /// nothing.
    /// </summary>
    private void OnDynamicLink(object sender, EventArgs args)
    {
        var receivedEventArgs = args as ReceivedDynamicLinkEventArgs;
        ("URL : " + receivedEventArgs.ReceivedDynamicLink.Url).Log();

        if (receivedEventArgs.ReceivedDynamicLink.Url.ToString().Contains("http://www.cardgame.example/?inviteData="))
        {
            ("Received 89: " + receivedEventArgs.ReceivedDynamicLink.Url.ToString().Replace("http://www.cardgame.example/?inviteData=", string.Empty)).Log();
            JSONObject inviteData = receivedEventArgs.ReceivedDynamicLink.Url.ToString().Replace("http://www.cardgame.example/?inviteData=", string.Empty).Base64ToJsonObject();
            if (GameManager.isLogin && !inviteData.GetField("UserId").MyStr.Equals(GameManager.UserId))
            {
                InviteFriendManager.intance.AddInvitation(inviteData.GetField("RoomId").MyStr, inviteData.GetField("RoomBootAmount").i, inviteData.GetField("CurrencyType").i, inviteData.GetField("PlayerName").MyStr, inviteData.GetField("PlayerGender").i, inviteData.GetField("PlayerAvatarIndex").i, inviteData.GetField("ProfileType").i, inviteData.GetField("ProfileImage").MyStr,inviteData.GetField("FacebookId").MyStr);
                if(HomeScene.intance != null)
                {
                    HomeScene.intance.UpdateGUI();
                }
            }
        }
    }

    /// <summary>
    /// Ends the session, then returns to Login behind the loading screen.
    /// </summary>
    public void OnCloseBtn()
    {
        ResetUserData();
        LoadSceneWithLoadingScreen("Login");
    }

    /// <summary>
    /// What Escape does depends on the active scene: in Avatar a double press closes the avatar
    /// scene, in GameScene it toggles the back menu, and elsewhere a double press quits.
    /// </summary>
    void Update()
    {
        if (LoadedSceneName.Equals("Avatar") && Input.GetKeyUp(KeyCode.Escape))
        {
            // With EscTime 10.0, a press at 10.6 acts, while a press at 11.2 only shows the toast
            // again and starts a new one-second window.
            if (Time.time - EscTime < 1)
            {
                AvatarScene.intance.OnCloseBtn();
            }
            else
            {
                showToast("Press again to go back", 1f);
                EscTime = Time.time;
            }
        }
        else if (LoadedSceneName.Equals("GameScene"))
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Goes ahead when no popup is current, when the current one is closed, or when it
                // is the back menu itself, so Escape can also close that menu.
                if (Popup.current == null || (Popup.current != null && (!Popup.current.isOpen || Popup.current.Equals(GameScene.intance.backMenuPopup))))
                {
                    // The menu toggles only on the local player's turn.
                    if (GameScene.intance.currentTrunPlayer != null && GameScene.intance.currentTrunPlayer.isMyPlayer)
                    {
                        if (GameScene.intance.backMenuPopup.isOpen)
                        {
                            GameScene.intance.backMenuPopup.Close();
                        }
                        else
                        {
                            GameScene.intance.backMenuPopup.Open();
                        }
                    }
                }
            }
        }
        else if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (Time.time - EscTime < 1)
            {
                Application.Quit();
            }
            else
            {
                showToast("Press again to exit game", 1f);
                EscTime = Time.time;
            }
        }
    }

    public void LoadSceneByName(string sceneName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }
    /// <summary>
    /// The delay is an extra wait after the loading view appears and before loading starts.
    /// </summary>
    public void LoadSceneWithLoadingScreen(string sceneName, float delay = 0)
    {
        StartCoroutine(LoadSceneByNameAsync(sceneName, delay));
    }
    /// <summary>
    /// Pauses audio, waits 0.2 s, shows the loading view, waits the delay, then loads the scene.
    /// Afterwards the view returns to the state it had at the start, so a view already shown by
    /// login stays up until that flow hides it.
    /// </summary>
    public IEnumerator LoadSceneByNameAsync(string sceneName, float delay)
    {
        AudioListener.pause = true;
        bool wasLoadingViewActive = loadingView1.activeInHierarchy;
        yield return new WaitForSeconds(0.2f);
        intance.loadingView1.SetActive(true);
        yield return new WaitForSeconds(delay);
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        intance.loadingView1.SetActive(wasLoadingViewActive);
        AudioListener.pause = false;
    }
    /// <summary>
    /// Read every frame by Update to choose how Escape behaves.
    /// </summary>
    public string LoadedSceneName
    {
        get
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
    }

    /// <summary>
    /// One dialog serves every confirmation. Old listeners are removed first so callbacks from an
    /// earlier call cannot fire. Each button closes the dialog before running its callback, and a
    /// null callback only closes it.
    /// </summary>
    public void ShowConfirmDialoag(string msg, UnityAction onYes, UnityAction onNo = null, string yesBtn = "Yes", string noBtn = "No")
    {
        CDMessageLbl.text = msg;
        CDYesLbl.text = yesBtn;
        CDNoLbl.text = noBtn;
        CDNoBtn.onClick.RemoveAllListeners();
        CDYesBtn.onClick.RemoveAllListeners();

        CDYesBtn.onClick.AddListener(delegate ()
        {
            confirmDialog.Close();
            if(onYes!=null)
            {
                onYes();
            }
        });

        CDNoBtn.onClick.AddListener(delegate ()
        {
            confirmDialog.Close();
            if(onNo!=null)
            {
                onNo();
            }
        });

        confirmDialog.Open();
    }

    /// <summary>
    /// Cancelling the running tweens lets a new message replace the old fade. The fade-out delay
    /// counts from the same moment as the fade-in, so with time 1 the toast fades in over 0 to 0.3
    /// s and out over 1.0 to 1.3 s. Ignoring time scale keeps it working while game time is
    /// stopped.
    /// </summary>
    public void showToast(string msg, float time = 2.5f)
    {
        LeanTween.cancel(toastView.gameObject);
        msg = msg.WrapText(100);
        toastView.GetComponentInChildren<TextMeshProUGUI>().text = msg;
        LeanTween.alphaCanvas(toastView, 1, 0.3f).setIgnoreTimeScale(true);
        LeanTween.alphaCanvas(toastView, 0, 0.3f).setDelay(time).setIgnoreTimeScale(true);
        ("Toast : " + msg).Log();
    }

    /// <summary>
    /// Handlers are registered before Connect so the connect event is caught. The URL comes from
    /// the current server setting, and the network watcher starts with the socket.
    /// </summary>
    public void StartSocket()
    {
        socketIo.On("connect", OnConnect);
        socketIo.On("disconnect", OnDisconnect);
        socketIo.On("error", OnError);
        socketIo.On("UPDATECHIPS", OnUpdateChips);
        socketIo.On("UNAUTHORIZED", OnUnautorized);
        socketIo.On("ONINVITEFRIEND", OnIniviteFriend);
        socketIo.url = GameSetting.CurrentServer.SocketServerURL;
        socketIo.Connect();
        checkNetworkCo=StartCoroutine(CheckNetwork());
    }

    public void StopSocket()
    {
        // All handlers are removed, and the error flag is cleared so the watcher's last pass does
        // not keep the error panel up.
        socketIo.AllOff();
        GameManager.socketError = false;
        socketIo.Close();
        StopCoroutine(checkNetworkCo);
    }

    /// <summary>
    /// Every 0.5 s of real time, shows the error panel exactly while socketError is set. After ten
    /// checks (about 5 s) with no socket error, it starts the web-service network check. Real-time
    /// waits keep it running when the time scale is zero.
    /// </summary>
    IEnumerator CheckNetwork()
    {
        bool wasErrorShown = false;
        while (true)
        {
            for (int i = 0; i < 10; i++)
            {
                wasErrorShown = networkError.activeSelf;
                if (GameManager.socketError)
                {
                    networkError.SetActive(true);
                }
                else
                {
                    networkError.SetActive(false);
                }

                // Audio is changed only when the panel changes state, so the loop does not undo
                // pauses set elsewhere, such as during scene loads, on every tick.
                if(wasErrorShown!=networkError.activeSelf)
                {
                    AudioListener.pause = networkError.activeSelf;
                }
                yield return new WaitForSecondsRealtime(0.5f);
            }

            if (!GameManager.socketError)
            {
                StartCoroutine(WebSeviceData.intance.checkNetworkWebServices());
            }
        }
    }

    /// <summary>
    /// Each connect, reconnects included, clears the error flag, shows the loading view and logs in
    /// again. Invoke finds EmitLogin by name, so renaming that method breaks this call.
    /// </summary>
    public void OnConnect(SocketIOEvent evnt)
    {
        ("Socket Connected " + evnt.data).Log();
        GameManager.socketError = false;
        intance.loadingView1.SetActive(true);
        Invoke("EmitLogin", 1.0f);
    }

    /// <summary>
    /// Asks the server for a room matching the current selection; the reply's RoomId is stored
    /// before GameScene loads.
    /// </summary>
    public void EmitRequestGame()
    {
        JSONObject json = new JSONObject();
        json.AddField("UserId", GameManager.UserId);
        json.AddField("RoomType", GameManager.RoomType);
        json.AddField("BootAmount", GameManager.RoomBootAmount);
        json.AddField("CurrencyType", GameManager.CurrencyType);
        ("RequestGame : " + json).Log();
        intance.socketIo.Emit("REQUESTGAME", json.EncryptJsonObject(), delegate (JSONObject responce)
        {
            responce = responce.list[0].DecryptJsonObject();
            responce.Log();
            GameManager.RoomId = responce.GetField("RoomId").MyStr;
            intance.LoadSceneWithLoadingScreen("GameScene");
        });
    }
    /// <summary>
    /// Same as EmitRequestGame, but it also sends LastRoomId.
    /// </summary>
    public void EmitSwitchTable()
    {
        JSONObject json = new JSONObject();
        json.AddField("UserId", GameManager.UserId);
        json.AddField("RoomType", GameManager.RoomType);
        json.AddField("LastRoomId", GameManager.RoomId);
        json.AddField("BootAmount", GameManager.RoomBootAmount);
        json.AddField("CurrencyType", GameManager.CurrencyType);
        ("SwitchTable : " + json).Log();
        intance.socketIo.Emit("SWITCHTABLE", json.EncryptJsonObject(), delegate (JSONObject responce)
        {
            responce = responce.list[0].DecryptJsonObject();
            responce.Log();
            GameManager.RoomId = responce.GetField("RoomId").MyStr;
            intance.LoadSceneWithLoadingScreen("GameScene");

        });
    }

    /// <summary>
    /// DeviceType is fixed at 1, and the friend list comes from the Facebook manager.
    /// </summary>
    private void EmitLogin()
    {
        JSONObject data = new JSONObject();
        data.AddField("UserId", GameManager.UserId);
        data.AddField("DeviceType", 1);
        data.AddField("Name", GameManager.PlayerName);
        data.AddField("DeviceId", GameManager.DeviceToken);
        data.AddField("FacebookList", FBManger.intance.getFriendIds());
        ("LOGIN : " + data).Log();
        socketIo.Emit("LOGIN", data.EncryptJsonObject(), OnLogin); //Make Login Call 
    }
    /// <summary>
    /// Status 200 stores the balances and then routes the player: a RoomId rejoins that game; an
    /// unseen tutorial opens HowToPlay; an open home scene is refreshed in place; otherwise
    /// HomeScene loads. Status 405 shows the maintenance message, and any other status logs out to
    /// Login with a seven-second toast.
    /// </summary>
    private void OnLogin(JSONObject response)
    {
        response = response.list[0].DecryptJsonObject();
        ("LOGIN Responce: " + response).Log();
        if (response.StatusCode == 200)
        {
            GameManager.Gold = response.Content.GetField("Gold").i;
            GameManager.Silver = response.Content.GetField("Silver").i;
            GameManager.Diamonds = response.Content.GetField("Diamonds").i;
            if (response.Content.HasField("RoomId"))
            {
                GameManager.RoomId = response.Content.GetField("RoomId").MyStr;
                LoadSceneWithLoadingScreen("GameScene");
            }
            else if (!GameManager.isShowHowToPlay)
            {
                intance.LoadSceneWithLoadingScreen("HowToPlay");
            }
            else
            {
                // When the home scene is already open, the overlays left by a reconnect (loading,
                // maintenance, purchase popup) are cleared here instead of by a scene load.
                if (HomeScene.intance != null)
                {
                    HomeScene.intance.UpdateGUI();
                    if (response.Content.HasField("DailyBonus"))
                    {
                        GameManager.dailyBonusData = response.Content.GetField("DailyBonus");
                        HomeScene.intance.showDailyRewrad();
                    }
                    else
                    {
                        // Cleared so a bonus from an earlier login is not shown again.
                        GameManager.dailyBonusData = null;
                    }
                    loadingView1.SetActive(false);
                    loadingView2.SetActive(false);
                    maintenanceView.SetActive(false);
                    InAppPurchaseManager.intance.inAppPopup.Close();
                }
                else
                {
                    LoadSceneWithLoadingScreen("HomeScene");
                }
            }
        }
        else if (response.StatusCode == 405)
        {
            maintenanceView.SetActive(true);
            maintenanceView.GetComponentInChildren<TextMeshProUGUI>().text = response.Message;
        }
        else
        {
            GameManager.isLogin = false;
            StopSocket();
            // Loads Login at once, without the loading-screen coroutine.
            LoadSceneByName("Login");
            showToast(response.Message, 7.0f);
        }
    }
    /// <summary>
    /// Only logs; the error panel is driven by OnError, not by disconnects.
    /// </summary>
    public void OnDisconnect(SocketIOEvent evnt)
    {
        ("Socket DisConnected " + socketIo.IsConnected).Log();
        ("-------------------------------------------------------------------------------------").Log();
    }
    public void OnError(SocketIOEvent evnt)
    {
        ("Socket Error " + evnt.data).Log();
        // CheckNetwork shows the panel within 0.5 s, and OnApplicationPause then closes the socket
        // instead of sending statuses.
        GameManager.socketError = true;
    }
    void OnApplicationPause(bool pauseStatus)
    {
        ("Upper Socket Id : " + socketIo.sid).Log();
        // Landscape is forced again on every pause and every resume.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // With a working socket, pausing sends status 2. Resuming within 30 s sends status 1;
        // after longer it logs in again. Paused at 100 s and resumed at 140 s: 40 > 30, so it
        // re-logs in.
        if (socketIo.IsConnected && !GameManager.socketError)
        {
            if (pauseStatus)
            {
                UpdateSatatus(2);
                pauseTime= Time.realtimeSinceStartup;
            }
            else
            {
                // Records the moment of resuming, not of pausing.
                GameManager.lastAppPauseTime = Time.realtimeSinceStartup;
                if(Time.realtimeSinceStartup-pauseTime > 30)
                {
                    loadingView1.SetActive(true);
                    EmitLogin();
                }
                else
                {
                    UpdateSatatus(1);
                }

            }
        }
        else
        {
            socketIo.socket.Close();
        }
    }
    public void UpdateSatatus(int status)
    {
        JSONObject data = new JSONObject();
        data.AddField("UserId", GameManager.UserId);
        data.AddField("Status", status);
        ("Clint UPDATESTATUS : " + data).Log();
        // Sent without an acknowledgement callback.
        socketIo.Emit("UPDATESTATUS", data.EncryptJsonObject());
    }
    /// <summary>
    /// Balances pushed by the server. The local player's chips in GameScene are set from
    /// GameManager.CurrentCurrency after the update.
    /// </summary>
    public void OnUpdateChips(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        GameManager.Gold = ent.data.GetField("Gold").i;
        GameManager.Silver = ent.data.GetField("Silver").i;
        GameManager.Diamonds = ent.data.GetField("Diamonds").i;
        if (HomeScene.intance != null)
        {
            HomeScene.intance.UpdateGUI();
        }
        if (GameScene.intance != null)
        {
            GameScene.intance.myPlayer.playerChips = GameManager.CurrentCurrency;
        }
    }

    /// <summary>
    /// Refreshes balances with the same status handling as OnLogin but never changes scene on
    /// success.
    /// </summary>
    public void UpdateUserDetail()
    {
        JSONObject data = new JSONObject();
        data.AddField("UserId", GameManager.UserId);
        ("GETUSERDETAIL : " + data).Log();
        socketIo.Emit("GETUSERDETAIL", data.EncryptJsonObject(), delegate (JSONObject response)
        {
            response = response.list[0].DecryptJsonObject();
            if (response.StatusCode == 200)
            {
                ("GETUSERDETAIL Responce : " + response).Log();
                GameManager.Silver = response.Content.GetField("Silver").i;
                GameManager.Gold = response.Content.GetField("Gold").i;
                GameManager.Diamonds = response.Content.GetField("Diamonds").i;
                if (HomeScene.intance != null)
                {
                    HomeScene.intance.UpdateGUI();
                }
                maintenanceView.SetActive(false);
            }
            else if (response.StatusCode == 405)
            {
                maintenanceView.SetActive(true);
                maintenanceView.GetComponentInChildren<TextMeshProUGUI>().text = response.Message;
            }
            else
            {
                GameManager.isLogin = false;
                StopSocket();
                LoadSceneByName("Login");
                showToast(response.Message, 7.0f);
            }
        });
    }
    public void OnUnautorized(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        // The message is read from the decrypted data after the reset, which does not touch it.
        ResetUserData();
        intance.LoadSceneWithLoadingScreen("Login");
        showToast(ent.data.GetField("Message").MyStr, 5.0f);
    }

    /// <summary>
    /// Clears the in-memory player state, closes the socket and shows the loading view. It also
    /// signs out of Facebook or Google, whichever provider was used for a social login.
    /// </summary>
    public void ResetUserData()
    {
        // The loading view stays up until the next scene's flow hides it.
        intance.loadingView1.SetActive(true);
        GameManager.isLogin = false;
        StopSocket();
        GameManager.AvatarIndex = 0;
        GameManager.cameraImage = null;
        GameManager.socialImage = null;
        GameManager.Diamonds = 0;
        GameManager.PlayerGender = (int)Genders.Male;
        GameManager.ProfileImageURL = string.Empty;
        GameManager.LogEvent("LogOut");
        GameManager.SocialId = "-1";
        GameManager.FirstName = string.Empty;
        GameManager.LastName = string.Empty;
        GameManager.PlayerName = string.Empty;
        // Signs out only for social logins; the Google path both signs out and disconnects the
        // account from the app.
        if (GameManager.isSocialLogin)
        {
            if (GameManager.isFBLogin)
            {
                FBManger.intance.LogoutFB();
            }
            else
            {
                GoogleManager.intance.LogoutGoogle();
                GoogleManager.intance.OnDisconnect();
            }
        }
    }

    /// <summary>
    /// Server-pushed invitation with the same fields as a dynamic link, but added without the login
    /// or own-UserId checks.
    /// </summary>
    public void OnIniviteFriend(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        InviteFriendManager.intance.AddInvitation(ent.data.GetField("RoomId").MyStr, ent.data.GetField("RoomBootAmount").i, ent.data.GetField("CurrencyType").i, ent.data.GetField("PlayerName").MyStr, ent.data.GetField("PlayerGender").i, ent.data.GetField("PlayerAvatarIndex").i, ent.data.GetField("ProfileType").i, ent.data.GetField("ProfileImage").MyStr,ent.data.GetField("FacebookId").MyStr);
        if (HomeScene.intance != null)
        {
            HomeScene.intance.UpdateGUI();
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }


    string adAppId
    {
        get
        {
            // The value passed to MobileAds.Initialize in Awake.
            return "YOUR_ADMOB_APP_ID";
        }
    }
    string rewardAdId
    {
        get
        {
            return "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        }
    }

    void RequestRewardBasedVideo()
    {

        Chartboost.cacheRewardedVideo(CBLocation.Default);
    }


    /// <summary>
    /// Tries to cache again 20 s after a failed load.
    /// </summary>
    public void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        ("HandleRewardBasedVideoFailedToLoad event received with message: " + error).Log();
        Invoke("RequestRewardBasedVideo", 20.0f);
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        ("HandleRewardBasedVideoLoaded event received").Log();
        // Counts each video cached successfully.
        GameManager.RewardAdCount++;
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        ("HandleRewardBasedVideoClosed event received").Log();
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// The reward is claimed through the web service; the reward argument is not read.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {

        ("HandleRewardBasedVideoRewarded event received for ").Log();
        StartCoroutine(WebSeviceData.intance.GetVideoRewardsWebservice());
    }

    /// <summary>
    /// Shows a cached video if there is one; otherwise shows a toast and requests a video so a
    /// later try can succeed.
    /// </summary>
    public void showRewardAds()
    {
        if (Chartboost.hasRewardedVideo(CBLocation.Default))
        {
            Chartboost.showRewardedVideo(CBLocation.Default);
        }
        else
        {
            intance.showToast("Reward Ad not Available!");
            RequestRewardBasedVideo();
        }
    }

}

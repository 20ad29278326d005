  /*
   * A singleton MonoBehaviour that calls the game's HTTP API and loads pictures from URLs into UI
   * elements. Most web-service coroutines build a JSONObject, encrypt its text into one "Data"
   * form field, and POST it with the shared header to baseURL plus an endpoint name. On success
   * they decrypt and parse the reply into a static JSONObject field. On a transport error they set
   * networkError. Callers must yield on a coroutine until it finishes before reading these static
   * fields, and overlapping calls overwrite the same fields. Pictures go through two FIFO queues,
   * one for Image and one for RawImage, each drained one download at a time by a single coroutine.
   */
  using System.Collections;
 using System.Collections.Generic;
 using UnityEngine;
 using UnityEngine.Networking;
 using System;
 using UnityEngine.UI;
 using UnityEngine.Purchasing.Security;

 public class WebSeviceData :MonoBehaviour
 {
     /// <summary>
     /// Chooses what PrintWWWLog writes. Not_Log matches none of its branches, so nothing is
     /// logged.
     /// </summary>
     public enum LogType
     {
         Log_Complete,
         Log_Error_Only,
         Log_Responce_Only,
         Not_Log
     }

     [Header("Debug Setting")]
     public LogType logType;
     public Color URLColor;
     public Color ErrorColor;
     public Color TimeColor;
     /// <summary>
     /// When true, a request whose URL contains ".png", ".jpg" or ".jpeg" is logged only if it
     /// failed, whatever logType says.
     /// </summary>
     public bool ignoreImageLog;

     /// <summary>
     /// Set by the first Awake only; later instances do not replace it.
     /// </summary>
     public static WebSeviceData intance;
     /// <summary>
     /// Empty until Awake copies the server's API URL into it. Endpoint names are appended with no
     /// separator, so any trailing slash must already be part of baseURL.
     /// </summary>
     public static string baseURL = string.Empty;
     /// <summary>
     /// These hold the parsed reply of the most recent call to the matching coroutine. Before that
     /// call finishes they still hold the previous value or null.
     /// </summary>
     public static JSONObject userData;
     public static JSONObject createOTPData;
     public static JSONObject verifyOTPData;
     public static JSONObject updateProfileData;
     public static JSONObject earnInviteData;
     public static JSONObject leaderBoardData;
     public static JSONObject inAppDetails;

     /// <summary>
     /// Cleared at the start of each coroutine that logs through PrintWWWLog and set on a transport
     /// error. Because it is shared, it reflects whichever request finished last.
     /// </summary>
     public static bool networkError;

     #region Web Service URL

     /// <summary>
     /// For example, if baseURL is "B/", loginURL is "B/Login".
     /// </summary>
     string loginURL { get { return baseURL + "Login"; } }
     string purchaseInAppURL { get { return baseURL + "PurchaseInApp"; } }
     string getVideoRewardsURL { get { return baseURL + "getVideoRewards"; } }

     string getInAppDetailsURL { get { return baseURL + "GetInAppDetails"; } }
     string createOTPURL { get { return baseURL + "CreateOTP"; } }
     string verifyOTPURL { get { return baseURL + "VerifyOTP"; } }
     string resetPasswordURL { get { return baseURL + "ResetPassword"; } }
     string signUpURL { get { return baseURL + "NewSignUp"; } }
     string updateProfileURL { get { return baseURL + "UpdateProfile"; } }
     string earnInviteURL { get { return baseURL + "EarnInvite"; } }
     string leaderboardURL { get { return baseURL + "LeaderBoard"; } }
     string sendLogURL { get { return baseURL + "SendLog"; } }
     string checkNetworkURL { get { return baseURL + "checkNetwork"; } }
     string logOutURL { get { return baseURL + "LogOut"; } }
     #endregion

     /// <summary>
     /// Parallel lists: entry i of loadImageQueue is loaded from entry i of loadImageURLQueue.
     /// Every add and remove touches both lists at the same index to keep them paired.
     /// </summary>
     [SerializeField]
     private List<Image> loadImageQueue;
     [SerializeField]
     private List<RawImage> loadRawImageQueue;
     private List<string> loadImageURLQueue;
     private List<string> loadRawImageURLQueue;
     /// <summary>
     /// True while a drainer coroutine is looping. This stops a second drainer from starting on the
     /// same queue.
     /// </summary>
     private bool loadImageQueueRunning;
     private bool loadRawImageQueueRunning;

     /// <summary>
     /// Sent with every POST request; created once in Awake.
     /// </summary>
     Dictionary<string, string> header;

     /// <summary>
     /// Only the first instance initialises anything. A later instance keeps null lists and a null
     /// header, so queues and requests must go through intance.
     /// </summary>
     void Awake()
     {
         if (intance == null)
         {
             intance = this;
             // GameSetting.CurrentServer must already be available when this Awake runs.
             baseURL = GameSetting.CurrentServer.ApiServerURL;
             loadImageQueue = new List<Image>();
             loadImageURLQueue = new List<string>();
             loadRawImageQueue = new List<RawImage>();
             loadRawImageURLQueue = new List<string>();
             header = new Dictionary<string, string>();
             header.Add("ApiKey", "YOUR_API_KEY");
         }
     }

     #region Image Queue Functions

     /// <summary>
     /// If this Image is already queued, its older URL is dropped so only the newest one is loaded.
     /// For example, queue [A:u1, B:u2] plus A:u3 becomes [B:u2, A:u3]. An Image whose download is
     /// already in flight is no longer in the list, so it is fetched again afterwards and the later
     /// URL wins.
     /// </summary>
     public void AddToLoadImageQueue(Image image, string url)
     {
         if (loadImageQueue.Contains(image))
         {
             var i = loadImageQueue.IndexOf(image);
             loadImageQueue.RemoveAt(i);
             loadImageURLQueue.RemoveAt(i);
         }
         // The blank sprite hides the old picture while the download is pending.
         image.sprite = GeneralFunction.intance.blankSprite;
         loadImageQueue.Add(image);
         loadImageURLQueue.Add(url);
         // A drainer that is already running loops until Count is zero, so it also picks up this
         // new entry.
         if (!loadImageQueueRunning)
             StartCoroutine(downloadingQueueImages());
     }

     public void AddToLoadImageQueue(RawImage image, string url)
     {
         if (loadRawImageQueue.Contains(image))
         {
             var i = loadRawImageQueue.IndexOf(image);
             loadRawImageQueue.RemoveAt(i);
             loadRawImageURLQueue.RemoveAt(i);
         }
         image.texture = GeneralFunction.intance.blankSprite.texture;
         loadRawImageQueue.Add(image);
         loadRawImageURLQueue.Add(url);
         if (!loadRawImageQueueRunning)
             StartCoroutine(downloadingRawQueueImages());
     }

     /// <summary>
     /// The head of both lists is taken before each download, so entries added meanwhile keep their
     /// alignment. Entries whose Image was destroyed compare equal to null and are skipped.
     /// </summary>
     public IEnumerator downloadingQueueImages()
     {
         loadImageQueueRunning = true;
         while (loadImageQueue.Count > 0)
         {
             var image = loadImageQueue[0];
             var url = loadImageURLQueue[0];
             loadImageQueue.RemoveAt(0);
             loadImageURLQueue.RemoveAt(0);
             if (image != null)
             {
                 yield return StartCoroutine(setImageFromWeb(image, url));
             }
         }
         // The flag is cleared before the unload wait. An add during UnloadUnusedAssets therefore
         // starts a new drainer instead of leaving its entry stranded in the queue.
         loadImageQueueRunning = false;
         // Unloads assets nothing references any more, such as textures of sprites replaced by
         // newer downloads.
         yield return Resources.UnloadUnusedAssets();
     }

     /// <summary>
     /// Same flow as downloadingQueueImages, but for the RawImage lists and their own running flag.
     /// </summary>
     public IEnumerator downloadingRawQueueImages()
     {
         loadRawImageQueueRunning = true;
         while (loadRawImageQueue.Count > 0)
         {
             var image = loadRawImageQueue[0];
             var url = loadRawImageURLQueue[0];
             loadRawImageQueue.RemoveAt(0);
             loadRawImageURLQueue.RemoveAt(0);
             if (image != null)
             {
                 yield return StartCoroutine(setImageFromWeb(image, url));
             }
         }
         loadRawImageQueueRunning = false;
         yield return Resources.UnloadUnusedAssets();
     }
     #endregion

     #region Set Image From Web

     /// <summary>
     /// url must not be null, since Equals is called on it. Backslashes are removed before
     /// fetching, so "a\/b.png" becomes "a/b.png".
     /// </summary>
     public IEnumerator setImageFromWeb(Image image, string url)
     {
         if (!url.Equals(string.Empty))
         {
             var request = new WWW(url.Replace(@"\", string.Empty));
             yield return request;
             if (request.error == null)
             {
                 // The target is checked again after the wait, because it may have been destroyed
                 // during the download.
                 if (image != null && image.gameObject != null)
                     image.sprite = Sprite.Create(request.texture, new Rect(0, 0, request.texture.width, request.texture.height), new Vector2(0, 0));
             }
             else
             {
                 ExtentionMethods.Log(request.error);
             }
             request.Dispose();
         }
         else
         {
             ExtentionMethods.Log("Invalid URL " + url.Replace(@"\", string.Empty));
         }
     }

     /// <summary>
     /// Sets the image from web.
     /// </summary>
     /// <returns>The image from web.</returns>
     /// <param name="image">Image.</param>
     /// <param name="url">URL.</param>
     public IEnumerator setImageFromWeb(RawImage image, string url)
     {
         // Unlike the Image overload, this assigns textureNonReadable, so the texture keeps no
         // CPU-side pixel copy.
         if (!url.Equals(string.Empty))
         {
             var request = new WWW(url.Replace(@"\", string.Empty));
             yield return request;
             if (request.error == null)
             {
                 if (image != null && image.gameObject != null)
                     image.texture = request.textureNonReadable;
             }
             else
             {
                 ExtentionMethods.Log(request.error);
             }
             request.Dispose();
         }
         else
         {
             ExtentionMethods.Log("Invalid URL " + url.Replace(@"\", string.Empty));
         }
     }

     /// <summary>
     /// On a finished request the callback always gets a value: the downloaded sprite on success or
     /// the blank sprite on error. With an empty url the callback is never called, so callers
     /// waiting for a value must allow for that.
     /// </summary>
     public IEnumerator getSpriteFromWeb(Action<Sprite> sendSprite, string url)
     {
         if (!url.Equals(string.Empty))
         {
             var request = new WWW(url.Replace(@"\", string.Empty));
             yield return request;
             if (request.error == null)
             {
                 Texture2D texture = new Texture2D(request.texture.width, request.texture.height);
                 request.LoadImageIntoTexture(texture);
                 Destroy(texture);
                 sendSprite(Sprite.Create(request.texture, new Rect(0, 0, request.texture.width, request.texture.height), new Vector2()));
             }
             else
             {
                 ExtentionMethods.Log(request.error + url);
                 sendSprite(GeneralFunction.intance.blankSprite);
             }
             request.Dispose();
         }
         else
         {
             ExtentionMethods.Log("Invalid URL " + url.Replace(@"\", string.Empty));
         }
     }

     /// <summary>
     /// Same contract as getSpriteFromWeb, but it hands back a Texture2D, using the blank sprite's
     /// texture on error.
     /// </summary>
     public IEnumerator getTextureFromWeb(Action<Texture2D> sendTexure, string url)
     {
         if (!url.Equals(string.Empty))
         {
             var request = new WWW(url.Replace(@"\", string.Empty));
             yield return request;
             if (request.error == null)
             {
                 Texture2D texture = new Texture2D(request.texture.width, request.texture.height);
                 request.LoadImageIntoTexture(texture);
                 Destroy(texture);
                 sendTexure(request.texture);
             }
             else
             {
                 ExtentionMethods.Log(request.error + url);
                 sendTexure(GeneralFunction.intance.blankSprite.texture);
             }
             request.Dispose();
         }
         else
         {
             ExtentionMethods.Log("Invalid URL " + url.Replace(@"\", string.Empty));
         }
     }

     /// <summary>
     /// Each picture is fetched only when it is missing or still the blank placeholder. The camera
     /// picture is fetched first for ProfileType 2, then the social picture. The social callback
     /// also refreshes HomeScene if one exists.
     /// </summary>
     public IEnumerator downloadProfilePic()
     {
         if (GameManager.ProfileType == 2)
         {
             if (GameManager.cameraImage == null || GameManager.cameraImage == GeneralFunction.intance.blankSprite.texture)
                 yield return intance.getTextureFromWeb((obj) => GameManager.cameraImage = obj, GameManager.ProfileImageURL);
         }
         if (GameManager.isSocialLogin)
         {
             if (GameManager.socialImage == null || GameManager.socialImage == GeneralFunction.intance.blankSprite.texture)
             {
                 yield return intance.getTextureFromWeb((obj) =>
                 {
                     GameManager.socialImage = obj;
                     if (HomeScene.intance != null)
                         HomeScene.intance.UpdateGUI();
                 }, GameManager.SocialPictureUrl);
             }
         }
     }

     /// <summary>
     /// Picks the picture source from profileType. A Facebook profile builds a picture URL from
     /// fbId and queues it. A default avatar loads synchronously from Resources at
     /// "Gender/&lt;gender&gt;/&lt;avatarIndex&gt;", so gender 1 with avatar 3 gives "Gender/1/3".
     /// Any other type queues imageURL.
     /// </summary>
     public void setProfileImage(RawImage image, long profileType, long gender, long avatarIndex, string fbId = "", string imageURL = "")
     {
         if (profileType == (long)ProfileTypes.FBProfile)
         {
             AddToLoadImageQueue(image, "https://graph.facebook.com/" + fbId + "/picture?type=square");
         }
         else if (profileType == (long)ProfileTypes.DefultAvatar)
         {
             image.texture = Resources.Load<Texture2D>("Gender/" + gender + "/" + avatarIndex);
         }
         else
         {
             AddToLoadImageQueue(image, imageURL);
         }
     }
     #endregion

     #region Web Service Functions

     /// <summary>
     /// On a transport error this method runs itself again with the same arguments a second later,
     /// and waits for it, so it keeps retrying until a response arrives.
     /// </summary>
     public IEnumerator InAppPurchaseWebservice(string inAppId, string transactionId)
     {
         // The JSON text is encrypted and sent as the single form field "Data". The reply is
         // decrypted by ExtentionMethods.decryptText before it is parsed.
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         form.AddField("InAppId", inAppId);
         form.AddField("TransactionId", transactionId);
         form.AddField("Platform", 0);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(purchaseInAppURL, mainform.data, header);
         networkError = false;
         // Time.time is scaled game time, so the logged duration follows Time.timeScale rather
         // than wall-clock time.
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             JSONObject data = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
             // The server's Message is shown whatever its status code, and the loading view is
             // closed.
             GeneralFunction.intance.showToast(data.Message, 2.5f);
             GeneralFunction.intance.loadingView2.SetActive(false);
             // The user-detail refresh is skipped while the socket is marked as failed.
             if (!GameManager.socketError)
             {
                 GeneralFunction.intance.UpdateUserDetail();
             }
         }
         else
         {
             networkError = true;
             // networkError stays true during this second; the nested call clears it again when it
             // starts.
             yield return new WaitForSeconds(1);
             yield return StartCoroutine(InAppPurchaseWebservice(inAppId, transactionId));
         }
         request.Dispose();
     }

     public IEnumerator GetVideoRewardsWebservice()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         form.AddField("Platform", 0);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(getVideoRewardsURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             JSONObject data = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
             // Only status 200 gives feedback. Silver 500 with Diamonds 0 gives "You got 500
             // chips". Silver 500 with Diamonds 10 adds " and 10 diamonds". Both zero shows an
             // empty toast. loadingView2 is hidden only on this path.
             if (data.StatusCode == 200)
             {
                 string message = string.Empty;
                 if (data.Content.GetField("Silver").n>0)
                 {
                     message = "You got " + data.Content.GetField("Silver").MyStr +" chips";

                     if (data.Content.GetField("Diamonds").n > 0)
                         message += " and " + data.Content.GetField("Diamonds").MyStr + " diamonds";

                 }else if (data.Content.GetField("Diamonds").n > 0)
                 {
                     message = "You got " + data.Content.GetField("Diamonds").MyStr + " diamonds";
                 }
                 GeneralFunction.intance.showToast(message, 5f);
                 GeneralFunction.intance.loadingView2.SetActive(false);
                 if (!GameManager.socketError)
                 {
                     GeneralFunction.intance.UpdateUserDetail();
                 }
             }
         }
         else
         {
             networkError = true;
         }
         request.Dispose();
     }

     /// <summary>
     /// Server-side failures still arrive as a parsed userData; only a transport error sets it to
     /// null. Callers must check both networkError and the reply's content.
     /// </summary>
     public IEnumerator loginWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject formObj = new JSONObject();
         formObj.AddField("LoginType", GameManager.LoginType);
         formObj.AddField("FacebookId", GameManager.SocialId);
         formObj.AddField("Mobile", GameManager.MobileNumber);
         // The password goes into the encrypted payload. PrintWWWLog masks it in the log.
         formObj.AddField("Password", GameManager.Password);
         formObj.AddField("DeviceId", GameManager.DeviceToken);
         formObj.AddField("UserId", GameManager.UserId);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(formObj.ToString()));
         WWW request = new WWW(loginURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, formObj, dif);
         if (request.error == null)
         {
             userData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             userData = null;
             networkError = true;
         }
         request.Dispose();
     }

     /// <summary>
     /// Fetches the in-app product list, with StoreType fixed at 0, into inAppDetails.
     /// </summary>
     public IEnumerator getInAppDetailWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("StoreType", 0);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(getInAppDetailsURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             inAppDetails = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             inAppDetails = null;
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator createOTPWebService(int type, string mobileNum)
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("Mobile", mobileNum);
         form.AddField("Type", type);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         // Cleared before sending, so after a transport error it stays null rather than holding an
         // older reply.
         createOTPData = null;
         WWW request = new WWW(createOTPURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             createOTPData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator verifyOTPWebService(string OTPId, string OTP)
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("OTPId", OTPId);
         form.AddField("OTP", OTP);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         // Cleared before sending for the same reason as createOTPData.
         verifyOTPData = null;
         WWW request = new WWW(verifyOTPURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             verifyOTPData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator resetPasswordWebService(string OTPId, string OTP, string newPassword)
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("OTPId", OTPId);
         form.AddField("OTP", OTP);
         form.AddField("Password", newPassword);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         // Stores its reply in verifyOTPData, so it shares that result slot with
         // verifyOTPWebService. Whichever ran last is what callers see.
         verifyOTPData = null;
         WWW request = new WWW(resetPasswordURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             verifyOTPData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             networkError = true;
         }
         request.Dispose();
     }

     /// <summary>
     /// Sends the whole log file as Base64 inside the encrypted payload. networkError is not
     /// touched and nothing is logged through PrintWWWLog. GeneralFunction.Awake creates the log
     /// file, so it is there to read.
     /// </summary>
     public IEnumerator sendLogWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         // Spaces become underscores, so a player named "A B" becomes "A_B". The timestamp uses
         // hh, a 12-hour clock with no AM/PM marker.
         string fileName = GameManager.UserId + "_" + GameManager.PlayerName;
         fileName += "_" + System.DateTime.Now.ToString("yy-MMM-dd ddd hh-mm-ss");
         form.AddField("FileName", fileName.Replace(" ", "_"));
         // The whole file is read into memory, and Base64 enlarges it by about a third before
         // encryption.
         var data = System.IO.File.ReadAllBytes(GameManager.logFilePath);
         form.AddField("Data", System.Convert.ToBase64String(data, 0, data.Length));
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(sendLogURL, mainform.data, header);
         yield return request;
         if (request.error == null)
         {
             GeneralFunction.intance.showToast("Log Send Success Fully", 2.5f);
             // After a successful send the file is deleted. AppendAllText then recreates it with a
             // single marker line, so later logging continues in a fresh file.
             System.IO.File.Delete(GameManager.logFilePath);
             System.IO.File.AppendAllText(GameManager.logFilePath, "New File Create After Log Send : " + DateTime.Now);
         }
         else
         {
             GeneralFunction.intance.showToast(request.error, 2.5f);
         }
         request.Dispose();
     }

     public IEnumerator signUpWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("LoginType", GameManager.LoginType);
         // FacebookId is sent empty unless this is a social login.
         form.AddField("FacebookId", GameManager.isSocialLogin ? GameManager.SocialId : string.Empty);
         form.AddField("DeviceId", GameManager.DeviceToken);
         form.AddField("Name", GameManager.PlayerName);
         form.AddField("Gender", GameManager.PlayerGender);
         form.AddField("AvatarIndex", GameManager.AvatarIndex);
         form.AddField("ProfileType", GameManager.ProfileType);
         // Latitude and longitude are always sent as "0".
         form.AddField("Latitude", "0");
         form.AddField("Longitude", "0");
         form.AddField("FirstName", GameManager.FirstName);
         form.AddField("LastName", GameManager.LastName);
         form.AddField("Mobile", GameManager.MobileNumber);
         form.AddField("Email", GameManager.Email);
         form.AddField("Password", GameManager.Password);
         // The camera picture is sent as Base64 PNG only when one exists. EncodeToPNG needs a
         // readable texture.
         if (GameManager.cameraImage != null)
         {
             form.AddField("ProfileImage", System.Convert.ToBase64String(GameManager.cameraImage.EncodeToPNG()));
         }

         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(signUpURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             userData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             userData = null;
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator updateProfileWebService(string name, int gender, int avatarIndex, int profileType, Texture2D cameraImage)
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         form.AddField("Name", name);
         form.AddField("Gender", gender);
         form.AddField("AvatarIndex", avatarIndex);
         form.AddField("ProfileType", profileType);
         // The picture is sent only for profileType 2 with an image present. Otherwise the field
         // is still sent, as an empty string.
         if (cameraImage != null && profileType == 2)
         {
             form.AddField("ProfileImage", System.Convert.ToBase64String(cameraImage.EncodeToPNG()));
         }
         else
         {
             form.AddField("ProfileImage", string.Empty);
         }
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(updateProfileURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;

         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             updateProfileData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             updateProfileData = null;
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator earnInviteWebService(string inviteCode)
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         // LoginType here is "0" for a social login and "1" otherwise, derived from isSocialLogin
         // rather than GameManager.LoginType.
         form.AddField("LoginType", GameManager.isSocialLogin ? "0" : "1");
         form.AddField("InviteCode", inviteCode);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(earnInviteURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;

         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             earnInviteData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             earnInviteData = null;
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator leaderBoardWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(leaderboardURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
             leaderBoardData = new JSONObject(ExtentionMethods.decryptText(request), -2, false, false);
         }
         else
         {
             leaderBoardData = null;
             networkError = true;
         }
         request.Dispose();
     }

     public IEnumerator logOutWebService()
     {
         WWWForm mainform = new WWWForm();
         JSONObject form = new JSONObject();
         form.AddField("UserId", GameManager.UserId);
         mainform.AddField("Data", GameManager.MyEncryptor.Encrypt(form.ToString()));
         WWW request = new WWW(logOutURL, mainform.data, header);
         networkError = false;
         float dif = Time.time;
         yield return request;
         dif = Time.time - dif;
         PrintWWWLog(request, form, dif);
         if (request.error == null)
         {
         }
         else
         {
             // On a transport error the cached login reply is dropped; on success userData is left
             // as it was.
             userData = null;
             networkError = true;
         }
         request.Dispose();
     }

     /// <summary>
     /// A plain GET with no header or encrypted form. A failure marks the socket as failed, waits a
     /// second, and then closes the socket connection.
     /// </summary>
     public IEnumerator checkNetworkWebServices()
     {
         WWW request = new WWW(checkNetworkURL);
         yield return request;
         if (request.error != null)
         {
             GameManager.socketError = true;
             yield return new WaitForSeconds(1);
             GeneralFunction.intance.socketIo.socket.Close();
             ExtentionMethods.Log("Network Error : " + request.error);
         }
         else
         {
             ExtentionMethods.Log("Network OK : " + request.text);

         }
         request.Dispose();
     }
     #endregion

     /// <summary>
     /// Decides what to log. The image-URL filter runs first. Then Log_Complete logs the URL, the
     /// sent data, the time and either the decrypted reply or the error. Log_Responce_Only logs the
     /// reply on success and the full error entry on failure. Log_Error_Only logs failures only.
     /// </summary>
     void PrintWWWLog(WWW request, WWWForm form, float loadtime = 0)
     {
         string url = request.url + "?" + form.ToString();
         string error = request.error + "?" + form.ToString();
         string time = loadtime + string.Empty;

         // The image check is a plain substring match, so any URL containing ".png" anywhere
         // counts as an image.
         if (ignoreImageLog)
         {
             if (request.url.Contains(".png") || request.url.Contains(".jpg") || request.url.Contains(".jpeg"))
             {
                 if (request.error != null)
                     ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
                 return;
             }
         }
         if (logType == LogType.Log_Complete)
         {
             if (request.error == null)
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + ExtentionMethods.decryptText(request));
             else
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
         else if (logType == LogType.Log_Responce_Only)
         {
             if (request.error == null)
                 ExtentionMethods.Log(ExtentionMethods.decryptText(request));
             else
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
         else if (logType == LogType.Log_Error_Only)
         {
             if (request.error != null)
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
     }

     /// <summary>
     /// Same selection rules as the WWWForm overload. If the form has a Password field, it is
     /// masked on a copy, so the caller's JSONObject is left unchanged.
     /// </summary>
     public void PrintWWWLog(WWW request, JSONObject form, float loadtime = 0)
     {
         JSONObject logForm = form;
         if (form.HasField("Password"))
         {
             logForm = form.Copy();
             logForm.SetField("Password", "***");
         }
         string url = request.url + "\nSend : " + logForm.ToString();
         string error = request.error + "\nSend : " + logForm.ToString();
         // The load time is the float number of seconds, turned into text by concatenation.
         string time = loadtime + string.Empty;

         if (ignoreImageLog)
         {
             if (request.url.Contains(".png") || request.url.Contains(".jpg") || request.url.Contains(".jpeg"))
             {
                 if (request.error != null)
                     ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
                 return;
             }
         }
         if (logType == LogType.Log_Complete)
         {
             if (request.error == null)
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + ExtentionMethods.decryptText(request));
             else
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
         else if (logType == LogType.Log_Responce_Only)
         {
             if (request.error == null)
                 ExtentionMethods.Log(ExtentionMethods.decryptText(request));
             else
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
         else if (logType == LogType.Log_Error_Only)
         {
             if (request.error != null)
                 ExtentionMethods.Log(url + "\nTime : " + time + "\n\n" + error);
         }
     }
 }

/*
 * Holds app-wide game state as static members. Profile fields, login flags and sound settings are
 * read and written through MyEncryptor under fixed keys on every access. Coin balances and the
 * currency type live only in memory, as strings made by MyEncryptor.Encrypt that are decrypted on
 * each read. CurrencyType decides which of Gold or Silver the CurrentCurrency, CurrentCoinSprite
 * and playbleBootAmount members use, so it has to be set before they are read. Room fields
 * describe the current table, and the LogEvent and setAnalytics methods forward data to Unity
 * Analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour {

    public const string GoldCoinSprite = " 🔴";
    public const string SilverCoinSprite = " 🔵";
    public static string logFilePath;
    public static float lastAppPauseTime;

    public static Texture2D socialImage;
    public static Texture2D cameraImage;

    public static string storeURL { get { return "https://play.google.com/store/apps/details?id=com.royale.teenpatti"; } }

    public static bool isSocialLogin { get { return LoginType == LoginTypes.Social; } }

    static byte[] IV = new byte[16];
    /// <summary>
    /// A single shared instance backs every persisted property and balance field below. It is built
    /// from IV in a static initializer, and static fields initialize in textual order, so IV must
    /// stay declared above this line.
    /// </summary>
    public static SecureEncryptor MyEncryptor = new SecureEncryptor("ENCRYPTION_KEY__", IV);

    public static int RewardAdCount
    {
        // The key is today's date from ToShortDateString, so the count is tracked per day. A new
        // day reads a key not yet written and falls back to the 0 passed here. The key format
        // follows the current culture.
        get { return MyEncryptor.GetInt(DateTime.Now.ToShortDateString(), 0); }
        set { MyEncryptor.SetInt(DateTime.Now.ToShortDateString(), value); }
    }

    public static int RewardAdLimit = 5;

    public static string FirstName
    {
        get { return MyEncryptor.GetString("FirstName", string.Empty); }
        set { MyEncryptor.SetString("FirstName", value); }
    }
    public static string LastName
    {
        get { return MyEncryptor.GetString("LastName", string.Empty); }
        set { MyEncryptor.SetString("LastName", value); }
    }
    public static string MobileNumber
    {
        get { return MyEncryptor.GetString("MobileNumber", string.Empty); }
        set { MyEncryptor.SetString("MobileNumber", value); }
    }
    public static string Email
    {
        get { return MyEncryptor.GetString("Email", string.Empty); }
        set { MyEncryptor.SetString("Email", value); }
    }
    public static string Password
    {
        get { return MyEncryptor.GetString("Password", string.Empty); }
        set { MyEncryptor.SetString("Password", value); }
    }

    /// <summary>
    /// Booleans are stored as the ints 1 and 0, and any stored value other than 1 reads as false.
    /// </summary>
    public static bool isLogin
    {
        get { return MyEncryptor.GetInt("isLogin", 0) == 1; }
        set { MyEncryptor.SetInt("isLogin", !value ? 0 : 1); }
    }
    public static int LoginType
    {
        // isSocialLogin compares this value against LoginTypes.Social.
        get { return MyEncryptor.GetInt("LoginType", 0); }
        set { MyEncryptor.SetInt("LoginType", value); }
    }
    public static string UserId
    {
        // When nothing is stored this falls back to "-1" rather than to an empty string, and
        // setAnalyticsUserID sends that value as it is.
        get { return MyEncryptor.GetString("UserId", "-1"); }
        set { MyEncryptor.SetString("UserId", value); }
    }
    public static string PlayerName
    {
        // The storage key "Name" differs from the property name, as "FBId" does for SocialId.
        // Changing either key would stop previously saved values from being read.
        get { return MyEncryptor.GetString("Name", string.Empty); }
        set { MyEncryptor.SetString("Name", value); }
    }
    public static string SocialId
    {
        get { return MyEncryptor.GetString("FBId", string.Empty); }
        set { MyEncryptor.SetString("FBId", value); }
    }
    /// <summary>
    /// Gender, profile type, image URL and avatar index are plain static fields, not encrypted
    /// storage, so they return to these defaults on each launch.
    /// </summary>
    public static int PlayerGender = (int)Genders.Male;

    public static int ProfileType = (int)ProfileTypes.DefultAvatar;
    public static string ProfileImageURL = string.Empty;
    public static int AvatarIndex = 0;

    public static string DeviceToken
    {
        get { return MyEncryptor.GetString("DeviceToken", string.Empty); }
        set { MyEncryptor.SetString("DeviceToken", value); }
    }
    public static bool isDisableAllSound
    {
        get { return MyEncryptor.GetInt("isDisableAllSound", 0) == 1; }
        set { MyEncryptor.SetInt("isDisableAllSound", !value ? 0 : 1); }
    }
    public static bool isFBLogin
    {
        get { return MyEncryptor.GetInt("isFBLogin", 0) == 1; }
        set { MyEncryptor.SetInt("isFBLogin", !value ? 0 : 1); }
    }
    public static bool isShowHowToPlay
    {
        get { return MyEncryptor.GetInt("isHowToPlay", 0) == 1; }
        set { MyEncryptor.SetInt("isHowToPlay", !value ? 0 : 1); }
    }
    public static bool isBGSound
    {
        // The sound, vibration and isTTCEnable toggles default to 1, so they read true until
        // switched off. The flags above them default to 0.
        get { return MyEncryptor.GetInt("isBGSound", 1) == 1; }
        set { MyEncryptor.SetInt("isBGSound", !value ? 0 : 1); }
    }
    public static bool isPlayerTurnSound
    {
        get { return MyEncryptor.GetInt("isPlayerTurnSound", 1) == 1; }
        set { MyEncryptor.SetInt("isPlayerTurnSound", !value ? 0 : 1); }
    }
    public static bool isEffectSound
    {
        get { return MyEncryptor.GetInt("isEffectSound", 1) == 1; }
        set { MyEncryptor.SetInt("isEffectSound", !value ? 0 : 1); }
    }
    public static bool isVibrationOn
    {
        get { return MyEncryptor.GetInt("isVibrationOn", 1) == 1; }
        set { MyEncryptor.SetInt("isVibrationOn", !value ? 0 : 1); }
    }
    public static bool isTTCEnable
    {
        get { return MyEncryptor.GetInt("isTTCEnable", 1) == 1; }
        set { MyEncryptor.SetInt("isTTCEnable", !value ? 0 : 1); }
    }

    public static string SocialPictureUrl
    {
        get { return MyEncryptor.GetString("SocialPictureUrl", string.Empty); }
        set { MyEncryptor.SetString("SocialPictureUrl", value); }
    }

    public static Texture2D PlayerProfileTexture      // call this when profile refresh required
    {
        get
        {
            // FBProfile returns socialImage and DefultAvatar loads a texture from Resources. For
            // example, PlayerGender 1 with AvatarIndex 3 loads "Gender/1/3". Any other ProfileType
            // returns cameraImage.
            if (ProfileType == (int)ProfileTypes.FBProfile)
                return socialImage;
            else if (ProfileType == (int)ProfileTypes.DefultAvatar)
                return Resources.Load<Texture2D>("Gender/" + PlayerGender + "/" + AvatarIndex);

            return cameraImage;
        }
    }

    /// <summary>
    /// The balance exists only as this encrypted string, and each get decrypts it again. Nothing in
    /// this class writes it to storage.
    /// </summary>
    static string _Diamonds = string.Empty;
    public static long Diamonds
    {
        get { return MyEncryptor.DecryptLong(_Diamonds, 0); }
        set { _Diamonds = MyEncryptor.Encrypt(value); }
    }
    static string _Gold = string.Empty;
    public static long Gold
    {
        get { return MyEncryptor.DecryptLong(_Gold, 0); }
        // Gold and Silver also log each new value, which Diamonds does not.
        set { _Gold = MyEncryptor.Encrypt(value); ("Gold : " + value).Log(); }
    }
    static string _Silver = string.Empty;
    public static long Silver
    {
        get { return MyEncryptor.DecryptLong(_Silver, 0); }
        set { _Silver = MyEncryptor.Encrypt(value); ("Silver : " + value).Log(); }
    }
    static string _CurrencyType = string.Empty;

    public static string UserLevel = string.Empty;

    /// <summary>
    /// 0 = Silver and 1 = Gold
    /// </summary>
    public static long CurrencyType
    {
        get
        {
            return MyEncryptor.DecryptLong(_CurrencyType, 0);
        }
        set
        {
            _CurrencyType = MyEncryptor.Encrypt(value);
        }
    }

    public static bool comeFromLogin = false;
    public static bool socketError = false;
    public static bool isInvited = false;
    public static string InviteCode = string.Empty;

    public static long InviteMembarLimit = 10;
    public static long InviteReward = 400000;
    public static long InvitedReward = 80000;

    public static bool needLeaderboardUpdate = true;

    //------------------- Game Play CURRENCY Variable----------------------

    /// <summary>
    /// Used for Get And Set The CurrentCurrency Only - Depend On CurrenctType Value
    /// </summary>
    public static long CurrentCurrency
    {
        get
        {
            // Any CurrencyType other than Currency.Silver selects Gold. For example, a value of 5
            // reads and writes Gold.
            return (CurrencyType != (int)Currency.Silver ? Gold : Silver);
        }
        set
        {
            if (CurrencyType == (int)Currency.Silver)
                Silver = value;
            else
                Gold = value;
        }
    }

    /// <summary>
    /// Used for Getting Current Coin Sprite
    /// </summary>
    public static string CurrentCoinSprite
    {
        get
        {
            return (CurrencyType != (int)Currency.Silver ? GoldCoinSprite : SilverCoinSprite);
        }
    }
    /// <summary>
    /// Contain BootAmounts List As Per Current Currency
    /// </summary>
    public static List<long> bootAmountList = new List<long>();
    /// <summary>
    /// Return Playeble Boot Amount depend on player CurrentCurrency list
    /// </summary>
    public static long playbleBootAmount
    {
        get
        {
            if (bootAmountList.Count == 0)
                return 2;

            // Integer division keeps 1/1024 of the balance. The loop assumes bootAmountList is
            // sorted ascending and returns the entry before the first one that is larger. For
            // example, with a list of 100, 500, 1000 and a balance of 600000, the affordable value
            // is 585, and the result is 500. A balance of 1000 gives 0, which still returns the
            // first entry, 100. Values above every entry return the last one.
            long affordableBoot = CurrentCurrency / 1024;

            for (int i = 1; i < bootAmountList.Count; i++)
            {
                if (affordableBoot < bootAmountList[i])
                {
                    return bootAmountList[i - 1];
                }
            }

            return bootAmountList[bootAmountList.Count - 1];
        }
    }

    #region Room Details

    public static string RoomId = string.Empty;
    /// <summary>
    /// Return True Current Room Is Variation Room
    /// </summary>
    public static bool isVariationRoom
    {
        get
        {
            // Only these three room types count as variation rooms.
            return RoomType == (int)RoomTypes.PracticeVariation || RoomType == (int)RoomTypes.FriendsVariation || RoomType == (int)RoomTypes.CashVariation;
        }
    }
    public static long RoomType = (int)RoomTypes.Practice;
    public static long RoomGameStatus = (int)GameStatus.Wait;
    public static long RoomBootAmount = 0;
    public static long RoomDealerId = 0;
    public static long RoomVariationType = 0;
    /// <summary>
    /// Return Variation Name
    /// </summary>
    public static string RoomVariationString
    {
        get
        {
            // Unmatched values return "Simple" in mixed case, while SimpleVariation returns
            // "SIMPLE".
            switch (RoomVariationType)
            {
                case (int)RoomVariationName.SimpleVariation:
                    return "SIMPLE";
                case (int)RoomVariationName.AK47:
                    return "AK47";
                case (int)RoomVariationName.Joker:
                    return "JOKER";
                case (int)RoomVariationName.LowestJoker:
                    return "LOWEST JOKER";
                case (int)RoomVariationName.FaceOff:
                    return "FACE OFF";
                case (int)RoomVariationName.WildCard:
                    return "999";
                case (int)RoomVariationName.Muflis:
                    return "MUFLIS";
                case (int)RoomVariationName.FourByBoot:
                    return "4X BOOT";
            }
            return "Simple";
        }
    }
    public static long RoomPotAmount = 0;
    public static long RoomDealSitIndex = 0;
    public static string RoomDealUserId = string.Empty;
    public static long RoomCurrentPlayerSitIndex = 0;
    public static string RoomCurrentPlayerUserId = string.Empty;
    public static long RoomTotalPlayer = 0;
    public static long RoomTips = 0;
    public static bool _isDealing = false;
    public static bool isDealing
    {
        get
        {
            return _isDealing;
        }
        set
        {
            _isDealing = value;
        }
    }

    public static bool switchTable = false;

    public static bool goToInvitation = false;
    public static string goToInvitationRoomId = "f";

    #endregion Room Details

    #region Save Data

    public static JSONObject dailyBonusData;

    #endregion Save Data

    // Events
    public static void LogEvent(string eventName)
    {
        // Only this overload also writes the event name to the local log.
        Analytics.CustomEvent(eventName);
        ("Event Log : " + eventName).Log();
    }
    public static void LogEvent(string eventName, JSONObject data)
    {
        // The JSON payload is converted to a dictionary, because CustomEvent takes a dictionary of
        // parameters.
        Analytics.CustomEvent(eventName, data.ToDictionary());
    }

    public static void setAnalyticsUserID() {
        // Concatenating with an empty string passes UserId through as a string, which is "-1" when
        // no id has been saved.
        Analytics.SetUserId("" + UserId);
    }

    public static void setAnalyticsUserGender()
    {
        // Any gender value other than Male is reported as Female.
        if (PlayerGender == (int)Genders.Male)
            Analytics.SetUserGender(Gender.Male);
        else
            Analytics.SetUserGender(Gender.Female);
    }

    public static DateTime RoomLastDealerChanged;

    public static Card RoomJoker = null;
}

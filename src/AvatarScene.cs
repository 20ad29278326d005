/*
 * Drives the profile editing screen. It loads the saved name, gender, avatar index and picture
 * source from GameManager, then lets the player cycle 3D avatar models, switch gender, and choose
 * a picture from the social account, a bundled avatar image, the camera or the gallery. The chosen
 * picture is mirrored onto two RawImages. Start waits for a profile picture download before it
 * reads the GameManager textures. Confirming either signs the player up or updates the profile
 * through WebSeviceData, depending on GameManager.comeFromLogin, and both paths write results into
 * GameManager before loading HomeScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AvatarScene : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Start, so it stays null until this object's Start has run.
    /// </summary>
    public static AvatarScene intance;
    public AudioSource bgMusic;

    public TMPro.TMP_InputField nameInput;

    [Header("Avatar")]
    public List<GameObject> maleList;
    public List<GameObject> femaleList;
    public List<Toggle> genderToggle;

    public RawImage profileImage1;

    [Header("Profile")]
    public RawImage profileImage2;
    public GameObject fbBtn;
    public Sprite fbIcon, googleIcon;
    /// <summary>
    /// Working copies of the social and camera pictures; new captures replace cameraImage, and only
    /// the sign-up and update coroutines copy them back to GameManager.
    /// </summary>
    private Texture2D fbImage, cameraImage;

    /// <summary>
    /// gender also indexes genderToggle and forms part of the bundled avatar image path.
    /// </summary>
    private int gender, avatarIndex;
    /// <summary>
    /// The model shown now; it is hidden before another is activated, so only one model stays
    /// visible.
    /// </summary>
    private GameObject currectModel;
    private int profileType = (int)ProfileTypes.DefultAvatar;

    private System.Collections.IEnumerator Start()
    {
        intance = this;
        GeneralFunction.intance.loadingView1.SetActive(true);
        // The GameManager textures below are read only after this download coroutine has finished.
        yield return WebSeviceData.intance.downloadProfilePic();

        profileType = GameManager.ProfileType; // 2 for camera photo and 1 for avatar
        fbImage = GameManager.socialImage;
        cameraImage = GameManager.cameraImage;

        gender = GameManager.PlayerGender; // 0 for fe 1 for ma
        avatarIndex = GameManager.AvatarIndex;

        // The starting toggle is set before the listeners are added, so this neither calls
        // ChangeGender nor plays a click.
        genderToggle[gender].isOn = true;
        genderToggle.ForEach(obj => obj.onValueChanged.AddListener(ChangeGender));
        nameInput.text = GameManager.PlayerName;

        if (GameManager.isSocialLogin)
        {
            fbBtn.SetActive(true);
            fbBtn.GetComponent<Image>().sprite = GameManager.isFBLogin ? fbIcon : googleIcon;
        }
        else
        {
            fbBtn.SetActive(false);
        }
        UpdateProfileImage();
        UpdateAvatar();
        yield return new WaitForSeconds(0.5f);
        GeneralFunction.intance.loadingView1.SetActive(false);
        // Music stays muted when all sound or background sound is off, and also whenever this
        // screen was reached from login.
        bgMusic.mute = GameManager.isDisableAllSound || !GameManager.isBGSound || GameManager.comeFromLogin;
        bgMusic.Play();
    }

    private void UpdateAvatar()
    {
        if (currectModel != null)
        {
            currectModel.SetActive(false);
        }

        // Clamping keeps the index valid for the new gender's list: with female index 4 and three
        // male models, switching to male gives index 2.
        if (gender == (int)Genders.Female) //Female
        {
            avatarIndex = Mathf.Clamp(avatarIndex, 0, femaleList.Count - 1);
        }
        else
        {
            avatarIndex = Mathf.Clamp(avatarIndex, 0, maleList.Count - 1);
        }
        currectModel = gender == (int)Genders.Female ? femaleList[avatarIndex] : maleList[avatarIndex];

        currectModel.SetActive(true);
        // The bundled avatar picture depends on gender and index, so it is refreshed after every
        // model change.
        UpdateProfileImage();
    }

    public void OnNext()
    {
        if (gender == (int)Genders.Female)
        {
            // Wraps past the end: with three models, index 2 goes to 0.
            avatarIndex = (avatarIndex + 1) % femaleList.Count;
        }
        else
        {
            avatarIndex = (avatarIndex + 1) % maleList.Count;
        }

        UpdateAvatar();
        SoundSetting.intance.PlayBtnClick();
    }

    public void OnPre()
    {
        if (gender == (int)Genders.Female)
        {
            // Wraps before the start: index 0 goes to the last model, e.g. 2 of three.
            avatarIndex = ((avatarIndex - 1) >= 0) ? avatarIndex - 1 : femaleList.Count - 1;
        }
        else
        {
            avatarIndex = ((avatarIndex - 1) >= 0) ? avatarIndex - 1 : maleList.Count - 1;
        }
        UpdateAvatar();
        SoundSetting.intance.PlayBtnClick();
    }

    public void ChangeGender(bool isOn)
    {
        // Calls with false, as from a toggle being switched off, are ignored; the gender becomes
        // the position of the first toggle that is on, so genderToggle must be ordered to match
        // the Genders values.
        if (isOn)
        {
            gender = genderToggle.FindIndex(obj => obj.isOn);
            UpdateAvatar();
            SoundSetting.intance.PlayBtnClick();
        }
    }

    private void UpdateProfileImage()
    {
        Texture2D texture2D = null;
        if (profileType == (int)ProfileTypes.FBProfile)
        {
            texture2D = fbImage;
        }
        else if (profileType == (int)ProfileTypes.DefultAvatar)
        {
            // Loads a bundled image by gender and index, e.g. gender 1 and index 3 give
            // Gender/1/3; a missing asset or an unmatched profileType leaves texture null and both
            // images blank.
            texture2D = Resources.Load<Texture2D>("Gender/" + gender + "/" + avatarIndex);
        }
        else if (profileType == 2)
        {
            texture2D = cameraImage;
        }
        profileImage1.texture = texture2D;
        profileImage2.texture = texture2D;
    }

    public void OnFBBtn()
    {
        profileType = (int)ProfileTypes.FBProfile;
        UpdateProfileImage();
        SoundSetting.intance.PlayBtnClick();
    }

    public void OnAvatarBtn()
    {
        profileType = (int)ProfileTypes.DefultAvatar;
        UpdateProfileImage();
        SoundSetting.intance.PlayBtnClick();
    }

    public void OnCameraBtn()
    {
        SoundSetting.intance.PlayBtnClick();
        // The callback runs after the capture with a null path when no photo was taken; 512 caps
        // the capture size.
        NativeCamera.Permission permission = NativeCamera.TakePicture(path =>
        {
            ("Image path: " + path).Log();
            if (path != null)
            {
                // Create a Texture2D from the captured image
                Texture2D texture = NativeCamera.LoadImageAtPath(path, 512, false, true, false);
                if (texture == null)
                {
                    ("Couldn't load texture from " + path).Log();
                    return;
                }
                // The type switches only after a texture has loaded, so a failed load keeps the
                // previous picture; the result is cropped to a centred square.
                profileType = 2;
                cameraImage = texture.CropCenterSqure();
                UpdateProfileImage();
            }
        }, 512);

        ("Permission result: " + permission).Log();
    }

    public void OnGalleryBtn()
    {
        SoundSetting.intance.PlayBtnClick();
        // Same flow as the camera, but the MIME type limits the picker to PNG files.
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery(path =>
        {
            ("Image path: " + path).Log();
            if (path != null)
            {
                // Create a Texture2D from the selected image
                Texture2D texture = NativeGallery.LoadImageAtPath(path, 512, false, true, false);
                if (texture == null)
                {
                    ("Couldn't load texture from " + path).Log();
                    return;
                }
                profileType = 2;
                cameraImage = texture.CropCenterSqure();
                UpdateProfileImage();
            }
        }, "Select a PNG image", "image/png", 512);

        ("Permission result: " + permission).Log();
    }

    public void OnCloseBtn()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        if (GameManager.comeFromLogin)
        {
            GeneralFunction.intance.LoadSceneWithLoadingScreen("Login");
        }
        else
        {
            GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene");
        }

        SoundSetting.intance.PlayBtnClick();
    }

    public void OnOkBtn()
    {
        // A name of only spaces trims to empty and is rejected before any request is made.
        if (nameInput.text.Trim().Equals(string.Empty))
        {
            GeneralFunction.intance.showToast("Please enter your name", 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);
            return;
        }
        SoundSetting.intance.PlayBtnClick();
        if (GameManager.comeFromLogin)
        {
            StartCoroutine(fireSignUpApi());
        }
        else
        {
            StartCoroutine(fireUpdateProfileApi());
        }

    }

    private System.Collections.IEnumerator fireSignUpApi()
    {
        // Selections go into GameManager before signUpWebService, which is given no arguments
        // here, unlike the update call.
        GameManager.PlayerName = nameInput.text;
        GameManager.AvatarIndex = avatarIndex;
        // A social picture is saved as a type 2 picture whose texture is the social image.
        if (profileType == (int)ProfileTypes.FBProfile)
        {
            profileType = 2;
            cameraImage = GameManager.socialImage;
        }
        GameManager.ProfileType = profileType;
        GameManager.socialImage = fbImage;
        GameManager.cameraImage = cameraImage;
        GameManager.PlayerGender = gender;

        GeneralFunction.intance.loadingView1.SetActive(true);

        yield return WebSeviceData.intance.signUpWebService();

        // Checked first so that userData is known to be non-null before StatusCode and Message are
        // read.
        if (WebSeviceData.networkError || WebSeviceData.userData == null)
        {
            GeneralFunction.intance.showToast("Opps! No Network.", 2.5f);
            GameManager.isLogin = false;
            GeneralFunction.intance.loadingView1.SetActive(false);
        }
        else if (WebSeviceData.userData.StatusCode == 200)
        {
            GameManager.comeFromLogin = false;
            GameManager.isLogin = true;
            ("Datat : " + WebSeviceData.userData).Log();
            // The server's reply replaces the locally stored values, including gender, avatar
            // index and profile type.
            GameManager.UserId = WebSeviceData.userData.Content.GetField("UserId").MyStr;
            GameManager.PlayerName = WebSeviceData.userData.Content.GetField("Name").MyStr;
            GameManager.PlayerGender = (int)WebSeviceData.userData.Content.GetField("Gender").i;
            GameManager.AvatarIndex = (int)WebSeviceData.userData.Content.GetField("AvatarIndex").i;
            GameManager.Gold = WebSeviceData.userData.Content.GetField("Gold").i;
            GameManager.Silver = WebSeviceData.userData.Content.GetField("Silver").i;
            GameManager.Diamonds = WebSeviceData.userData.Content.GetField("Diamonds").i;

            GameManager.UserLevel = WebSeviceData.userData.Content.GetField("UserLevel").MyStr;
            GameManager.isInvited = WebSeviceData.userData.Content.GetField("IsInvited").i == 1;
            GameManager.InviteCode = WebSeviceData.userData.Content.GetField("InviteCode").MyStr;
            GameManager.InviteMembarLimit = WebSeviceData.userData.Content.GetField("UserInviteLimit").i;
            GameManager.InviteReward = WebSeviceData.userData.Content.GetField("UserInviteReward").i;
            GameManager.InvitedReward = WebSeviceData.userData.Content.GetField("UserInvitedReward").i;

            GameManager.ProfileType = (int)WebSeviceData.userData.Content.GetField("ProfileType").i;
            GameManager.ProfileImageURL = WebSeviceData.userData.Content.GetField("ProfileImage").MyStr;

            GameManager.setAnalyticsUserID();
            GameManager.setAnalyticsUserGender();

            GameManager.LogEvent("SignUp With LoginType " + GameManager.LoginType);

            // Boot amounts arrive as one comma-separated string, e.g. 100,500,1000 becomes 100,
            // 500 and 1000; long.Parse throws on an entry that is not a whole number, which ends
            // the coroutine before the scene load.
            string[] bootAmounts = WebSeviceData.userData.Content.GetField("BootAmountList").MyStr.Split(',');
            GameManager.bootAmountList = new List<long>();
            foreach (var s in bootAmounts)
            {
                GameManager.bootAmountList.Add(long.Parse(s));
            }

            GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene");


        }
        else
        {
            // Any other status shows the server message and keeps the player on this screen.
            GameManager.isLogin = false;
            GeneralFunction.intance.showToast(WebSeviceData.userData.Message, 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);
        }
    }

    System.Collections.IEnumerator fireUpdateProfileApi()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        // Starts as the current profile texture and is swapped only for a social picture or a
        // camera or gallery image that differs from the stored one.
        Texture2D uploadTexture = GameManager.PlayerProfileTexture;
        if (profileType == (int)ProfileTypes.FBProfile)
        {
            profileType = 2;
            cameraImage = GameManager.socialImage;
            uploadTexture = cameraImage;
        }
        else if (profileType == 2)
        {
            // The camera image is uploaded only when none is stored in GameManager or it differs
            // from the stored one.
            if (GameManager.cameraImage == null || !GameManager.cameraImage.Equals(cameraImage))
            {
                uploadTexture = cameraImage;
            }
        }
        yield return WebSeviceData.intance.updateProfileWebService(nameInput.text, gender, avatarIndex, profileType, uploadTexture);

        WebSeviceData.updateProfileData.Log();

        if (WebSeviceData.networkError || WebSeviceData.updateProfileData == null)
        {
            GeneralFunction.intance.showToast("Opps! No Network.", 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);
        }
        else if (WebSeviceData.updateProfileData.StatusCode == 200)
        {
            ("Datat : " + WebSeviceData.updateProfileData).Log();
            // Local choices are stored first, and the server's gender, avatar index and profile
            // type then overwrite them; the name stays as typed.
            GameManager.PlayerName = nameInput.text;
            GameManager.AvatarIndex = avatarIndex;
            GameManager.ProfileType = profileType;
            GameManager.PlayerGender = gender;
            GameManager.socialImage = fbImage;

            GameManager.PlayerGender = (int)WebSeviceData.updateProfileData.Content.GetField("Gender").i;
            GameManager.AvatarIndex = (int)WebSeviceData.updateProfileData.Content.GetField("AvatarIndex").i;
            GameManager.ProfileType = (int)WebSeviceData.updateProfileData.Content.GetField("ProfileType").i;
            GameManager.ProfileImageURL = WebSeviceData.updateProfileData.Content.GetField("ProfileImage").MyStr;

            GameManager.setAnalyticsUserGender();

            // Uses the local profileType, which is already 2 for a social picture converted above.
            if (profileType == 2)
            {
                if (GameManager.cameraImage == null || !GameManager.cameraImage.Equals(cameraImage))
                {
                    GameManager.cameraImage = cameraImage;
                }
            }

            GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene");
        }
        else
        {

            GeneralFunction.intance.showToast(WebSeviceData.updateProfileData.Message, 2.5f);
            GeneralFunction.intance.loadingView1.SetActive(false);
        }

    }
}

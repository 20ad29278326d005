using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InviteFriendPopup : MonoBehaviour
{
    public Popup popup;
    public InviteFriendItem prefab;
    public Transform content;
    public GameObject loadingView, inviteBtn;
    public TextMeshProUGUI tableCodeText;

    List<InviteFriendItem> items;
    public static InviteFriendPopup intance;
    public string deepLink = string.Empty;
    public void Awake()
    {
        intance = this;
    }

    public void Start()
    {
        JSONObject tempData = new JSONObject();
        tempData.AddField("RoomId", GameManager.RoomId);
        tempData.AddField("UserId", GameManager.UserId);
        tempData.AddField("RoomBootAmount", GameManager.RoomBootAmount);
        tempData.AddField("CurrencyType", GameManager.CurrencyType);
        tempData.AddField("PlayerName", GameManager.PlayerName);
        tempData.AddField("PlayerGender", GameManager.PlayerGender);
        tempData.AddField("PlayerAvatarIndex", GameManager.AvatarIndex);
        tempData.AddField("ProfileType", GameManager.ProfileType);
        tempData.AddField("ProfileImage", GameManager.ProfileImageURL);
        tempData.AddField("FacebookId", GameManager.SocialId);

        // Packs the inviter's room and profile as Base64 JSON into the link's query.
        var fbl = new System.Uri("http://www.cardgame.example/?inviteData=" + tempData.JsonObjectToBase64());
        var dynamicLink = new Firebase.DynamicLinks.DynamicLinkComponents(
                    // The base Link.
                    fbl,
                    // The associated Domain.
                    "your-app.page.link")
        {
            AndroidParameters = new Firebase.DynamicLinks.AndroidParameters("com.example.cardgame"),
            IOSParameters = new Firebase.DynamicLinks.IOSParameters("com.example.cardgame"),
        };

        var shortOptions = new Firebase.DynamicLinks.DynamicLinkOptions
        {
            PathLength = Firebase.DynamicLinks.DynamicLinkPathLength.Short
        };

        // Completes on a background continuation; until then the long link is shared.
        deepLink = "\n\n\n" + dynamicLink.LongDynamicLink.ToString();
        Firebase.DynamicLinks.DynamicLinks.GetShortLinkAsync(dynamicLink, shortOptions)
          .ContinueWith(task =>
          {
              if (task.IsCanceled || task.IsFaulted)
              {  
                  // On failure the long link set above stays.
                  return;
              }
              var shortLink = task.Result;
              deepLink = "\n\n" + shortLink.Url.ToString();
          });
    }

    public void ShowInvitePopup()
    {
        popup.Open();
        RemoveAllObject();
        items = new List<InviteFriendItem>();

        if (GameManager.isFBLogin)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("FacebookList", FBManger.intance.getFriendIds());
            ("GETONLINEFRIENDS : " + jsonObject).Log();
            if (!FBManger.intance.getFriendIds().Equals(string.Empty))
            {
                loadingView.SetActive(true);
                GeneralFunction.intance.socketIo.Emit("GETONLINEFRIENDS", ExtentionMethods.EncryptJsonObject((jsonObject)), (d) =>
                {
                    d = ExtentionMethods.DecryptJsonObject(d.list[0]); ("GETONLINEFRIENDS Responce : " + d).Log();
                    loadingView.SetActive(false);

                    foreach (var jItem in d.Content.list)
                    {
                        InviteFriendItem obj = Instantiate(prefab, content);
                        obj.name = jItem.GetField("UserId").MyStr;
                        obj.playerName.text = jItem.GetField("Name").MyStr;
                        WebSeviceData.intance.setProfileImage(obj.playerImage, jItem.GetField("ProfileType").i, jItem.GetField("Gender").i, jItem.GetField("AvatarIndex").i, jItem.GetField("FacebookId").MyStr, jItem.GetField("ProfileImage").MyStr);
                        obj.socketId = jItem.GetField("SocketId").MyStr;
                        items.Add(obj);

                        // Friends already seated at the table cannot be selected.
                        if (GameScene.intance.players.Exists((PlayerController a) => a.playerId.Equals(jItem.GetField("UserId").MyStr)))
                        {
                            obj.isInvite.interactable = false;
                        }
                    }

                    inviteBtn.SetActive(items.Count > 0);

                });
            }
        }
        // Runs before the async reply arrives, so at that point items is still empty; the callback
        // shows the button again once friends are loaded.
        inviteBtn.SetActive(items.Count > 0);

        tableCodeText.text = "Table Code : " + GameManager.RoomId + string.Empty;
    }

    public void onShareTableCode()
    {
        NativeShare.Share("Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId + deepLink);
    }

    public void onShareOnWhatsAppTableCode()
    {
        NativeShare.ShareOnWhatsApp("Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId + deepLink);
    }
    public void onShareOnFBTableCode()
    {
        FBManger.intance.ShareLink(new System.Uri(deepLink), "Royal Teen Patti 3D", "Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId);
    }

    public void OnInviteFrinds()
    {
        popup.Close();
        // Only friends whose toggle is on are invited, and their socket ids are sent joined by
        // commas.
        if (items.Count == 0)
            return;

        List<string> data = new List<string>();
        foreach (InviteFriendItem item in items)
        {
            if (item.isInvite.isOn)
            {
                data.Add(item.socketId);
            }
        }

        if (data.Count > 0)
        {
            JSONObject tempObj = new JSONObject();
            tempObj.AddField("UserId", GameManager.UserId);
            tempObj.AddField("PlayerName", GameManager.PlayerName);
            tempObj.AddField("PlayerGender", GameManager.PlayerGender);
            tempObj.AddField("PlayerAvatarIndex", GameManager.AvatarIndex);
            tempObj.AddField("ProfileType", GameManager.ProfileType);
            tempObj.AddField("FacebookId", GameManager.SocialId);
            tempObj.AddField("ProfileImage", GameManager.ProfileImageURL);
            tempObj.AddField("RoomId", GameManager.RoomId);
            tempObj.AddField("RoomType", GameManager.RoomType);
            tempObj.AddField("CurrencyType", GameManager.CurrencyType);
            tempObj.AddField("RoomBootAmount", GameManager.RoomBootAmount);
            tempObj.AddField("FriendSocketList", string.Join(",", data.ToArray()));

            ("Client INVITEFRIEND : " + tempObj).Log();
            GeneralFunction.intance.socketIo.Emit("INVITEFRIEND", ExtentionMethods.EncryptJsonObject(tempObj));
        }
    }
    void RemoveAllObject()
    {
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }
}

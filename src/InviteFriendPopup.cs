/*
 * Lets a seated player invite others to the current room. Start packs room and player details into
 * base64 JSON, builds a dynamic link and keeps its long form in deepLink until a short link
 * replaces it. ShowInvitePopup asks the server over the socket which Facebook friends are online
 * and lists them, OnInviteFrinds sends INVITEFRIEND with the socket ids of toggled rows, and the
 * share methods add deepLink to a table-code message.
 */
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
        // Every instance overwrites intance, so the latest to wake is the one reached statically.
        intance = this;
    }

    public void Start()
    {
        // The fields match the arguments InviteFriendManager.AddInvitation takes for a received
        // invitation.
        JSONObject inviteData = new JSONObject();
        inviteData.AddField("RoomId", GameManager.RoomId);
        inviteData.AddField("UserId", GameManager.UserId);
        inviteData.AddField("RoomBootAmount", GameManager.RoomBootAmount);
        inviteData.AddField("CurrencyType", GameManager.CurrencyType);
        inviteData.AddField("PlayerName", GameManager.PlayerName);
        inviteData.AddField("PlayerGender", GameManager.PlayerGender);
        inviteData.AddField("PlayerAvatarIndex", GameManager.AvatarIndex);
        inviteData.AddField("ProfileType", GameManager.ProfileType);
        inviteData.AddField("ProfileImage", GameManager.ProfileImageURL);
        inviteData.AddField("FacebookId", GameManager.SocialId);

        // The JSON travels base64-encoded in the inviteData query parameter of the base link.
        var baseLink = new System.Uri("http://www.cardgame.example/?inviteData=" + inviteData.JsonObjectToBase64());
        var dynamicLink = new Firebase.DynamicLinks.DynamicLinkComponents(
                    // The base Link.
                    baseLink,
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
              // The leading newlines set the link apart from the message it is appended to in the
              // share methods.
              deepLink = "\n\n" + shortLink.Url.ToString();
          });
    }

    public void ShowInvitePopup()
    {
        popup.Open();
        // Old rows are destroyed and the list replaced on every open, so earlier selections do not
        // carry over.
        RemoveAllObject();
        items = new List<InviteFriendItem>();

        // Without Facebook login, or with an empty friend id list, no request is sent and the list
        // stays empty.
        if (GameManager.isFBLogin)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("FacebookList", FBManger.intance.getFriendIds());
            ("GETONLINEFRIENDS : " + jsonObject).Log();
            if (!FBManger.intance.getFriendIds().Equals(string.Empty))
            {
                loadingView.SetActive(true);
                // The request is encrypted; the reply's first element is decrypted before its
                // Content list is read.
                GeneralFunction.intance.socketIo.Emit("GETONLINEFRIENDS", ExtentionMethods.EncryptJsonObject((jsonObject)), (response) =>
                {
                    response = ExtentionMethods.DecryptJsonObject(response.list[0]); ("GETONLINEFRIENDS Responce : " + response).Log();
                    loadingView.SetActive(false);

                    foreach (var jItem in response.Content.list)
                    {
                        InviteFriendItem item = Instantiate(prefab, content);
                        item.name = jItem.GetField("UserId").MyStr;
                        item.playerName.text = jItem.GetField("Name").MyStr;
                        WebSeviceData.intance.setProfileImage(item.playerImage, jItem.GetField("ProfileType").i, jItem.GetField("Gender").i, jItem.GetField("AvatarIndex").i, jItem.GetField("FacebookId").MyStr, jItem.GetField("ProfileImage").MyStr);
                        item.socketId = jItem.GetField("SocketId").MyStr;
                        items.Add(item);

                        // Friends whose UserId matches a seated player's playerId keep their
                        // toggle but cannot change it.
                        if (GameScene.intance.players.Exists((PlayerController a) => a.playerId.Equals(jItem.GetField("UserId").MyStr)))
                        {
                            item.isInvite.interactable = false;
                        }
                    }

                    // Set again here because the check below runs before the reply arrives.
                    inviteBtn.SetActive(items.Count > 0);

                });
            }
        }
        // Runs at once, before any reply, so the button starts hidden while a request is pending.
        inviteBtn.SetActive(items.Count > 0);

        tableCodeText.text = "Table Code : " + GameManager.RoomId + string.Empty;
    }

    public void onShareTableCode()
    {
        // deepLink already starts with newlines, so the link lands on its own line.
        NativeShare.Share("Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId + deepLink);
    }

    public void onShareOnWhatsAppTableCode()
    {
        NativeShare.ShareOnWhatsApp("Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId + deepLink);
    }
    public void onShareOnFBTableCode()
    {
        // Here deepLink goes in as the link argument, and the message leaves it out.
        FBManger.intance.ShareLink(new System.Uri(deepLink), "Royal Teen Patti 3D", "Hey! Let's Play Royal Teen Patti 3D,\nJoin with Following Table code : " + GameManager.RoomId);
    }

    public void OnInviteFrinds()
    {
        popup.Close();
        // Nothing to send when no rows were listed; the popup is closed either way.
        if (items.Count == 0)
            return;

        List<string> socketIds = new List<string>();
        // Collects socket ids of toggled rows only; the server receives them comma-joined.
        foreach (InviteFriendItem item in items)
        {
            if (item.isInvite.isOn)
            {
                socketIds.Add(item.socketId);
            }
        }

        if (socketIds.Count > 0)
        {
            JSONObject request = new JSONObject();
            request.AddField("UserId", GameManager.UserId);
            request.AddField("PlayerName", GameManager.PlayerName);
            request.AddField("PlayerGender", GameManager.PlayerGender);
            request.AddField("PlayerAvatarIndex", GameManager.AvatarIndex);
            request.AddField("ProfileType", GameManager.ProfileType);
            request.AddField("FacebookId", GameManager.SocialId);
            request.AddField("ProfileImage", GameManager.ProfileImageURL);
            request.AddField("RoomId", GameManager.RoomId);
            request.AddField("RoomType", GameManager.RoomType);
            request.AddField("CurrencyType", GameManager.CurrencyType);
            request.AddField("RoomBootAmount", GameManager.RoomBootAmount);
            request.AddField("FriendSocketList", string.Join(",", socketIds.ToArray()));

            ("Client INVITEFRIEND : " + request).Log();
            // Sent without a callback, so no reply is handled here.
            GeneralFunction.intance.socketIo.Emit("INVITEFRIEND", ExtentionMethods.EncryptJsonObject(request));
        }
    }
    void RemoveAllObject()
    {
        // Destroys every row under content.
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }
}

using TMPro;
using UnityEngine;

/// <summary>
/// Table chat (game and how-to-play scenes): sends a private message to one player through the
/// server and keeps the log of received messages.
/// </summary>
public class ChatManager : MonoBehaviour
{
    public static ChatManager intance;

    public TextMeshProUGUI chatLogText;

    void Awake()
    {
        intance = this;
    }

    /// <summary>
    /// Emits SENDCHATMESSAGE {UserId: sender, ReceiverId, SocketId: receiver's socket, Message}.
    /// The server hands it to that socket as ONCHATMESSAGERECEIVE {UserId: sender, Message}.
    /// </summary>
    public void SendMessagePrivate(string userId, string socketId, string message)
    {
        JSONObject data = new JSONObject();
        data.AddField("UserId", GameManager.UserId);
        data.AddField("ReceiverId", userId);
        data.AddField("SocketId", socketId);
        data.AddField("Message", message.Trim());
        ("SENDCHATMESSAGE : " + data).Log();
        GeneralFunction.intance.socketIo.Emit("SENDCHATMESSAGE", data.EncryptJsonObject());
    }

    /// <summary>
    /// Adds a line to the chat log.
    /// </summary>
    public void OnRecivedMessaga(string text)
    {
        chatLogText.text = string.IsNullOrEmpty(chatLogText.text) ? text : chatLogText.text + "\n" + text;
    }
}

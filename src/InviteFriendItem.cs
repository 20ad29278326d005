/*
 * Holds one friend row's widgets and the socket id used when inviting.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InviteFriendItem : MonoBehaviour
{
    public TextMeshProUGUI playerName;
    public RawImage playerImage;
    public Toggle isInvite;
    public string socketId;
}

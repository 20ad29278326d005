/*
 * Holds one leaderboard row; setStatus colors the status image from statusColor, where status must
 * be a valid index into it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardItem : MonoBehaviour
{
    public TextMeshProUGUI PlayerRank, PlayerName, PlayerChip;
    public RawImage PlayerImage;
    public Image PlayerStatus;
    public Color[] statusColor;

    public void setStatus(int status)
    {
        PlayerStatus.color = statusColor[status];
    }
}

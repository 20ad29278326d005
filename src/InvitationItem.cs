/*
 * Shows one received room invitation: UpdateUI writes the sender name, the boot amount with one
 * marker for Silver and another for any other currency, and the time since recivedTime.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvitationItem : MonoBehaviour
{
    public RawImage playerImage;
    public TextMeshProUGUI playerDetail;
    public Button yesBtn, noBtn;
    [HideInInspector]
    public DateTime recivedTime;

    public string playerName, roomId;
    public long bootAmount, currencyType;

    public void UpdateUI()
    {
        playerDetail.text = playerName + "\nBoot Amount : " + (currencyType == (int)Currency.Silver ? " 🔵" : " 🔴") + string.Empty + bootAmount + "\n" + recivedTime.TimeAgo();
    }
}

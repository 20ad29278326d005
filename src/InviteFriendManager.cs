/*
 * Keeps incoming room invitations as rows in a popup. AddInvitation builds a row, puts it on top,
 * wires its buttons and opens the popup; OnYes checks chips and heads for the invited room, while
 * OnNo just drops the row. The first instance to wake becomes the shared intance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InviteFriendManager : MonoBehaviour
{

    public static InviteFriendManager intance;
    public Popup _popup;
    public Transform _content;
    public InvitationItem _prefab;
    [HideInInspector]
    public List<InvitationItem> invitationList;

    void Awake()
    {
        // A later instance neither replaces intance nor creates its own list.
        if (intance == null)
        {
            intance = this;
            invitationList = new List<InvitationItem>();
        }
    }

    public void AddInvitation(string roomId, long bootAmount, long currencyType, string playerName, long playerGender, long playerAvatarIndex, long profileType, string profileImage, string facebookId)
    {
        InvitationItem invitation = Instantiate(_prefab, _content);

        invitation.roomId = roomId;
        invitation.bootAmount = bootAmount;
        invitation.currencyType = currencyType;
        invitation.playerName = playerName;
        // Local receipt time, shown later as elapsed time.
        invitation.recivedTime = DateTime.Now;

        WebSeviceData.intance.setProfileImage(invitation.playerImage, profileType, playerGender, playerAvatarIndex, facebookId, profileImage);

        invitation.transform.SetAsFirstSibling();
        // Each lambda captures its own row, so the buttons act on the right invitation.
        invitation.yesBtn.onClick.AddListener(() =>
        {
            OnYes(invitation);
        });
        invitation.noBtn.onClick.AddListener(() =>
        {
            OnNo(invitation);
        });
        invitationList.Add(invitation);
        ("Received 36 : " + invitationList.Count).Log();
        ShowPopup();
    }

    public void ShowPopup()
    {
        // Refreshes every row so elapsed times are current whenever the popup opens.
        invitationList.ForEach(obj => obj.UpdateUI());
        _popup.Open();
    }

    public void OnYes(InvitationItem item)
    {        
        // The row is removed before the chip check, so it is gone even when joining is refused.
        invitationList.Remove(item);
        Destroy(item.gameObject);
        _popup.Close();

        // Needs at least 128 times the boot; boot 100 requires 12,800 chips, and exactly 12,800
        // passes.
        if (item.bootAmount * 128 > GameManager.CurrentCurrency)
        {
            GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."));
            if (HomeScene.intance != null)
                HomeScene.intance.UpdateGUI();
            return;
        }
        // Static fields outlive the scene load, carrying the room id across it.
        GameManager.goToInvitation = true;
        GameManager.goToInvitationRoomId = item.roomId;
        if (GameScene.intance)
            GameScene.intance.OnBackToLobby();
        else
        {
            GeneralFunction.intance.loadingView1.SetActive(true);
            GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene");
        }
    }

    public void OnNo(InvitationItem item)
    {        
        invitationList.Remove(item);
        Destroy(item.gameObject);
        if (invitationList.Count == 0)
        {
            _popup.Close();
        }
        if (HomeScene.intance != null)
            HomeScene.intance.UpdateGUI();

    }
}

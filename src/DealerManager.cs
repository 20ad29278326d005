/*
 * Puts one dealer model on the table and fills the dealer-change texts. setupDealerModel
 * instantiates the prefab chosen by GameManager.RoomDealerId under dealerContainer. It replaces
 * the model only when the id changes or no Dealer is held, then refreshes the popup.
 * SetupDealerChangePopup and UpdateDelaerInfo can also be called on their own to refresh the
 * texts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Puts the room's dealer model on the table and fills the dealer-change view (dealer, time since
/// the last change, tips).
/// </summary>
public class DealerManager : MonoBehaviour
{
    public static DealerManager intance;

    [Header("Dealer Model")]
    public Transform dealerContainer;
    // Resources paths of the dealer prefabs, indexed by GameManager.RoomDealerId.
    public List<string> dealerModelPaths = new List<string> { "Dealers/Dealer1", "Dealers/Dealer2", "Dealers/Dealer3" };
    public Dealer currentDealerObject;

    [Header("Dealer Change Popup")]
    public TextMeshProUGUI dealerNameText;
    public TextMeshProUGUI dealerChangedText;
    public TextMeshProUGUI dealerTipsText;

    private GameObject currentDealerModel;
    private long currentDealerId = -1;

    void Awake()
    {
        intance = this;
    }

    public void setupDealerModel()
    {
        // The first call always loads, since currentDealerObject is still null; later calls with
        // an unchanged id only refresh the texts.
        if (currentDealerObject == null || currentDealerId != GameManager.RoomDealerId)
        {
            if (currentDealerModel != null)
                Destroy(currentDealerModel);
            currentDealerId = GameManager.RoomDealerId;
            // The id wraps over the list: id 4 with three paths gives index 1, "Dealers/Dealer2".
            string path = dealerModelPaths[(int)(currentDealerId % dealerModelPaths.Count)];
            currentDealerModel = Instantiate(Resources.Load<GameObject>(path), dealerContainer);
            // The prefab's Dealer sits on a child object, hence the search of children.
            currentDealerObject = currentDealerModel.GetComponentInChildren<Dealer>();
        }
        SetupDealerChangePopup();
    }

    public void SetupDealerChangePopup()
    {
        dealerNameText.text = currentDealerObject != null ? currentDealerObject.dealerName : string.Empty;
        dealerChangedText.text = "Dealer changed " + GameManager.RoomLastDealerChanged.TimeAgo();
        UpdateDelaerInfo();
    }

    public void UpdateDelaerInfo()
    {
        // N0 groups thousands by the current culture and drops decimals, so 12345 gives 12,345
        // under an English culture.
        dealerTipsText.text = "Tips : " + GameManager.CurrentCoinSprite + " " + GameManager.RoomTips.ToString("N0");
    }
}

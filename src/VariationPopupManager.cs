/*
 * Shows a countdown popup while a variation is chosen: the chooser gets the selection popup,
 * others see who is choosing, and a one-second tick updates both timer labels until the count runs
 * out and both popups close. Picking a variation stops the countdown and sends the room details
 * with the choice to the server over the socket.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VariationPopupManager : MonoBehaviour
{
    public Popup variationSelectionPopup;
    public TextMeshProUGUI timerText;

    [Space(20)]
    public Popup variationPopup;
    public TextMeshProUGUI otherTimerText;
    public TextMeshProUGUI playerDetailText;
    public RawImage playerImage;
    int timeLeft;
    float pauseTime;

    /// <summary>
    /// Set in Awake, so the last awakened instance is the one other code reaches.
    /// </summary>
    public static VariationPopupManager intance;
    void Awake()
    {
        intance = this;
    }

    [ContextMenu("Show")]
    void ShowTimerPopup(){
        showVariationSelection (20);
    }

    public void showVariationSelection(float time){
        if(time<=0) return;

        variationSelectionPopup.Open();
        
        // Fractional seconds are dropped: 7.9 starts a 7-second count.
        StartTimer((int)time);
    }

    public void showVariation(float time, PlayerController p){
        if(time<=0) return;

        variationPopup.Open();
        
        StartTimer((int)time);

        playerImage.texture = p.profileImage.texture;
        playerDetailText.text = p.playerName+" is selecting variation.";
    }

    public void OnSelectVariation(int variationType){
        StopTimer();
        
        JSONObject j = new JSONObject();
        j.AddField("UserId", GameManager.UserId);
        j.AddField("RoomId", GameManager.RoomId);
        j.AddField("CurrencyType", GameManager.CurrencyType);
        j.AddField("RoomType", GameManager.RoomType);
        j.AddField("VariationType", GameManager.RoomVariationType);
        j.AddField("DealSitIndex", GameManager.RoomDealSitIndex);
        j.AddField("DealPlayerUserId", GameManager.RoomDealUserId);
        j.AddField("BootAmount", GameManager.RoomBootAmount);
        j.AddField("VariationType", variationType);

        
        ExtentionMethods.Log("Client SELECTVARIATION : "+j);
        
        // The JSON is encrypted before being emitted on the SELECTVARIATION event.
        GeneralFunction.intance.socketIo.Emit("SELECTVARIATION", ExtentionMethods.EncryptJsonObject(j));
    }

    
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus){

            pauseTime = Time.realtimeSinceStartup;
        }else{
            // Takes off the paused time minus one second, truncated: a 10.4 s pause removes 9,
            // then a tick runs at once.
            timeLeft -= (int)(Time.realtimeSinceStartup - pauseTime -1 );
            UpdateTimer();
        }
    }
    public void StartTimer(int seconds){
        timeLeft = seconds;
        // A countdown still running is replaced. The first tick runs at once, so the full count is
        // shown before it starts dropping.
        CancelInvoke("UpdateTimer");
        InvokeRepeating("UpdateTimer", 0 ,1);
    }
    public void StopTimer(){
        CancelInvoke("UpdateTimer");
        variationSelectionPopup.Close();
        variationPopup.Close();
    }

    public void UpdateTimer(){

        timerText.text = timeLeft+"";
        otherTimerText.text = timeLeft+"";
        // Shows, then decrements: starting at 3 shows 3, 2, 1 and stops after the third tick.
        timeLeft--;

        if(timeLeft <=0) StopTimer();
    }
}

/*
 * Drives one seat at the card table: it holds the seated player's data, shows or hides seat UI,
 * spawns the avatar model and its chip stack, and turns server status codes into labels,
 * animations, popups and chip bookkeeping. Server JSON enters through setupPlayer,
 * updatePlayerDetail and setRoundStart; setupPlayer and setRoundStart route into SetPlayerStatus,
 * which also adjusts chips and the room pot. Card visibility flows from setOpenCloseCards to the
 * 2D card objects and to the animator triggers of the PlayerAnimation model. Several methods reach
 * the shared GameScene, GameManager, SoundSetting and DealerManager instances, so those must exist
 * before status updates arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class PlayerController : MonoBehaviour {
    /// <summary>
    /// True for the local user's seat; enables card data from JSON, currency mirroring and the
    /// camera move on chip throws, and keeps the 2D cards out of setOpenClose2DCard.
    /// </summary>
    public bool isMyPlayer;

    public Button inviteBtn;

    public int ChairNo;

    [Header("PlayerUI")]
    public GameObject PlayerUI;
    public CanvasGroup chatMessageUI;
    public GameObject PlayerTimer;
    public Transform chipContainer;
    public Transform dealCoinPosition;
    public RawImage profileImage;
    public TextMeshProUGUI nameLbl;
    public TextMeshProUGUI messageLbl;
    public GameObject card2dContainer;
    /// <summary>
    /// 2D card views indexed in step with the model's cards3d; SetCard needs at least as many
    /// entries as the cards it receives.
    /// </summary>
    public List<CardObject> cards2d;

    public ParticleSystem starParticle;

    [Header("PlayerInfo")]
    public bool _isActive;
    public long sitIndex;
    public string playerId=string.Empty;
    public string playerName="Player";
    public long playerGender;
    public long playerAvatarIndex;
    public long playerProfileType;
    public string playerProfileImage;
    public long playerBlindCount;
    public bool isCardSeen;
    public string playerFBId=string.Empty;
    private bool _isPacked;
    private long _playerChips;
    public long playerWinHand;
    public long playerTotalHand;
    public long playerJoinngAmount;
    public long playerStatus;
    public long playerLastAmount;
    /// <summary>
    /// Every write is logged with the player name; PutCard also sets it after a put-down trigger,
    /// which Clapping checks to decide whether to wait.
    /// </summary>
    public bool isPacked {
        get
        {
            return _isPacked;
        }
        set
        {
            ExtentionMethods.Log(playerName + " Is Packed : "+value);
            _isPacked = value;
        }
    }
    public long playerChips {
        get
        {
            return _playerChips;
        }
        set
        {
            ExtentionMethods.Log(playerName+ " Chips : "+value);
            _playerChips = value;
        }
    }
     /// <summary>
     /// Chips gained or lost since joining: joined with 1000 and now holding 1500 gives 500; below
     /// the joining amount it is negative.
     /// </summary>
     public long playerWinAmount{
        get{
            return playerChips - playerJoinngAmount;
        }
    }
    public string playerSocketId=string.Empty;
    public PlayerAnimation _model;

    /// <summary>
    /// Occupied seats show the chip stack and player UI and hide the invite button; empty seats do
    /// the reverse. All three references must be assigned before the setter runs.
    /// </summary>
    public virtual bool isActive{
        get{return _isActive;}
        set{
            _isActive = value;
            chipContainer.gameObject.SetActive(_isActive);
            PlayerUI.SetActive(_isActive);

            inviteBtn.gameObject.SetActive(!_isActive);
        }
    }

    /// <summary>
    /// Index of the last 3D card made visible; -1 means none, so the next activeNextCard shows card
    /// 0.
    /// </summary>
    int cIndex = -1;

    public void deactiveAllCards(){
        // Only rewinds the index; it changes no card's visibility.
        cIndex = -1;
    }
    public void activeNextCard(){
        // Cycles 0, 1, 2, then wraps to 0, so a fourth call without a rewind revisits the first
        // card.
        cIndex = (cIndex+1)%3;

        if(_model!=null) _model.cards3d[cIndex].gameObject.SetActive(true);
        
    }


    void Start () {
        if(inviteBtn!=null){
            // Listeners are cleared first so each click opens the invite popup once.
            inviteBtn.onClick.RemoveAllListeners();
            inviteBtn.onClick.AddListener(()=>{
                InviteFriendPopup.intance.ShowInvitePopup();
            });
        }
    }
    public void setupPlayer(JSONObject data,bool isTTS=false){
        // Chip, hand and socket fields refresh on every call, including for the player already
        // seated here.
        playerChips=data.GetField("PlayerChips").i;
        playerBlindCount = data.GetField("BlindCount").i;
        playerTotalHand = data.GetField("RoundTotal").i;
        playerWinHand=data.GetField("RoundWin").i;
        playerJoinngAmount = data.GetField("JoiningAmount").i;
        playerSocketId = data.GetField("SocketId").MyStr;

        // Same user id as the current occupant: stop after the refresh, so model, profile and
        // status are not rebuilt. A different id seats the new player through the full setup
        // below.
        if(playerId==data.GetField("UserId").MyStr) return;

        isActive = true;

        playerId=data.GetField("UserId").MyStr;
        playerName=data.GetField("PlayerName").MyStr;
        playerGender=data.GetField("PlayerGender").i;
        playerAvatarIndex=data.GetField("PlayerAvatarIndex").i;
        playerProfileType=data.GetField("ProfileType").i;
        playerProfileImage=data.GetField("ProfileImage").MyStr;
        playerFBId = data.GetField("FacebookId").MyStr;

        if(isTTS) SoundSetting.intance.TTS("wellcome "+playerName.GetEnglish());

        setModelAndProfilePic();
        setupChipContainer();
        // Status is applied with calculate false, so the server's current state is shown without
        // deducting chips or adding to the pot.
        SetPlayerStatus(data.GetField("PlayerStatus").i,
        data.GetField("PlayerLastAmount").i,
        false);

        // Packed players get their 3D cards hidden; otherwise only the local player receives real
        // card data, and seen cards are lifted with the peek animation.
        if(isPacked){
            _model.deactiveCards();
        }else{
            if(isMyPlayer){
                SetCard(data.GetField("Cards"));
            }

            if(isCardSeen){
                PeekCard();
            }
        }
    }
    public void updatePlayerDetail(JSONObject data){
        playerChips=data.GetField("PlayerChips").i;
        playerTotalHand = data.GetField("RoundTotal").i;
        playerWinHand=data.GetField("RoundWin").i;
        playerJoinngAmount = data.GetField("JoiningAmount").i;
        playerSocketId = data.GetField("SocketId").MyStr;

        if(isMyPlayer){
            // The local seat's chip count is mirrored into the game-wide currency value.
            GameManager.CurrentCurrency =  playerChips;
        }
    }

    //Stack Container Setup
    public void setupChipContainer(){
        string containerPath="";

        // Stack prefab by balance: 49999 picks container 1, 50000 picks container 2, 5000000 and
        // up picks container 4. The old stack is removed first.
        if(playerChips<50000) containerPath = "ChipContainer/ChipContainer1";
        else if(playerChips<500000) containerPath = "ChipContainer/ChipContainer2";
        else if(playerChips<5000000) containerPath = "ChipContainer/ChipContainer3";
        else containerPath = "ChipContainer/ChipContainer4";
        for(int i=chipContainer.childCount-1;i>=0;i--) Destroy(chipContainer.GetChild(i).gameObject);
        Instantiate(Resources.Load<GameObject>(containerPath),chipContainer);
    }
    public void unsetupPlayer(){
        // Chips, hand counts and socket id are not reset here; the next setupPlayer overwrites
        // them.
        isActive = false;
        isPacked=false;
        isCardSeen=false;
        playerBlindCount=0;

        // Clearing playerId makes the next setupPlayer for any non-empty user id run the full
        // seating path.
        playerId=String.Empty;
        playerName=string.Empty;
        playerGender=0;
        playerAvatarIndex=0;
        playerProfileType = 0;
        playerProfileImage = string.Empty;

        // The model is destroyed through the parent of its PlayerAnimation component, the same way
        // setModelAndProfilePic replaces an old model.
        if(_model!=null){
            Destroy(_model.transform.parent.gameObject);
        }
        if(PlayerTimer!=null )PlayerTimer.SetActive(false);
    }
    public virtual void setModelAndProfilePic(){
        if(_model != null ) Destroy(_model.transform.parent.gameObject);
        // Any gender other than Female uses the boy prefabs; the avatar index is 0-based, so a
        // female with index 0 loads Players/Girl1 and a male with index 2 loads Players/Boy3.
        string modelPath = (playerGender!=(int)Genders.Female) ?"Players/Boy" : "Players/Girl";
        // _model keeps the PlayerAnimation found under the new instance; later animation and card
        // calls all go through it.
        _model = Instantiate(Resources.Load<GameObject>(modelPath+(playerAvatarIndex+1)),transform).GetComponentInChildren<PlayerAnimation>();



        // The profile picture is chosen by the web-service helper from profile type, gender,
        // avatar index, Facebook id and image string.
        WebSeviceData.intance.setProfileImage(profileImage, playerProfileType, playerGender, playerAvatarIndex , playerFBId , playerProfileImage);
    }

    /// <summary>
    /// Empty here; SetPlayerStatus calls it on the local player after every status change, so an
    /// override can refresh controls there.
    /// </summary>
    public virtual void UpdateBtn(){
    }
    public void OnMessageReceive(string msg){
        // Cancels any running fade on the bubble so a new message restarts the show-and-hide
        // sequence.
        LeanTween.cancel(chatMessageUI.gameObject);

        ChatManager.intance.OnRecivedMessaga(playerName + " says : " + msg);
        // Messages up to 50 characters are wrapped at 26; longer ones keep their first 50
        // characters, wrapped at 27, plus an ellipsis.
        if(msg.Length<=50) chatMessageUI.GetComponentInChildren<TextMeshProUGUI>().text = msg.WrapText(26);
        else chatMessageUI.GetComponentInChildren<TextMeshProUGUI>().text = msg.Substring(0,50).WrapText(27)+"...";


        // Fades in over 0.3 s, stays for 2 s, then fades out over 0.3 s.
        LeanTween.alphaCanvas(chatMessageUI,1,.3f).setOnComplete(()=>{
            LeanTween.alphaCanvas(chatMessageUI,0,.3f).setDelay(2);
        });
    }

    /// <summary>
    /// Applies one server status code to this seat: each branch sets playerStatus, last amount,
    /// seen and packed flags and the two labels as it needs, and may play animations, close popups
    /// or speak. Branches with no bet force calculate false; ROUNDSTART, the seen and blind turn
    /// branches, SHOW, SIDESHOWREQUEST and ROUNDWINNER keep the caller's value, as does any
    /// unmatched code.
    /// </summary>
    public virtual void SetPlayerStatus(long s = 0, long lastAmount = 0, bool calculate = false){

        // Code 0 clears the bet, closes the cards and marks the seat packed, showing the chip
        // count instead of a bet.
        if(s==0){
            playerStatus = s;
            playerLastAmount = 0;
            isCardSeen = false;
            setOpenCloseCards(false);
            isPacked = true;

            nameLbl.text = playerName;
            messageLbl.text = GameManager.CurrentCoinSprite+playerChips.ToString("D0");

        calculate = false;
        }else if(s==(long)DataEnums.PLAYER_STATUS.ROUNDSTART){

            playerStatus = s;
            playerLastAmount = lastAmount;
            isCardSeen = false;
            isPacked = false;
            // A new round clears the blind counter; the boot amount becomes the last bet, so
            // setRoundStart's calculate pass moves it from chips to the pot.
            playerBlindCount = 0;

            nameLbl.text = playerName;
            messageLbl.text = "Boot "+GameManager.CurrentCoinSprite+lastAmount.ToString("D0");


            if(calculate)ThrowChipAnimation();
            GameScene.intance.sideShowPopup.Close();
        }else if(s==(long)DataEnums.PLAYER_STATUS.PACKED){

            // When PrePlayingPlayer for this seat is the local, unpacked player and the side show
            // popup is open, this player packing closes that popup forcefully.
            if(
             GameScene.intance.PrePlayingPlayer(this) == GameScene.intance.myPlayer && !GameScene.intance.myPlayer.isPacked
            && GameScene.intance.sideShowPopup.isOpen
            ){
                GameScene.intance.sideShowPopup.CloseForcefully();
            }

            playerStatus = s;
            isCardSeen = false;
            setOpenCloseCards(false);
            isPacked = true;

            nameLbl.text = playerName;
            messageLbl.text = "Packed";



            calculate = false;
        }else if(s==(long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD){

            playerStatus = s;
            playerLastAmount = lastAmount;
            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Chal "+GameManager.CurrentCoinSprite+lastAmount.ToString("D0");
            GameScene.intance.sideShowPopup.Close();

            if(calculate)ThrowChipAnimation();

        }else if(s==(long)DataEnums.PLAYER_STATUS.SEECARD){
            //seen
            isCardSeen = true;
            // Seeing cards keeps the stored status and last amount; only the flags, label, buttons
            // and peek animation change.
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Card Seen";
            calculate=false;

            GameScene.intance.myPlayer.UpdateBtn();

            PeekCard();
        }else if(s==(long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND){

            playerStatus = s;
            playerLastAmount = lastAmount;
            isCardSeen = false;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Blind "+GameManager.CurrentCoinSprite+lastAmount.ToString("D0");
            if(calculate)ThrowChipAnimation();


        }else if(s==(long)DataEnums.PLAYER_STATUS.SHOW){

            playerStatus = (long)DataEnums.PLAYER_STATUS.SHOW; //show
            isCardSeen = true;
            playerLastAmount = lastAmount;
            nameLbl.text = playerName;
            messageLbl.text = "Show "+GameManager.CurrentCoinSprite+lastAmount.ToString("D0");
            if(calculate)ThrowChipAnimation();

            if(!playerName.GetEnglish().Equals(string.Empty))
                SoundSetting.intance.TTS(playerName.GetEnglish()+" has requested to show");
        }else if(s==(long)DataEnums.PLAYER_STATUS.SIDESHOWREQUEST){
            //SideShow

            playerStatus = (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD;
            // The status is stored as a seen-card turn rather than the request code, while the
            // label shows the side show bet.
            playerLastAmount = lastAmount;
            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Side Show "+GameManager.CurrentCoinSprite+lastAmount.ToString("D0");
            // Only when this requester's PrePlayingPlayer is the local, unpacked player does the
            // side show popup appear.
            if(GameScene.intance.PrePlayingPlayer(this) == GameScene.intance.myPlayer && !GameScene.intance.myPlayer.isPacked){
                GameScene.intance.ShowSideShowPopup(this);
            }

            if(!playerName.GetEnglish().Equals(string.Empty)){
                var to = GameScene.intance.PrePlayingPlayer(this).playerName.GetEnglish();
                // The target's name is appended only when it has an English form.
                SoundSetting.intance.TTS(playerName.GetEnglish()+" requested side show" + (!to.Equals(string.Empty)? " to "+to : string.Empty));
            }
            if(calculate)ThrowChipAnimation();
        }else if(s==(long)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTACCEPT){

            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            // The label reuses the stored playerLastAmount; the lastAmount argument is not read in
            // this branch or the next.
            messageLbl.text = "Accept "+GameManager.CurrentCoinSprite +playerLastAmount.ToString("D0");
            calculate = false;

            GameScene.intance.sideShowPopup.Close();
        }else if(s==(long)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTREJECT){

            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Decline "+GameManager.CurrentCoinSprite+playerLastAmount.ToString("D0");
            calculate = false;

            GameScene.intance.sideShowPopup.Close();
        }else if(s==10){

            // Code 10 stores the seat as PACKED with no bet and a TimeOut label.
            playerStatus = (long)DataEnums.PLAYER_STATUS.PACKED;
            playerLastAmount = 0;
            isCardSeen = true;
            setOpenCloseCards(false);
            isPacked = true;
            
            nameLbl.text = playerName;
            messageLbl.text = "TimeOut";

            calculate = false;
        }else if(s==11){
            GameScene.intance.sideShowPopup.Close();

            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Sideshow";
            // Code 11 also puts PrePlayingPlayer for this seat into the reject status, so both
            // seats update from one message.
            GameScene.intance.PrePlayingPlayer(this).SetPlayerStatus((long)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTREJECT,0,false);
            calculate = false;

        }else if(s==(long)DataEnums.PLAYER_STATUS.SIDESHOWWINNER){
            //sideshow win
            
            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Sideshow";
            // Hides this seat's 2D cards; the local seat's are left alone by that method.
            setOpenClose2DCard(false);
            calculate = false;

            if(!playerName.GetEnglish().Equals(string.Empty))
                SoundSetting.intance.TTS(playerName.GetEnglish()+" won side show");

            GameScene.intance.sideShowPopup.Close();
        }else if(s==(long)DataEnums.PLAYER_STATUS.ROUNDWINNER){
            //Winner

            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = "Winner";
            // Stored negated so the calculate pass, when requested, adds the amount to chips and
            // takes it from the pot: winning 500 with 2000 chips gives 2500 and a pot 500 lower.
            playerLastAmount = -lastAmount;
            ChipViewManager.intance.potAmountToWinner(this);
            playerWinHand ++;
            // Cards go down after 2 s and the star effect switches off after 8.5 s, both through
            // Invoke by method name, so renaming those methods breaks the delays.
            PutcardDelay(2);
            GameScene.intance.StopTimer();
            
            starParticle.Clear();
            starParticle.gameObject.SetActive(true);
            starParticle.Play();
            Invoke("DisableParticleSystem",8.5f);
        }else if(s==14){
            
            isCardSeen = true;
            isPacked = false;

            nameLbl.text = playerName;
            messageLbl.text = GameManager.CurrentCoinSprite+playerChips.ToString("D0");
            // Code 14 shows the chip count and puts cards down after 2 s, like the winner branch
            // but without moving chips or playing effects.
            PutcardDelay(2);
            GameScene.intance.StopTimer();
            calculate = false;

        }else if(s==15){
            //Tip Given

            calculate = false;

            // The tip leaves chips directly and is added to room tips, not the pot, which is why
            // calculate was cleared above.
            playerChips -= lastAmount;
            GameManager.RoomTips+=lastAmount;
            ThrowChipAnimation();
            DealerManager.intance.UpdateDelaerInfo();
            DealerManager.intance.currentDealerObject.TipAnimation(this);

            if(!playerName.GetEnglish().Equals(string.Empty))
                SoundSetting.intance.TTS("thank you "+playerName.GetEnglish());
        }

        // Moves the last bet from chips to the pot and shows the new pot total; a blind of 100
        // with 1000 chips leaves 900 and raises the pot by 100.
        if(calculate){
            playerChips -= playerLastAmount;
            GameManager.RoomPotAmount += playerLastAmount;
            GameScene.intance.ShowTabelMessage(GameManager.RoomPotAmount+string.Empty, true);
        }

        // Every status change refreshes the local player's buttons when a GameScene exists.
        if(GameScene.intance!=null)
        GameScene.intance.myPlayer.UpdateBtn();

    }
    private void DisableParticleSystem(){
        starParticle.gameObject.SetActive(false);
    }

    public virtual void setRoundStart(JSONObject data){
        ExtentionMethods.Log("SetRoundStart");
        // The boot amount goes in with calculate true, so ROUNDSTART deducts it from chips into
        // the pot and plays the chip throw.
        SetPlayerStatus(data.GetField("PlayerStatus").i,data.GetField("BootAmount").i,true);
        playerTotalHand++;
    }

    public virtual void SetCard(JSONObject cards){

        // Cards are sorted ascending by their Value field before being laid out, so index 0 holds
        // the lowest.
        cards.list.Sort((x, y) => x.GetField("Value").i.CompareTo(y.GetField("Value").i));

        for (int i = 0; i < cards.list.Count ; i++)
        {   
            // Each entry is parsed twice, so the 2D and 3D views hold separate copies; only the 3D
            // view refreshes here, and a 2D sprite updates when its isOpen is set.
            cards2d[i].card = JsonUtility.FromJson<Card>(cards.list[i].ToString());

            _model.cards3d[i].card = JsonUtility.FromJson<Card>(cards.list[i].ToString());
            _model.cards3d[i].UpdateGUI();
        }
    }
    public void setOpenClose2DCard(bool isOpen){
        // The local seat's 2D cards are never toggled here.
        if(isMyPlayer) return;
        card2dContainer.SetActive(isOpen);

        cards2d.ForEach((CardObject obj)=>{
            obj.isOpen=isOpen;
        });
    }
    //isopen 3d and 2d cards
    public virtual void setOpenCloseCards(bool isOpen){

        // Opening lifts the 3D cards with the peek animation; closing puts them down or rewinds
        // the card index.
        setOpenClose2DCard(isOpen);

        UpdateBtn();
        if(isOpen) PeekCard();
        else PutCard();

    }
    public virtual void OnPlayerTurnStart(){
        PlayerTimer.SetActive(true);
    }
    public virtual void OnPlayerTurnEnd(){
        PlayerTimer.SetActive(false);
    }

    [ContextMenu("Show Card")]
    public void PeekCard()
    {
        // The trigger fires only while the animator's CardSeen flag is false, so repeated calls do
        // not replay the peek.
        if (!_model.playerAnimator.GetBool("CardSeen"))
            _model.playerAnimator.SetTrigger("PeekCard");
    }
    [ContextMenu("Put Card")]
    public void PutcardDelay(float delaytime)
    {
        // Invoke looks PutCard up by name, so renaming it stops the delayed put-down.
        Invoke("PutCard",delaytime);
    }

    public void PutCard()
    {
        // Only an unpacked seat with a model and at least one visible 3D card plays the put-down
        // animation; every other case just rewinds the card index.
        if(!isPacked && _model != null){

            //set down 3d card if card is visible
            if(_model.cards3d[0].gameObject.activeSelf || 
                _model.cards3d[1].gameObject.activeSelf || 
                _model.cards3d[2].gameObject.activeSelf
            ){
                _model.playerAnimator.SetTrigger("PutCard");
                
                // Marking the seat packed stops later calls from triggering the put-down again.
                isPacked = true;

                ExtentionMethods.Log(isMyPlayer ? "My Put Card" : "Put Card");
                return;
            }
        }
        deactiveAllCards();
    }

    [ContextMenu("ChipAnim")]
    public void ThrowChipAnimation(){
        _model.playerAnimator.SetTrigger("ChipThrow");
        // The local player's throw also plays the camera move animation on GameScene's Animator.
        if(isMyPlayer) GameScene.intance.GetComponent<Animator>().Play("chipThowCameraMove");
    }

    public void TapAnimation(){
        // Packed seats get no tap animation or sound.
        if(!isPacked){
            _model.playerAnimator.SetTrigger("HandTap");
            SoundSetting.intance.playEffectSound(GameScene.intance.tapOnTableSound, 0.5f);
        }
    }
    public void ThinkAnimation(){
        _model.playerAnimator.SetTrigger("Think");
    }

    public void StopThinkAnimation(){
        _model.playerAnimator.SetTrigger("StopThink");
    }
    /// <summary>
    /// Puts visible cards down first and retries after 3 s, because clapping only plays once the
    /// player is packed; a player without visible cards claps at once.
    /// </summary>
    public void Clapping(){
        if(!isPacked){
            PutCard();
            if(isPacked){
                Invoke("Clapping",3);
                return;
            }
        }
        _model.playerAnimator.SetTrigger("Clapping");
    }
}

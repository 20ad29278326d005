/*
 * Drives the local player's seat in a card betting game. It turns server status codes into card,
 * chip and pot changes, and it turns button presses into status updates sent over the socket.
 * Server data comes in through setRoundStart and SetPlayerStatus, which set isCardSeen, isPacked
 * and playerStatus. UpdateBtn and the chaalAmount property read those flags, along with the state
 * of the player before this one, to choose which buttons show and what each move costs. Each
 * button handler checks chips and then calls UpdateStatus, which charges the stake locally before
 * emitting PLAYERSTATUSUPDATE; side-show replies go out as SIDESHOWREPLAY.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

public class MyPlayerController : PlayerController
{
    [Header("My Player Info")]
    public ParticleSystem winParticle;
    /// <summary>
    /// playerUI1 is the off-turn panel and playerUI2 the on-turn panel. OnPlayerTurnStart closes
    /// the first and opens the second, and OnPlayerTurnEnd does the reverse.
    /// </summary>
    public Popup playerUI1;
    public Popup playerUI2;
    /// <summary>
    /// playerMessage1 holds the name and chip count, playerMessage2 the table limits;
    /// updateMessageUI rewrites both.
    /// </summary>
    public TextMeshProUGUI playerMessage1, playerMessage2;
    public Button packBtn, showBtn, sideShowBtn, chalBtn, raiseBtn, seeBtn , sideshowAccept , sideshowDeclin;
    /// <summary>
    /// Plain backing-field property; UpdateBtn shows the see button only while it is true.
    /// </summary>
    public override bool isActive {
    get {
            return _isActive;
        }
        set {
            _isActive = value;
        }
    }

    /// <summary>
    /// Counterpart user id sent in an accepted side-show reply, with sideShowUserSitIndex as its
    /// seat.
    /// </summary>
    public string sideShowUserId;

    public long sideShowUserSitIndex;
   
	private void Awake()
	{
        // Each button is wired once here. The closing OnPlayerTurnEnd call starts the seat in its
        // off-turn panel.
        packBtn.onClick.AddListener(OnPackbtn);
        showBtn.onClick.AddListener(OnShowbtn);
        sideShowBtn.onClick.AddListener(OnSideshowbtn);
        chalBtn.onClick.AddListener(OnChalbtn);
        raiseBtn.onClick.AddListener(OnRaisebtn);
        seeBtn.onClick.AddListener(OnSeeBtn);
        sideshowAccept.onClick.AddListener(onSideShowAccept);
        sideshowDeclin.onClick.AddListener(onSideShowDecline);
        OnPlayerTurnEnd();
    }

    /// <summary>
    /// The status from data goes through SetPlayerStatus with calculate true, so a ROUNDSTART
    /// status takes the boot from chips into the pot with a chip throw. The cards are then loaded
    /// while deactiveAllCards hides them, and the hand counter grows.
    /// </summary>
    public override void setRoundStart(JSONObject data) {
        ("SetRoundStart myplayer").Log();
        SetPlayerStatus(data.GetField("PlayerStatus").i, data.GetField("BootAmount").i, true);
        SetCard(data.GetField("PlayerCards"));
        deactiveAllCards();
        playerTotalHand++;
    }

    public override void SetCard(JSONObject cards)
    {
        // Sorts the caller's list in place by its Value field, ascending. For example, values 9,
        // 2, 5 become 2, 5, 9 and fill cards3d[0], [1], [2] in that order.
        cards.list.Sort(delegate (JSONObject x, JSONObject y)
        {
            return x.GetField("Value").i.CompareTo(y.GetField("Value").i);
        });
        // Indexes cards3d by card position, so the model needs at least as many 3D cards as the
        // list holds.
        for (int i = 0; i < cards.list.Count; i++)
        {
            _model.cards3d[i].card = JsonUtility.FromJson<Card>(cards.list[i].ToString());
            _model.cards3d[i].UpdateGUI();
        }

        if (GameScene.intance != null) {
            // This loop runs over myCards instead, so the card list needs at least myCards.Length
            // entries.
            for (int i = 0; i < GameScene.intance.myCards.Length; i++)
            {
                GameScene.intance.myCards[i].card = JsonUtility.FromJson<Card>(cards.list[i].ToString());
                GameScene.intance.myCards[i].UpdateGUI();
            }
        }

    }

    /// <summary>
    /// Opening peeks at the cards; closing puts them down and also closes the enlarged card popup.
    /// </summary>
    public override void setOpenCloseCards(bool isOpen) {
        if (isOpen)
        {
            PeekCard();
        }
        else {
            PutCard();
            hideMyCardUI();
        }
    }
     
    /// <summary>
    /// Applies a status pushed for this player, with s choosing one branch. lastAmount is stored
    /// before any branch, and calculate only matters for ROUNDSTART, where it adds the chip
    /// animation. Side-show request and winner statuses only speak through text-to-speech and leave
    /// playerStatus unchanged. Every path ends by refreshing the labels and buttons.
    /// </summary>
    public override void SetPlayerStatus(long s = 0, long lastAmount = 0, bool calculate = false)
    {
        playerLastAmount = lastAmount;
        if (s == (long)DataEnums.PLAYER_STATUS.ROUNDLOOSER)
        {
            playerStatus = s;
            isCardSeen = false;
            setOpenCloseCards(false);
            isPacked = true;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.ROUNDSTART)
        {
            playerStatus = s;
            isCardSeen = false;
            isPacked = false;
            playerBlindCount = 0;
            // The boot is charged here locally: a boot of 10 with 500 chips leaves 490 and adds 10
            // to the pot.
            playerChips -= playerLastAmount;
            GameManager.RoomPotAmount += playerLastAmount;
            GameScene.intance.ShowTabelMessage($"{GameManager.RoomPotAmount}", true);
            if (calculate)
            {
                ThrowChipAnimation();
            }
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.PACKED)
        {
            playerStatus = s;
            isCardSeen = false;
            setOpenCloseCards(false);
            isPacked = true;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD)
        {
            playerStatus = s;
            isCardSeen = true;
            isPacked = false;
            setOpenCloseCards(true);
            playerLastAmount = lastAmount;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND)
        {
            playerStatus = s;
            isCardSeen = false;
            isPacked = false;
            playerLastAmount = lastAmount;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWREQUEST)
        {
            // Spoken only when the player has an English name. The " to " part is added only when
            // the previous playing player has one too.
            if (!playerName.GetEnglish().Equals(string.Empty)) {
                string prePlayerName = GameScene.intance.PrePlayingPlayer(this).playerName.GetEnglish();
                SoundSetting.intance.TTS(((playerName.GetEnglish()) + " requested side show" + (!prePlayerName.Equals(string.Empty) ? " to " + prePlayerName : string.Empty)));
            }
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTACCEPT)
        {
            isCardSeen = true;
            isPacked = false;
            calculate = false;
            GameScene.intance.sideShowPopup.Close();
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTREJECT)
        {
            isCardSeen = true;
            isPacked = false;
            calculate = false;
            GameScene.intance.sideShowPopup.Close();
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWLOOSER)
        {
            // A side-show loser is stored as PACKED, the same value OnPackbtn sends, rather than
            // as SIDESHOWLOOSER.
            playerStatus = (long)DataEnums.PLAYER_STATUS.PACKED;
            GameScene.intance.sideShowPopup.Close();
            isCardSeen = true;
            setOpenCloseCards(false);
            isPacked = true;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWCOMPLETE)
        {
            GameScene.intance.sideShowPopup.Close();
            isCardSeen = true;
            isPacked = false;
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SIDESHOWWINNER)
        {
            if (!playerName.GetEnglish().Equals(string.Empty)) {
                SoundSetting.intance.TTS(playerName.GetEnglish() + " won side show");
            }
        }

        else if (s == (long)DataEnums.PLAYER_STATUS.ROUNDWINNER)
        {
            playerStatus = s;
            isCardSeen = true;
            isPacked = false;
            playerLastAmount = lastAmount;
            // Winnings arrive as lastAmount and are added to chips here, while potAmountToWinner
            // moves the pot view to this player.
            playerChips += playerLastAmount;
            starParticle.gameObject.SetActive(true);
            starParticle.Play();
            playerWinHand++;
            ChipViewManager.intance.potAmountToWinner(this);
            // Cards go down after a 2 second delay and the turn timer stops, here and for
            // SHOWALLCARDS.
            PutcardDelay(2.0f);
            GameScene.intance.StopTimer();
        }
        else if (s == (long)DataEnums.PLAYER_STATUS.SHOWALLCARDS)
        {
            playerStatus = s;
            PutcardDelay(2.0f);
            GameScene.intance.StopTimer();
        }
        updateMessageUI();
        UpdateBtn();
    }

    public void updateMessageUI()
    {
        playerMessage1.text = playerName + "\n " + GameManager.CurrentCoinSprite + " " + playerChips.ToString("D0");
        // Limits are fixed multiples of the boot: a boot of 10 shows Max. Bat 1280 and Pot Limit
        // 10240.
        playerMessage2.text = "Max. Bat : " + (GameManager.RoomBootAmount * 128L).ToString("D0") + "\n Pot Limit : " + (GameManager.RoomBootAmount * 1024L).ToString("D0");
    }

    /// <summary>
    /// Rebuilds the avatar. The old model's parent object is destroyed, then a Boy or Girl prefab
    /// chosen by playerGender is instantiated under this transform.
    /// </summary>
    public override void setModelAndProfilePic() {
        if (_model != null)
            Destroy(_model.transform.parent.gameObject);
        string modelPath = (playerGender == (long)DataEnums.GENDER.MALE) ?"Players/Boy":"Players/Girl"; 
        // Avatar prefabs are numbered from 1, so avatar index 0 loads "Players/Boy1" or
        // "Players/Girl1".
        _model = Instantiate(Resources.Load<GameObject>(modelPath + (playerAvatarIndex + 1)), transform).GetComponentInChildren<PlayerAnimation>();
        _model.cards3d.ForEach(obj =>
        {
            // The mesh collider lets pointer events hit each 3D card. Pressing shows the card
            // popup only once the cards are seen, and releasing hides it.
            obj.gameObject.AddComponent<MeshCollider>();
            EventTrigger trigger = obj.gameObject.AddComponent<EventTrigger>();
        
            EventTrigger.Entry entryPointerDown = new EventTrigger.Entry();
            entryPointerDown.eventID = EventTriggerType.PointerDown;
            entryPointerDown.callback.AddListener((data) => { showMyCardUI(); });
            EventTrigger.Entry entryPointerUp = new EventTrigger.Entry();
            entryPointerUp.eventID = EventTriggerType.PointerUp;
            entryPointerUp.callback.AddListener((data) => { hideMyCardUI(); });

            trigger.triggers.Add(entryPointerDown);
            trigger.triggers.Add(entryPointerUp);
        });
    }

    private void showMyCardUI() {
        if (!isCardSeen)
            return;
        GameScene.intance.myCardPopup.OpenForcefully();
    }
    private void hideMyCardUI()
    {
        GameScene.intance.myCardPopup.CloseForcefully();
    }

    public override void OnPlayerTurnStart()
    {
        // After four blind moves, unseen cards are seen automatically at the start of the turn.
        if (playerBlindCount >= 4 && !isCardSeen)
            OnSeeBtn();
        // Swaps to the on-turn panel and closes the back menu if it is open, then refreshes the
        // labels and buttons.
        playerUI1.CloseForcefully();
        playerUI2.OpenForcefully();
        if (GameScene.intance.totalPlayingPlayers >= 2)
        {
        }
        else {
            "------------------- My Player OnPlayerTurnStart ----------------------------".Log();
        }
            
        if (GameScene.intance.backMenuPopup.isOpen)
            GameScene.intance.backMenuPopup.CloseForcefully();

        updateMessageUI();
        UpdateBtn();
    }

    public override void OnPlayerTurnEnd()
    {
        playerUI1.OpenForcefully();
        playerUI2.CloseForcefully();
        updateMessageUI();
    }
    /// <summary>
    /// Stake for the next blind or chaal, taken from the player returned by PrePlayingPlayer(this).
    /// Blind after a player whose status is ROUNDTURNSTART_SEECARD pays half, so 40 becomes 20.
    /// Blind after an unseen blind player pays the same 20. Seen after a blind or ROUNDSTART player
    /// pays double, so 20 becomes 40. Any other case matches that player's amount, and without a
    /// GameScene the stake is 2.
    /// </summary>
    long chaalAmount
    {
        get {
            if (null == GameScene.intance) {
                return 2L;
            }
            PlayerController prePlayer = GameScene.intance.PrePlayingPlayer(this);
            if (prePlayer.playerLastAmount == 0L) {
                // When that player's last amount is 0, only one step further back is taken. If
                // that player also shows 0, every branch yields 0.
                prePlayer = GameScene.intance.PrePlayingPlayer(prePlayer);
            }
            if (!isCardSeen && prePlayer.playerStatus == (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD) {
                return prePlayer.playerLastAmount / 2L;
            }
            else if (!isCardSeen && !prePlayer.isCardSeen && prePlayer.playerStatus == (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND)
            {
                return prePlayer.playerLastAmount;
            }
            else if (isCardSeen)
            {
                if (prePlayer.playerStatus == (long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND || prePlayer.playerStatus == (long)DataEnums.PLAYER_STATUS.ROUNDSTART)
                  return prePlayer.playerLastAmount * 2L;
            }
            return prePlayer.playerLastAmount;
        }
    }
    /// <summary>
    /// Recomputes button visibility and labels from the current flags. Show is offered only with at
    /// most two playing players. Side show needs more than two, and both this player and the
    /// previous one must have seen their cards. The chaal label reads "Blind N" or "Chaal N" from
    /// chaalAmount.
    /// </summary>
    public override void UpdateBtn()
    {
        seeBtn.gameObject.SetActive((isActive && !isPacked  && !isCardSeen && !GameManager.isDealing));
        packBtn.gameObject.SetActive(true);
        if (GameScene.intance != null ) {
            showBtn.gameObject.SetActive(GameScene.intance.totalPlayingPlayers <= 2);
            sideShowBtn.gameObject.SetActive(isCardSeen && GameScene.intance.totalPlayingPlayers > 2 && GameScene.intance.PrePlayingPlayer(this).isCardSeen);
        }
       
        chalBtn.gameObject.SetActive(true);
        chalBtn.GetComponentInChildren<TextMeshProUGUI>().text = !isCardSeen ?"Blind " + chaalAmount : "Chaal " + chaalAmount;
        if (isCardSeen)
        {
            // A seen player may raise while the doubled amount stays within the max bet shown (128
            // times the boot), a blind player below 64 times the boot.
            raiseBtn.gameObject.SetActive(chaalAmount * 2L <= GameManager.RoomBootAmount * 128L);
        }
        else
        {
            raiseBtn.gameObject.SetActive(chaalAmount < GameManager.RoomBootAmount * 64L);
        }
        // The raise label shows double the stake, the same amount OnRaisebtn charges.
        raiseBtn.GetComponentInChildren<TextMeshProUGUI>(true).text = "Raise " + (chaalAmount * 2L);
    }

    public void OnPackbtn()
    {
        // Reports a fold with amount 0, so UpdateStatus takes no chips.
        UpdateStatus((long)DataEnums.PLAYER_STATUS.PACKED,0);
        OnPlayerTurnEnd();
        // Putting the cards down marks the player packed, so UpdateBtn below keeps the see button
        // hidden.
        seeBtn.gameObject.SetActive(false);
        setOpenCloseCards(false);
        UpdateBtn();
    }

    public void OnShowbtn()
    {
        // A zero or negative stake is only logged, and nothing is sent.
        if (chaalAmount <= 0)
        {
            ("Chall Amount " + chaalAmount).Log();
            return;
        }
        // Too few chips opens the purchase offer instead of sending the move; side show and chaal
        // use the same check.
        if (chaalAmount > playerChips) {
            InAppPurchaseManager.intance.ShowLowChipsInApp();
            return;
        }
        UpdateStatus((long)DataEnums.PLAYER_STATUS.SHOW, chaalAmount);
        OnPlayerTurnEnd();
        ThrowChipAnimation();
    }

    /// <summary>
    /// Requests a side show by paying the current stake. The packed check here only writes a log
    /// line and does not stop the request.
    /// </summary>
    public void OnSideshowbtn()
    {
        if (isPacked)
            ("Packed error .. ").Log();
        if (chaalAmount > playerChips)
        {
            InAppPurchaseManager.intance.ShowLowChipsInApp();
            return;
        }
        UpdateStatus((long)DataEnums.PLAYER_STATUS.SIDESHOWREQUEST, chaalAmount);
        string prePlayerName = GameScene.intance.PrePlayingPlayer(this).playerName.GetEnglish();
        OnPlayerTurnEnd();
        ThrowChipAnimation();
    }

    public void OnChalbtn()
    {
        if (isPacked)
            ("Packed error .. ").Log();
        if (chaalAmount > playerChips)
        {
            InAppPurchaseManager.intance.ShowLowChipsInApp();
            return;
        }
        // Blind moves bump playerBlindCount before the update, so the BlindCount sent includes
        // this move; a third blind chaal sends 3.
        if (!isCardSeen)
        {
            playerBlindCount++;
            UpdateStatus((long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND, chaalAmount);
        }
        else if (isCardSeen)
        {
            UpdateStatus((long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD, chaalAmount);
        }
        OnPlayerTurnEnd();
        ThrowChipAnimation();
    }

    /// <summary>
    /// Raises by paying double the stake, and the chip check uses that doubled amount: a stake of
    /// 20 needs at least 40 chips. Unlike the other handlers, a packed player returns at once.
    /// </summary>
    public void OnRaisebtn()
    {
        if (isPacked)
            return;
        if (chaalAmount * 2L > playerChips)
        {
            InAppPurchaseManager.intance.ShowLowChipsInApp();
            return;
        }
        if (!isCardSeen)
        {
            playerBlindCount++;
            UpdateStatus((long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND, chaalAmount * 2L);
        }
        else if (isCardSeen)
        {
            UpdateStatus((long)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_SEECARD, chaalAmount * 2L);
        }
        OnPlayerTurnEnd();
        ThrowChipAnimation();
    }

    public void OnSeeBtn()
    {
        // Buttons are refreshed before and after. The see button is hidden at once, and the final
        // UpdateBtn recomputes chaal and raise now that isCardSeen is true, since chaalAmount
        // depends on it.
        UpdateBtn();
        seeBtn.gameObject.SetActive(false);
        if (isPacked)
            ("Packed error .. ").Log();
        isCardSeen = true;
        setOpenCloseCards(true);
        // calculate is false, so seeing is reported with the stake but costs no chips.
        UpdateStatus((long)DataEnums.PLAYER_STATUS.SEECARD, chaalAmount,false);
        UpdateBtn();
    }

    /// <summary>
    /// Records the move, optionally charges it, and reports it. With calculate true, lastAmount
    /// leaves chips and joins the pot before the pot label refreshes: 200 chips and a 20 stake
    /// leave 180. The payload carries seat, room and blind count and is sent encrypted as
    /// PLAYERSTATUSUPDATE.
    /// </summary>
    public void UpdateStatus(long s, long lastAmount , bool calculate = true)
    {
        playerStatus = s;
        playerLastAmount = lastAmount;
        if (calculate)
        {
            playerChips -= playerLastAmount;
            GameManager.RoomPotAmount += playerLastAmount;
            GameScene.intance.ShowTabelMessage($"{GameManager.RoomPotAmount}", true);
        }
        

        JSONObject data = new JSONObject();
        data.AddField("UserId", playerId);
        data.AddField("SitIndex", sitIndex);
        data.AddField("Status", playerStatus);
        data.AddField("LastAmount", playerLastAmount);
        data.AddField("RoomId", GameManager.RoomId);
        data.AddField("CurrencyType", GameManager.CurrencyType);
        data.AddField("RoomType", GameManager.RoomType);
        data.AddField("VariationType", GameManager.RoomVariationType);
        data.AddField("BlindCount", playerBlindCount);
        ("Client PLAYERSTATUSUPDATE : " + data).Log();
        GeneralFunction.intance.socketIo.Emit("PLAYERSTATUSUPDATE", data.EncryptJsonObject());
    }

    /// <summary>
    /// Accepts a side show by closing the popup and sending SIDESHOWREPLAY. The payload holds
    /// SIDESHOWREQUESTACCEPT, the stored sideShowUserId and seat, and the room's joker value.
    /// </summary>
    public void onSideShowAccept() {
        GameScene.intance.sideShowPopup.Close();

        JSONObject data = new JSONObject();
        data.AddField("UserId", playerId);
        data.AddField("SitIndex", sitIndex);

        data.AddField("RoomId", GameManager.RoomId);
        data.AddField("CurrencyType", GameManager.CurrencyType);
        data.AddField("RoomType", GameManager.RoomType);
        data.AddField("VariationType", GameManager.RoomVariationType);
        data.AddField("JokerValue", (int)GameManager.RoomJoker.Value);

        data.AddField("Status", (int)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTACCEPT);
        data.AddField("LastAmount", playerLastAmount);


        data.AddField("SideShowUserId", sideShowUserId);
        data.AddField("SideShowSitIndex", sideShowUserSitIndex);
        ("Client SIDESHOWREPLAY : " + data).Log();
        GeneralFunction.intance.socketIo.Emit("SIDESHOWREPLAY", data.EncryptJsonObject());

    }

    /// <summary>
    /// Declines a side show. Here the counterpart id and seat come from NextPlayingPlayer(this)
    /// instead of the stored side-show fields, and no joker value is sent.
    /// </summary>
    public void onSideShowDecline()
    {
        GameScene.intance.sideShowPopup.Close();
        JSONObject data = new JSONObject();
        data.AddField("UserId", playerId);
        data.AddField("SitIndex", sitIndex);
        data.AddField("RoomId", GameManager.RoomId);
        data.AddField("CurrencyType", GameManager.CurrencyType);
        data.AddField("RoomType", GameManager.RoomType);
        data.AddField("VariationType", GameManager.RoomVariationType);
        data.AddField("Status", (int)DataEnums.PLAYER_STATUS.SIDESHOWREQUESTREJECT);
        data.AddField("LastAmount", playerLastAmount);
        data.AddField("SideShowUserId", GameScene.intance.NextPlayingPlayer(this).playerId);
        data.AddField("SideShowSitIndex", GameScene.intance.NextPlayingPlayer(this).sitIndex);
        ("Client SIDESHOWREPLAY : " + data).Log();
        GeneralFunction.intance.socketIo.Emit("SIDESHOWREPLAY", data.EncryptJsonObject());
    }
}

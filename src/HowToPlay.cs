/*
 * Runs a practice table for the how-to-play scene. SetupGame sets GameManager to a practice room
 * and seats the local player in players[2] and one random opponent in players[0], both with a
 * fixed hand, while audio stays paused until HideLoading. A turn timer driven by InvokeRepeating
 * counts currentTimerTime down and, at fractions of totalTimerTime, fires tap, think and
 * clock-tick effects. Socket handlers, once registered by SetEvent, decrypt each payload and apply
 * it to the seat controllers and GameManager. The current turn player is resolved from
 * GameManager.RoomCurrentPlayerUserId each time, so the point at which that id is written matters.
 */
using Facebook.Unity;
using System.Collections.Generic;
using SocketIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class HowToPlay : MonoBehaviour
{
    /// <summary>
    /// Length of one turn in seconds. SetupGame overrides the inspector value with 45, and both
    /// fill and effect thresholds are fractions of it.
    /// </summary>
    public float totalTimerTime = 40;
    /// <summary>
    /// Counts down from totalTimerTime by timerUpdateTime on every UpdateTimer tick; with 45 s and
    /// 0.25 s that is 180 ticks per turn.
    /// </summary>
    public float currentTimerTime = 10;
    public float timerUpdateTime = 0.25f;
    public Popup backMenuPopup;
    public List<PlayerController> players;
    [Header("WinnerCard")]
    public Animator winnerCardAnimator;
    public CardObject3D[] winnerCards;

    [Header("Sound")]
    public AudioClip myTurnSound;
    public AudioClip clockTickSound;
    public AudioClip chipThrowSound;
    public AudioClip fullPotSound;
    public AudioClip tapOnTableSound;
    public AudioClip cardDistrubutionSound;
    public AudioClip packCardSound;

    [Header("Timer & Variation")]
    public Image timerFill;
    public TextMeshProUGUI variationText;

    [Header("Table")]
    public GameObject switchTableBtn;
    public GameObject messageUI;
    public TextMeshProUGUI messageText;
    public GameObject dealCoin;
    public CardObject3D jokerObject;

    [Header("ProfilePopup")]
    public Popup profilePopup;
    public GameObject PP_playerDetail;
    public GameObject PP_profliePic;
    public AnimationCurve PP_profliePicAnimCurve;
    public RawImage PP_playerImage;
    public TextMeshProUGUI PP_playerName;
    public TextMeshProUGUI PP_playerChips;
    public TextMeshProUGUI PP_playerHandWin;
    public TextMeshProUGUI PP_playerWinAmount;
    public GameObject PP_privateMessage;
    public GameObject PP_MessageBtn;
    public TMP_InputField PP_privateMessageInput;
    public Button PP_sendMessageBtn;

    [Header("SideShowPopup")]
    public Popup sideShowPopup;
    public RawImage SS_playerImage;
    public TextMeshProUGUI SS_detaile;

    /// <summary>
    /// Singleton reference assigned in Awake, so other objects can reach this table from their
    /// Start.
    /// </summary>
    public static HowToPlay intance;
    /// <summary>
    /// Per-turn one-shot flags: each effect fires at most once until ReStartTimer resets them for
    /// the next turn.
    /// </summary>
    private bool isThinkAnimationPlay = false;
    private int tapAnimationsLeft = 3;
    private bool isclockTickOn = false;

    public PlayerController myPlayer
    {
        get
        {
            // Index 2 is the local player's seat; SetupGame gives this seat sitIndex 0.
            return players[2];
        }
    }

    public PlayerController currentTrunPlayer
    {
        get
        {
            // Yields null when no seat's playerId matches the stored id, so callers check for null
            // before use.
            return players.Find(obj => obj.playerId.Equals(GameManager.RoomCurrentPlayerUserId));
        }
    }

    /// <summary>
    /// Returns the previous seat in sitIndex order among active, unpacked players, wrapping from
    /// the first to the last. Example: playing seats 0, 2 and 4 with p at seat 0 returns seat 4. If
    /// nobody is playing, or p itself is packed or inactive and so not in the list, p is returned
    /// unchanged.
    /// </summary>
    public PlayerController PrePlayingPlayer(PlayerController p)
    {

        if (totalPlayingPlayers == 0)
        {
            return p;
        }

        List<PlayerController> playingPlayers = players.FindAll(obj => !obj.isPacked && obj.isActive);
        // Sorting by sitIndex makes list order match table order, independent of the order of the
        // players list.
        playingPlayers.Sort((x, y) => x.sitIndex.CompareTo(y.sitIndex));

        for (int i = 0; i < playingPlayers.Count; i++)
        {
            if (p.playerId.Equals(playingPlayers[i].playerId))
            {
                if (i == 0)
                {
                    return playingPlayers[playingPlayers.Count - 1];
                }
                return playingPlayers[i - 1];
            }
        }
        return p;
    }

    /// <summary>
    /// Returns the next playing seat in sitIndex order, wrapping at the end. Example: three playing
    /// players with p at index 2 gives (2 + 1) % 3 = 0, the first seat. Returns p when p is the
    /// only player or is not playing, which UpdateTimer uses to skip the tap effect.
    /// </summary>
    public PlayerController NextPlayingPlayer(PlayerController p)
    {
        if (totalPlayingPlayers == 0)
        {
            return p;
        }

        List<PlayerController> playingPlayers = players.FindAll(obj => !obj.isPacked && obj.isActive);
        playingPlayers.Sort((x, y) => x.sitIndex.CompareTo(y.sitIndex));


        for (int i = 0; i < playingPlayers.Count; i++)
        {
            if (p.playerId.Equals(playingPlayers[i].playerId))
            {
                return playingPlayers[(i + 1) % (playingPlayers.Count)];
            }
        }

        return p;
    }


    /// <summary>
    /// Counts seats that are both active and not packed, the same filter the two neighbour lookups
    /// use.
    /// </summary>
    public int totalPlayingPlayers
    {
        get
        {
            if (players.FindAll(obj => !obj.isPacked && obj.isActive) == null)
            {
                return 0;
            }
            return players.FindAll(obj => !obj.isPacked && obj.isActive).Count;
        }
    }

    /// <summary>
    /// Counts active seats, packed ones included.
    /// </summary>
    public int totalActivePlayers
    {
        get
        {
            if (players.FindAll(obj => obj.isActive) == null)
            {
                return 0;
            }
            return players.FindAll(obj => obj.isActive).Count;
        }
    }

    // Use this for initialization
    void Awake()
    {
        intance = this;
    }
    void Start()
    {

        // Forces a 16:9 aspect on this camera regardless of screen shape.
        GetComponent<Camera>().aspect = 16f / 9f;
        ShowTabelMessage("", false);
        // Audio stays paused while the table is built and is resumed by HideLoading four seconds
        // later.
        AudioListener.pause = true;
        SetupGame();
        GameManager.isShowHowToPlay = true;

    }

    public void OnSoundSetting()
    {
        SoundSetting.intance.ShowSettingPopup();
        SoundSetting.intance.PlayBtnClick();
    }

    /// <summary>
    /// Leaving is refused while it is the local player's turn, they have not packed and more than
    /// one seat is active; otherwise the back menu opens regardless of its current state.
    /// </summary>
    public void OnBackBtn()
    {
        if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer && !myPlayer.isPacked && totalActivePlayers > 1)
        {
            GeneralFunction.intance.showToast("Please wait for you turn end!", 2.5f);
            return;
        }
        backMenuPopup.OpenForcefully();
    }

    /// <summary>
    /// Records the requester's id and seat on the local player's controller before showing the
    /// request.
    /// </summary>
    public void ShowSideShowPopup(PlayerController p)
    {
        SS_playerImage.texture = p.profileImage.texture;
        SS_detaile.text = p.playerName + " request you for sideshow.";
        ((MyPlayerController)myPlayer).sideShowUserId = p.playerId;
        ((MyPlayerController)myPlayer).sideShowUserSitIndex = p.sitIndex;
        sideShowPopup.Open();

    }

    /// <summary>
    /// Fills the profile popup from the seat's stats and opens it on the details view rather than
    /// the message view.
    /// </summary>
    public void ShowPorfilePopup(PlayerController p)
    {
        PP_playerName.text = p.playerName;
        PP_playerChips.text = GameManager.CurrentCoinSprite + " " + p.playerChips.ToString("N0");
        PP_playerHandWin.text = "Hands Won : " + p.playerWinHand + "/" + p.playerTotalHand;
        // The label follows the sign and the amount is shown unsigned: -500 shows "Loss : " and
        // 500, while 0 counts as "Won : ".
        PP_playerWinAmount.text = ((p.playerWinAmount >= 0) ? "Won : " : "Loss : ") + GameManager.CurrentCoinSprite + " " + Mathf.Abs(p.playerWinAmount).ToString("N0");
        PP_playerDetail.SetActive(true);
        PP_privateMessage.SetActive(false);
        if (p.isMyPlayer)
        {
            PP_playerImage.texture = GameManager.PlayerProfileTexture;
            PP_MessageBtn.gameObject.SetActive(false);
        }
        else
        {
            PP_playerImage.texture = p.profileImage.texture;
            PP_MessageBtn.gameObject.SetActive(true);
            // Clearing old listeners ensures one click sends to this player only, not also to
            // players whose profiles were opened earlier.
            PP_sendMessageBtn.onClick.RemoveAllListeners();
            // Id and socket id are copied into locals when the popup opens; the input text is read
            // only when the button is clicked.
            string pUserId = p.playerId;
            string pSocketId = p.playerSocketId;
            PP_sendMessageBtn.onClick.AddListener(() => {
                PP_playerDetail.SetActive(true);
                PP_privateMessage.SetActive(false);
                ChatManager.intance.SendMessagePrivate(pUserId, pSocketId, PP_privateMessageInput.text);
                PP_privateMessageInput.text = string.Empty;
                SoundSetting.intance.PlayBtnClick();
            });

        }
        profilePopup.Open();
    }

    /// <summary>
    /// Builds the scripted table: clears all five seats, writes practice-room state into
    /// GameManager, assigns seat numbers, fills the local and opponent seats, and shows the local
    /// player's first UI panel.
    /// </summary>
    private void SetupGame()
    {
        // Assumes players holds at least five controllers.
        for (int i = 0; i < 5; i++)
        {
            players[i].unsetupPlayer();
        }

        GameManager.RoomType = (int)RoomTypes.Practice;
        switchTableBtn.SetActive(false);
        GameManager.RoomBootAmount = 2;
        GameManager.CurrencyType = (int)Currency.Silver;
        GameManager.RoomVariationType = (int)RoomVariationName.SimpleVariation;
        GameManager.RoomGameStatus = 2;
        GameManager.RoomPotAmount = 0;
        GameManager.RoomCurrentPlayerSitIndex = 0;
        GameManager.RoomTotalPlayer = 1;
        GameManager.RoomTips = 0;
        // The last dealer change time is set ten seconds into the future.
        GameManager.RoomLastDealerChanged = DateTime.Now.AddSeconds(10);
        totalTimerTime = 45;
        long sitIndex = 0;
        GameManager.RoomDealerId = 0;

        DealerManager.intance.setupDealerModel();
        setupVariationAndJoker();

        // Seats are numbered starting from the local player: players[2] gets 0, players[3] 1,
        // players[4] 2, players[0] 3 and players[1] 4.
        int playerIndex = 2;
        for (int i = 0; i < 5; i++)
        {
            players[playerIndex].sitIndex = sitIndex;
            playerIndex = (playerIndex + 1) % 5;
            sitIndex = ((sitIndex + 1) % 5);
        }



        GameManager.isDealing = false;
        jokerObject.gameObject.SetActive(false);
        VariationPopupManager.intance.StopTimer();

        // The local seat takes its chips, identity and profile from GameManager.
        myPlayer.playerChips = GameManager.CurrentCurrency;
        myPlayer.playerJoinngAmount = GameManager.CurrentCurrency;
        myPlayer.isActive = true;
        myPlayer.playerId = GameManager.UserId;
        myPlayer.playerName = GameManager.PlayerName;
        myPlayer.playerGender = GameManager.PlayerGender;
        myPlayer.playerAvatarIndex = GameManager.AvatarIndex;
        myPlayer.playerProfileType = GameManager.ProfileType;
        myPlayer.playerProfileImage = GameManager.ProfileImageURL;
        myPlayer.playerFBId = GameManager.SocialId;
        myPlayer.setModelAndProfilePic();
        myPlayer.setupChipContainer();
        // Both seats receive the same fixed three-card hand.
        myPlayer.SetCard(new JSONObject("[{\"Type\":1,\"Value\":14},{\"Type\":2,\"Value\":12},{\"Type\":4,\"Value\":13}]"));

        // Chips and joining amount are drawn separately, each in 1000 to 15209 because the integer
        // Range excludes its maximum, so they can differ.
        players[0].playerChips = UnityEngine.Random.Range(1000, 15210);
        players[0].playerJoinngAmount = UnityEngine.Random.Range(1000, 15210);
        players[0].isActive = true;
        // Id is a random number from 0 to 99 as a string, never the local UserId format.
        players[0].playerId = UnityEngine.Random.Range(0, 100) + "";
        players[0].playerGender = UnityEngine.Random.Range(0, 2);
        players[0].playerName = "";
        players[0].playerAvatarIndex = UnityEngine.Random.Range(0, 5);
        players[0].playerProfileType = (int)ProfileTypes.DefultAvatar;
        players[0].playerProfileImage = "";
        players[0].playerFBId = "";
        players[0].setModelAndProfilePic();
        players[0].setupChipContainer();
        players[0].SetCard(new JSONObject("[{\"Type\":1,\"Value\":14},{\"Type\":2,\"Value\":12},{\"Type\":4,\"Value\":13}]"));
        // Puts the opponent into blind turn-start status with an amount of 10, without the flag
        // the server handlers pass as true.
        players[0].SetPlayerStatus((int)DataEnums.PLAYER_STATUS.ROUNDTURNSTART_BLIND, 10, false);

        ((MyPlayerController)myPlayer).playerUI1.OpenForcefully();
        ((MyPlayerController)myPlayer).playerUI2.CloseForcefully();
        ((MyPlayerController)myPlayer).updateMessageUI();

        GeneralFunction.intance.loadingView1.SetActive(false);
        // Delayed call by method name, so renaming HideLoading breaks it silently.
        Invoke("HideLoading", 4);

    }

    private void HideLoading()
    {
        AudioListener.pause = false;
        GeneralFunction.intance.loadingView1.SetActive(false);
    }

    /// <summary>
    /// The variation label shows only in a variation room, and the joker card shows only when that
    /// room's variation is Joker; every other case hides the joker.
    /// </summary>
    private void setupVariationAndJoker()
    {
        variationText.gameObject.SetActive(GameManager.isVariationRoom);
        variationText.text = GameManager.RoomVariationString;
        if (GameManager.isVariationRoom)
        {
            if (GameManager.RoomVariationType == (int)RoomVariationName.Joker)
            {
                jokerObject.gameObject.SetActive(true);
                jokerObject.card = GameManager.RoomJoker;
                jokerObject.UpdateGUI();
            }
            else
            {
                jokerObject.gameObject.SetActive(false);
            }
        }
        else
        {
            jokerObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops the turn timer only when it is the local player's turn. Handlers are removed before
    /// the LEAVEROOM emit, so later server events are not routed to this table. The scene load
    /// follows.
    /// </summary>
    private void LeaveRoom()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);
        if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
        {
            StopTimer();
        }
        UnSetEvent();
        JSONObject json = new JSONObject();

        json.AddField("UserId", GameManager.UserId);
        json.AddField("RoomId", GameManager.RoomId);
        json.AddField("CurrencyType", GameManager.CurrencyType);
        json.AddField("RoomType", GameManager.RoomType);
        json.AddField("VariationType", GameManager.RoomVariationType);

        // Seat status, last amount and seat index are reported from the local player's controller.
        json.AddField("Status", myPlayer.playerStatus);
        json.AddField("LastAmount", myPlayer.playerLastAmount);
        json.AddField("SitIndex", myPlayer.sitIndex);


        ("Client LEAVEROOM : " + json).Log();

        GeneralFunction.intance.socketIo.Emit("LEAVEROOM", json.EncryptJsonObject());

        GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene", 2);
    }

    private void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Binds the ten server events this table handles; UnSetEvent removes the same ten with the
    /// same delegates.
    /// </summary>
    public void SetEvent()
    {
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERJOIN", OnPlayerJoin);
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERLEAVE", OnPlayerLeave);
        GeneralFunction.intance.socketIo.OnReplace("GOTOLOBBY", GoToLobby);

        GeneralFunction.intance.socketIo.OnReplace("ONUPDATEGAMESTATUS", OnUpdateGameStatus);
        GeneralFunction.intance.socketIo.OnReplace("ONTURNCHANGE", OnTurnChange);
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERSTATUSUPDATE", OnPlayerStatusUpdate);
        GeneralFunction.intance.socketIo.OnReplace("ONSHOWCARDS", OnShowCards);
        GeneralFunction.intance.socketIo.OnReplace("ONSHOWRESULT", OnShowResult);

        GeneralFunction.intance.socketIo.OnReplace("ONCHATMESSAGERECEIVE", OnChatMessage);
        GeneralFunction.intance.socketIo.OnReplace("ONCHANGEDEALER", OnChangeDealer);

    }

    public void UnSetEvent()
    {
        GeneralFunction.intance.socketIo.Off("ONPLAYERJOIN", OnPlayerJoin);
        GeneralFunction.intance.socketIo.Off("ONPLAYERLEAVE", OnPlayerLeave);
        GeneralFunction.intance.socketIo.Off("GOTOLOBBY", GoToLobby);

        GeneralFunction.intance.socketIo.Off("ONUPDATEGAMESTATUS", OnUpdateGameStatus);
        GeneralFunction.intance.socketIo.Off("ONTURNCHANGE", OnTurnChange);
        GeneralFunction.intance.socketIo.Off("ONPLAYERSTATUSUPDATE", OnPlayerStatusUpdate);
        GeneralFunction.intance.socketIo.Off("ONSHOWCARDS", OnShowCards);
        GeneralFunction.intance.socketIo.Off("ONSHOWRESULT", OnShowResult);

        GeneralFunction.intance.socketIo.Off("ONCHATMESSAGERECEIVE", OnChatMessage);
        GeneralFunction.intance.socketIo.Off("ONCHANGEDEALER", OnChangeDealer);
    }

    private void OnPlayerJoin(SocketIOEvent ent)
    {
        // Each handler replaces ent.data with its decrypted form before reading any field.
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnPlayerJoin : " + ent.data).Log();

        // Finds the seat by its server-sent SitIndex, which must match the numbering from
        // SetupGame.
        players.Find(obj => obj.sitIndex.Equals(ent.data.GetField("SitIndex").i)).setupPlayer(ent.data, false);
    }

    private void OnPlayerLeave(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnPlayerLeave : " + ent.data).Log();

        if (players.Exists(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            PlayerController p = players.Find(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr));
            // The leaver is marked packed before their seat is cleared.
            p.SetPlayerStatus((int)DataEnums.PLAYER_STATUS.PACKED, 0, false);
            p.unsetupPlayer();
            // When the leaver is the local player the scene returns home; otherwise the local
            // player's action buttons are refreshed because the playing count changed.
            if (p.isMyPlayer)
            {
                GameScene.intance.UnSetEvent();
                GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene", 0);

            }
            else
            {
                myPlayer.UpdateBtn();
            }

            // The deal coin is hidden if the leaver held the deal.
            if (GameManager.RoomDealUserId.Equals(ent.data.GetField("UserId").MyStr))
            {
                dealCoin.SetActive(false);
            }
        }
    }

    private void GoToLobby(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server GoToLobby : " + ent.data).Log();

        GeneralFunction.intance.showToast(ent.data.Message, 2.5f);

        LeaveRoom();
    }

    public void OnBackToLobby()
    {
        SoundSetting.intance.PlayBtnClick();
        LeaveRoom();
    }

    public void OnSwitchTable()
    {
        // The flag is set before LeaveRoom loads the home scene.
        GameManager.switchTable = true;
        SoundSetting.intance.PlayBtnClick();
        LeaveRoom();
    }

    /// <summary>
    /// Cancels both repeating calls and refills the timer; the single UpdateTimer call then sets
    /// the fill to full and moves currentTimerTime one step below total.
    /// </summary>
    public void StopTimer()
    {
        CancelInvoke("UpdateTimer");
        CancelInvoke("playClockTick");
        currentTimerTime = totalTimerTime;
        UpdateTimer();
    }

    /// <summary>
    /// Starts a fresh turn: resets the one-shot flags, refills, draws one tick at once, then
    /// repeats every timerUpdateTime. Vibration and the turn sound play only on the local player's
    /// turn.
    /// </summary>
    public void ReStartTimer()
    {
        tapAnimationsLeft = 3;
        isThinkAnimationPlay = false;
        isclockTickOn = false;
        CancelInvoke("UpdateTimer");
        CancelInvoke("playClockTick");
        currentTimerTime = totalTimerTime;
        UpdateTimer();
        InvokeRepeating("UpdateTimer", timerUpdateTime, timerUpdateTime);
        if (currentTrunPlayer.isMyPlayer)
        {
            SoundSetting.intance.Vibrate();
            SoundSetting.intance.playPlayerTurnSound(myTurnSound);

        }
    }

    /// <summary>
    /// One timer tick. At zero time or with no turn player it stops both repeating calls, hides the
    /// local see button if it is their turn and closes the side-show popup; otherwise it sets fill
    /// to remaining/total, e.g. 30 of 45 gives 0.667. The decrement still runs after the stop.
    /// </summary>
    public void UpdateTimer()
    {
        if (currentTimerTime <= 0 || currentTrunPlayer == null)
        {
            CancelInvoke("UpdateTimer");
            CancelInvoke("playClockTick");
            if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
            {
                ((MyPlayerController)myPlayer).seeBtn.gameObject.SetActive(false);
            }

            sideShowPopup.Close();
        }
        else
            timerFill.fillAmount = currentTimerTime / totalTimerTime;

        currentTimerTime -= timerUpdateTime;

        // This fires up to three times, at 1/2, 1/3 and 1/4 of the total time (tapAnimationsLeft
        // 3, 2, 1). With 45 s those points are 22.5, 15 and 11.25 s. The next player taps, unless
        // they are the only one left.
        if (tapAnimationsLeft > 0 && currentTimerTime <= (totalTimerTime / (5 - tapAnimationsLeft)) && GameManager.RoomGameStatus == 2)
        {
            tapAnimationsLeft--;
            if (currentTrunPlayer != null && NextPlayingPlayer(currentTrunPlayer) != currentTrunPlayer)
            {
                NextPlayingPlayer(currentTrunPlayer).TapAnimation();
            }
        }

        // Think animation starts once per turn at 70% remaining, 31.5 s of 45, and not while a
        // side-show popup is open or the turn player is requesting one.
        if (currentTrunPlayer != null && !isThinkAnimationPlay && currentTimerTime <= (totalTimerTime * 0.7) && GameManager.RoomGameStatus == 2 && !sideShowPopup.isOpen && currentTrunPlayer.playerStatus != (int)DataEnums.PLAYER_STATUS.SIDESHOWREQUEST)
        {
            isThinkAnimationPlay = true;
            currentTrunPlayer.ThinkAnimation();
        }

        // A think animation is stopped if the turn player packs during it.
        if (isThinkAnimationPlay)
        {
            if (currentTrunPlayer != null && currentTrunPlayer.isPacked)
            {
                currentTrunPlayer.StopThinkAnimation();
            }
        }

        // Clock ticks start at half time, 22.5 s of 45, only on the local player's turn, repeating
        // at the clip's length until StopTimer or ReStartTimer cancels them.
        if (!isclockTickOn && currentTimerTime <= (totalTimerTime * 0.5) && currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
        {
            isclockTickOn = true;
            SoundSetting.intance.Vibrate();
            if (clockTickSound != null)
            {
                InvokeRepeating("playClockTick", 0, clockTickSound.length);
            }
        }
        // Buttons are refreshed every tick.
        myPlayer.UpdateBtn();

    }

    /// <summary>
    /// Runs on every repeat while the clock tick is scheduled, but plays only when the turn player
    /// is the local player and not packed.
    /// </summary>
    public void playClockTick()
    {
        if (currentTrunPlayer.isMyPlayer && !currentTrunPlayer.isPacked)
        {
            SoundSetting.intance.playPlayerTurnSound(clockTickSound);
        }
    }

    /// <summary>
    /// Shows msg on the table, or hides the panel when isShow is false.
    /// </summary>
    public void ShowTabelMessage(string msg, bool isShow = true)
    {
        ("Show Table Message : " + msg).Log();
        messageText.text = msg;
        messageUI.SetActive(isShow);
    }

    /// <summary>
    /// Applies a game status from the server. Status 0 and Wait reset the table, 2 starts a round,
    /// and 3 shows the dealer's variation choice with a 20 value.
    /// </summary>
    private void OnUpdateGameStatus(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server ONUPDATEGAMESTATUS : " + ent.data).Log();

        GameManager.RoomGameStatus = ent.data.GetField("GameStatus").i;

        if (GameManager.RoomGameStatus == 0)
        {
            GameManager.isDealing = false;
            jokerObject.gameObject.SetActive(false);
            ShowTabelMessage("", false);
            myPlayer.setOpenCloseCards(false);
            StopTimer();
        }
        else if (GameManager.RoomGameStatus == (int)GameStatus.Wait)
        {
            GameManager.isDealing = false;
            ShowTabelMessage("New round starting soon...");
            myPlayer.setOpenCloseCards(false);
            StopTimer();
            GameManager.RoomGameStatus = (int)GameStatus.Wait;
            // Active seats go back to status 0 for the next round.
            players.ForEach(obj => { if (obj.isActive) { obj.SetPlayerStatus(0, 0, false); } });

            GameManager.RoomPotAmount = 0;
            myPlayer.OnPlayerTurnEnd();
        }
        else if (GameManager.RoomGameStatus == 2)
        {
            foreach (JSONObject j in ent.data.GetField("UserData").list)
            {
                // Server seat data is matched by SitIndex.
                players.Find(obj => obj.sitIndex.Equals(j.GetField("SitIndex").i)).updatePlayerDetail(j);
            }

            GameManager.isDealing = true;

            // SetDealCoin also makes the dealer the current turn player until the next turn
            // change.
            SetDealCoin(ent.data.GetField("DealUserId").MyStr, ent.data.GetField("DealSitIndex").i);

            // The variation type and joker are stored before setupVariationAndJoker, which reads
            // them from GameManager.
            GameManager.RoomVariationType = ent.data.GetField("VariationType").i;
            GameManager.RoomJoker = JsonUtility.FromJson<Card>(ent.data.GetField("Joker").ToString());
            setupVariationAndJoker();
            VariationPopupManager.intance.StopTimer();


            ShowTabelMessage("", false);
            GameManager.RoomPotAmount = 0;

            foreach (PlayerController r in players)
            {
                if (r.isActive)
                {
                    r.setRoundStart(ent.data);
                }
            }

            // Dealing begins one second after round setup.
            Invoke("DealCard", 1f);
        }
        else if (GameManager.RoomGameStatus == 3)
        {
            jokerObject.gameObject.SetActive(false);
            SetDealCoin(ent.data.GetField("DealUserId").MyStr, ent.data.GetField("DealSitIndex").i);
            ShowTabelMessage("", false);

            // The selection UI is shown only when the dealer, set just above by SetDealCoin, is
            // the local player; other clients see the dealer's choice.
            if (players.Find(obj => obj.playerId.Equals(GameManager.RoomDealUserId)).isMyPlayer)
            {
                VariationPopupManager.intance.showVariationSelection(20);
            }
            else
            {

                VariationPopupManager.intance.showVariation(20, players.Find(obj => obj.playerId.Equals(GameManager.RoomDealUserId)));
            }
        }


    }

    private void DealCard()
    {
        DealerManager.intance.currentDealerObject.StartDeailingCards();
        (5d).Log();
    }

    /// <summary>
    /// The previous turn player is ended while RoomCurrentPlayerUserId still holds their id; after
    /// the id is replaced, currentTrunPlayer resolves to the new player, who is started before the
    /// timer restarts.
    /// </summary>
    private void OnTurnChange(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server ONTURNCHANGE : " + ent.data).Log();

        GameManager.isDealing = false;
        myPlayer.UpdateBtn();

        if (currentTrunPlayer != null)
        {
            if (isThinkAnimationPlay)
            {
                isThinkAnimationPlay = false;
                currentTrunPlayer.StopThinkAnimation();
            }
            currentTrunPlayer.OnPlayerTurnEnd();

        }

        GameManager.RoomCurrentPlayerSitIndex = ent.data.GetField("CurrentPlayerSitIndex").i;
        GameManager.RoomCurrentPlayerUserId = ent.data.GetField("CurrentPlayerId").MyStr;

        if (currentTrunPlayer != null)
        {
            currentTrunPlayer.OnPlayerTurnStart();
        }

        ReStartTimer();

        // The last player's status is applied, with its amount, except when the server reports
        // status 1.
        if (ent.data.GetField("LastPlayerStatus").i != 1)
        {
            players.Find(obj => obj.playerId.Equals(ent.data.GetField("LastPlayerId").MyStr)).SetPlayerStatus(ent.data.GetField("LastPlayerStatus").i, ent.data.GetField("LastPlayerAmount").i, true);
        }

        myPlayer.UpdateBtn();

    }

    /// <summary>
    /// Updates one seat's status. On WIN or LOSE it also ends turns, stops the timer, shows the
    /// cleared pot and halts any dealing animation.
    /// </summary>
    private void OnPlayerStatusUpdate(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        VariationPopupManager.intance.StopTimer();
        ("Server ONPLAYERSTATUSUPDATE : " + ent.data).Log();
        if (players.Exists(obj => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr)))
        {
            players.Find(obj => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr)).SetPlayerStatus(ent.data.GetField("PlayerStatus").i, ent.data.GetField("PlayerLastAmount").i, true);
        }


        if (ent.data.GetField("PlayerStatus").i == (int)EPlayerStatus.WIN || ent.data.GetField("PlayerStatus").i == (int)EPlayerStatus.LOSE)
        {
            if (currentTrunPlayer != null)
            {
                currentTrunPlayer.OnPlayerTurnEnd();
            }

            if (myPlayer != null)
            {
                myPlayer.OnPlayerTurnEnd();
            }

            StopTimer();


            GameManager.RoomPotAmount = 0;
            // Pot was just zeroed, so the message shows "0".
            GameScene.intance.ShowTabelMessage(GameManager.RoomPotAmount + "");

            if (GameManager.isDealing)
            {
                DealerManager.intance.currentDealerObject.stopDealAnimation();
            }
        }
        myPlayer.UpdateBtn();
    }

    /// <summary>
    /// Reveals every listed user's hand, marks players with a positive WinAmount as winners and
    /// others as losers, then shows the winner's cards and name. If several users have a positive
    /// amount, the last one listed becomes winnerPlayer.
    /// </summary>
    private void OnShowResult(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnShowResult : " + ent.data).Log();

        sideShowPopup.Close();

        if (currentTrunPlayer != null)
        {
            currentTrunPlayer.OnPlayerTurnEnd();
        }

        StopTimer();

        // Read before the pot is cleared: with a boot of 2 the full-pot effect needs a pot of at
        // least 2048.
        bool winAnimation = GameManager.RoomPotAmount >= (GameManager.RoomBootAmount * 1024);


        PlayerController winnerPlayer = null;
        JSONObject winnerCardJson = null;

        ent.data.GetField("Users").list.ForEach(obj =>
        {
            obj.Log();
            PlayerController p = players.Find(pc => pc.playerId.Equals(obj.GetField("UserId").MyStr));

            // A hand that was never seen plays its peek first, then is marked seen.
            if (!p.isCardSeen)
            {
                p.PeekCard();
            }

            p.isCardSeen = true;

            p.SetCard(obj.GetField("Result").GetField("baseCard"));
            p.setOpenCloseCards(true);
            p.UpdateBtn();
            if (obj.GetField("WinAmount").i > 0)
            {
                winnerPlayer = p;
                winnerCardJson = obj.GetField("Result").GetField("baseCard");
                p.SetPlayerStatus((int)EPlayerStatus.WIN, obj.GetField("WinAmount").i, true);
            }
            else
                p.SetPlayerStatus((int)EPlayerStatus.LOSE, 0, false);
        });

        if (winAnimation)
        {
            // Every active seat except the winner claps, along with the dealer.
            players.ForEach(obj => { if (obj.isActive && !obj.playerId.Equals(winnerPlayer.playerId)) { obj.Clapping(); } });
            DealerManager.intance.currentDealerObject.Claping();
            SoundSetting.intance.playEffectSound(fullPotSound);
        }

        GameManager.RoomGameStatus = (int)GameStatus.Wait;
        GameManager.RoomPotAmount = 0;
        // Each winner card slot takes the card at the same index in the winner's baseCard list.
        for (int j = 0; j < winnerCards.Length; j++)
        {
            winnerCards[j].card = JsonUtility.FromJson<Card>(winnerCardJson.list[j].ToString());
            winnerCards[j].UpdateGUI();
        }

        winnerCardAnimator.Play("ShowWinnerCard");
        ShowTabelMessage(winnerPlayer.playerName + " won this round");

    }

    /// <summary>
    /// Reveals the listed users' cards without changing statuses or the timer.
    /// </summary>
    private void OnShowCards(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        sideShowPopup.Close();
        ("Server OnShowCards : " + ent.data).Log();


        ent.data.GetField("Users").list.ForEach(obj =>
        {
            players.Find(p => p.playerId.Equals(obj.GetField("UserId").MyStr)).SetCard(obj.GetField("Result").GetField("baseCard"));
            players.Find(p => p.playerId.Equals(obj.GetField("UserId").MyStr)).setOpenCloseCards(true);
        });


    }

    /// <summary>
    /// Stores the deal seat and user, makes the dealer the current turn player, and moves the coin
    /// onto the dealer seat's dealCoinPosition.
    /// </summary>
    private void SetDealCoin(string dealUserId, long dealSitIndex)
    {
        GameManager.RoomDealSitIndex = dealSitIndex;
        GameManager.RoomDealUserId = dealUserId;
        GameManager.RoomCurrentPlayerUserId = dealUserId;
        GameManager.RoomCurrentPlayerSitIndex = dealSitIndex;
        dealCoin.SetActive(true);
        dealCoin.transform.position = players.Find(obj => obj.playerId.Equals(GameManager.RoomDealUserId)).dealCoinPosition.position;
    }

    /// <summary>
    /// Looks up the dealer's user id from the seat index, then delegates.
    /// </summary>
    private void SetDealCoin(long dealSitIndex)
    {
        SetDealCoin(players.Find(obj => obj.sitIndex == dealSitIndex).playerId, dealSitIndex);
    }

    /// <summary>
    /// Messages from users not seated at this table are ignored.
    /// </summary>
    private void OnChatMessage(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnChatMessage : " + ent.data).Log();

        if (players.Exists(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            players.Find(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)).OnMessageReceive(ent.data.GetField("Message").MyStr);

        }
    }

    /// <summary>
    /// Rebuilds the dealer model from the new DealerId and deducts DealerPrice from the chips of
    /// the paying user, if seated here.
    /// </summary>
    private void OnChangeDealer(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnChangeDealer : " + ent.data).Log();
        GameManager.RoomDealerId = ent.data.GetField("DealerId").i;
        DealerManager.intance.setupDealerModel();

        if (players.Exists(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            players.Find(obj => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)).playerChips -= ent.data.GetField("DealerPrice").i;
        }

    }
}

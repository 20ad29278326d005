/*
 * Runs the client side of a five-seat card table: it joins a room over a Socket.IO connection,
 * seats the players, and turns server events into UI, sound and animation changes. JoinRoom
 * registers the event handlers, clears the seats and emits JOINROOM; a successful reply feeds
 * SetupGame, which restores the room for whichever phase the round is in. Later events (game
 * status, turn change, player status, shown cards, results, chat, dealer change) update the room
 * values held in GameManager. Most handlers read the turn player back through
 * GameManager.RoomCurrentPlayerUserId. A repeating UpdateTimer drives the turn bar and cue
 * animations, and LeaveRoom removes the handlers before returning to HomeScene.
 */
using Facebook.Unity;
using SocketIO;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene controller that other scripts reach through the static intance field; it indexes players
/// up to slot 4 and treats slot 2 as the local player.
/// </summary>
public class GameScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recent GameScene to wake.
    /// </summary>
    public static GameScene intance;
    public Popup backMenuPopup;
    public GameObject variationDescription;

    //MyPlayer
    [Header("My Card Popup")]
    public Popup myCardPopup;
    public CardObject[] myCards;
    /// <summary>
    /// The five seat controllers in screen order; SetupGame maps server seat numbers onto them so
    /// that slot 2 gets the local player's own seat and the other slots follow round the table.
    /// </summary>
    public List<PlayerController> players;

    //WinnerCard
    [Header("WinnerCard")]
    public Animator winnerCardAnimator;
    /// <summary>
    /// Filled from the winner's cards, sorted by Value, when a result arrives; the result must
    /// carry at least as many cards as this array has entries.
    /// </summary>
    public CardObject3D[] winnerCards;

    //Sound
    [Header("Sound")]
    public AudioClip myTurnSound;
    public AudioClip clockTickSound;
    public AudioClip chipThrowSound;
    public AudioClip fullPotSound;
    public AudioClip tapOnTableSound;
    public AudioClip cardDistrubutionSound;
    public AudioClip packCardSound;

    //Timer & Variation
    [Header("Timer & Variation")]
    public Image timerFill;
    public TextMeshProUGUI variationText;
    public TextMeshProUGUI variationInfoText;
    /// <summary>
    /// Indexed by the room's variation type number in setupVariationAndJoker, so it needs an entry
    /// for every variation value the server can send.
    /// </summary>
    public List<string> varitioanInfoString;
    /// <summary>
    /// Length of a turn in seconds; the 40 here is replaced in SetupGame by the room's
    /// PlayerTurnTime minus two seconds.
    /// </summary>
    public float totalTimerTime = 40;
    /// <summary>
    /// Seconds left in the current turn; each UpdateTimer call takes timerUpdateTime off it.
    /// </summary>
    public float currentTimerTime = 10;
    /// <summary>
    /// Interval in seconds between repeated UpdateTimer calls, and also the amount each call
    /// subtracts from currentTimerTime.
    /// </summary>
    public float timerUpdateTime = 0.25f;

    //Table
    [Header("Table")]
    public GameObject switchTableBtn;
    public GameObject messageUI;
    public TextMeshProUGUI messageText;
    public GameObject dealCoin;
    public CardObject3D jokerObject;

    //ProflePopup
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

    //SideShowPopup
    [Header("SideShowPopup")]
    public Popup sideShowPopup;
    public RawImage SS_playerImage;
    public TextMeshProUGUI SS_detaile;

    /// <summary>
    /// Set once the thinking animation starts for the current turn so it is not restarted on every
    /// tick; ReStartTimer and OnTurnChange clear it.
    /// </summary>
    bool isThinkAnimationPlay = false;
    /// <summary>
    /// Set once the clock tick loop has started so a second InvokeRepeating is not stacked on it;
    /// ReStartTimer clears it.
    /// </summary>
    bool isclockTickOn = false;
    /// <summary>
    /// Tap cues still to play this turn; starts at 3, and each cue used also moves the next
    /// threshold in UpdateTimer.
    /// </summary>
    int tapAnimationsLeft = 3;

    /// <summary>
    /// The local player is always slot 2, as the seating loop in SetupGame arranges.
    /// </summary>
    public PlayerController myPlayer => players[2];
    /// <summary>
    /// Finds the seat whose playerId matches GameManager.RoomCurrentPlayerUserId, and returns null
    /// after logging when none matches.
    /// </summary>
    public PlayerController currentTrunPlayer
    {
        get
        {
            if(players.Find((obj) => obj.playerId.Equals(GameManager.RoomCurrentPlayerUserId)) == null)
            {
                "Current Player Null Ave 6e".Log();
            }
            return players.Find((obj) => obj.playerId.Equals(GameManager.RoomCurrentPlayerUserId));
        }
    }
    /// <summary>
    /// Returns the player before p among those still in the hand (active and not packed), ordered
    /// by sitIndex and wrapping round: with playing seats 0, 2 and 4, p at seat 0 gives seat 4 and
    /// p at seat 2 gives seat 0. Returns p when nobody is playing or when p is not among the
    /// playing players.
    /// </summary>
    public PlayerController PrePlayingPlayer(PlayerController p)
    {
        if(totalPlayingPlayers == 0)
        {
            return p;
        }

        List<PlayerController> playingPlayers = players.FindAll((obj) => !obj.isPacked && obj.isActive);
        playingPlayers.Sort((x, y) => x.sitIndex.CompareTo(y.sitIndex)); //ascending


        for (int i = 0; i < playingPlayers.Count; i++)
        {
            if (p.playerId.Equals(playingPlayers[i].playerId))
            {
                if (i == 0)
                {
                    return playingPlayers[playingPlayers.Count - 1];
                }
                else
                {
                    return playingPlayers[i - 1];
                }
            }
        }

        return p;
    }
    /// <summary>
    /// Same ordering as PrePlayingPlayer but forward, with the index taken modulo the count: with
    /// playing seats 0, 2 and 4, p at seat 4 gives index (2+1)%3 = 0, which is seat 0. Returns p
    /// when nobody is playing, when p is not in the list, or when p is the only one playing, a case
    /// UpdateTimer checks for.
    /// </summary>
    public PlayerController NextPlayingPlayer(PlayerController p)
    {
        if (totalPlayingPlayers == 0)
        {
            return p;
        }

        List<PlayerController> playingPlayers = players.FindAll((obj) => !obj.isPacked && obj.isActive);
        playingPlayers.Sort((x, y) => x.sitIndex.CompareTo(y.sitIndex)); //ascending

        for(int i=0; i<playingPlayers.Count; i++)
        {
            if(p.playerId.Equals(playingPlayers[i].playerId))
            {
                return playingPlayers[(i + 1) % playingPlayers.Count];
            }
        }

        return p;
    }


    /// <summary>
    /// Number of seats that are active and have not packed.
    /// </summary>
    public int totalPlayingPlayers
    {
        get
        {
            if(players.FindAll((obj) => !obj.isPacked && obj.isActive) == null)
            {
                return 0;
            }

            return players.FindAll((obj) => !obj.isPacked && obj.isActive).Count;
        }
    }
    /// <summary>
    /// Number of active seats, packed or not.
    /// </summary>
    public int totalActivePlayers
    {
        get
        {
            if (players.FindAll((obj) => obj.isActive) == null)
            {
                return 0;
            }

            return players.FindAll((obj) => obj.isActive).Count;
        }
    }

    private void Awake()
    {
        intance = this;
    }
    void Start()
    {
        // Audio stays paused until HideLoading runs after the room is set up.
        AudioListener.pause = true;

        // Fixes the camera aspect at 16:9 whatever the screen shape.
        GetComponent<Camera>().aspect = 1.7777778f;
        JoinRoom();

        // Clears and hides the table message until a game phase sets one.
        ShowTabelMessage(string.Empty, false);
    }

    public void ShowVariationDescription()
    {
        variationDescription.SetActive(true);
    }
    public void HideVariationDescription()
    {
        // Drops any pending delayed call to this method, so a direct call also stops a scheduled
        // hide from firing afterwards.
        CancelInvoke("HideVariationDescription");
        variationDescription.SetActive(false);
    }

    public void OnSoundSetting()
    {
        SoundSetting.intance.ShowSettingPopup();
        SoundSetting.intance.PlayBtnClick();
    }
    public void OnBackBtn()
    {
        // Leaving is refused while it is the local player's turn, the local player has not packed
        // and more than one player is active; otherwise the back menu opens.
        if(currentTrunPlayer != null && currentTrunPlayer.isMyPlayer && !myPlayer.isPacked && totalActivePlayers > 1)
        {
            GeneralFunction.intance.showToast("Please wait for you turn end!");
            return;
        }
        backMenuPopup.OpenForcefully();
    }

    //SideShowPopup
    public void ShowSideShowPopup(PlayerController p)
    {
        // Shows who asked for a side show and stores the requester's id and seat on the local
        // MyPlayerController before opening the popup; the casts need slot 2 to hold a
        // MyPlayerController.
        SS_playerImage.texture = p.profileImage.texture;
        SS_detaile.text = p.playerName + " request you for sideshow.";


        (myPlayer as MyPlayerController).sideShowUserId = p.playerId;
        (myPlayer as MyPlayerController).sideShowUserSitIndex = p.sitIndex;

        sideShowPopup.Open();
    }

    //ProfilePopup
    public void ShowPorfilePopup(PlayerController p)
    {
        // Fills the popup from p; a negative playerWinAmount is shown as Loss with its absolute
        // value, so -1500 reads "Loss : 1,500" with N0 grouping.
        PP_playerName.text              = p.playerName;
        PP_playerChips.text             = GameManager.CurrentCoinSprite + " " + p.playerChips.ToString("N0");
        PP_playerHandWin.text           = "Hands Won : " + p.playerWinHand + "/" + p.playerTotalHand;
        PP_playerWinAmount.text         = (p.playerWinAmount >= 0 ? "Won : " : "Loss : ") + GameManager.CurrentCoinSprite + " " + Mathf.Abs(p.playerWinAmount).ToString("N0");

        PP_playerDetail.SetActive(true);
        PP_privateMessage.SetActive(false);
        // For the local player the picture comes from GameManager.PlayerProfileTexture and the
        // message button is hidden.
        if (p.isMyPlayer)
        {
            PP_playerImage.texture = GameManager.PlayerProfileTexture;
            PP_MessageBtn.gameObject.SetActive(false);
        }
        else
        {
            PP_playerImage.texture = p.profileImage.texture;
            PP_MessageBtn.gameObject.SetActive(true);
            // Old listeners are removed first; otherwise one click would also message every player
            // whose profile was opened earlier.
            PP_sendMessageBtn.onClick.RemoveAllListeners();

            // Id and socket id are copied now, so the listener sends to the values this player had
            // when the popup opened.
            string pUserId = p.playerId;
            string pSocketId = p.playerSocketId;

            // Sending switches back to the detail view, sends the input text as a private chat
            // message and empties the field.
            PP_sendMessageBtn.onClick.AddListener(delegate {

                PP_playerDetail.SetActive(true);
                PP_privateMessage.SetActive(false);
                ChatManager.intance.SendMessagePrivate(pUserId, pSocketId, PP_privateMessageInput.text);
                PP_privateMessageInput.text = string.Empty;
                SoundSetting.intance.PlayBtnClick();
            });

        }
        profilePopup.Open();
    }

    //Network Call
    public void JoinRoom()
    {
        // Builds the join request from the values held in GameManager; both round counters are
        // sent as 0 and JoiningAmount carries the current currency amount.
        JSONObject jObj = new JSONObject();
        jObj.AddField("UserId", GameManager.UserId);
        jObj.AddField("RoomId", GameManager.RoomId);
        jObj.AddField("CurrencyType", GameManager.CurrencyType);
        jObj.AddField("RoomType", GameManager.RoomType);
        jObj.AddField("VariationType", GameManager.RoomVariationType);
        jObj.AddField("PlayerName", GameManager.PlayerName);
        jObj.AddField("PlayerGender", GameManager.PlayerGender);
        jObj.AddField("PlayerAvatarIndex", GameManager.AvatarIndex);
        jObj.AddField("ProfileType", GameManager.ProfileType);
        jObj.AddField("ProfileImage", GameManager.ProfileImageURL);
        jObj.AddField("FacebookId", GameManager.SocialId);
        jObj.AddField("PlayerGold", GameManager.Gold);
        jObj.AddField("PlayerSilver", GameManager.Silver);
        jObj.AddField("RoundTotal", 0);
        jObj.AddField("RoundWin", 0);
        jObj.AddField("JoiningAmount", GameManager.CurrentCurrency);

        ("JOINROOM : " + jObj).Log();

        // Handlers are registered before the emit, so room events that arrive soon after the join
        // already have handlers.
        SetEvent();

        // All five seats are cleared so nothing from an earlier room remains before SetupGame
        // seats the new players.
        for(int i=0; i<5; i++)
        {
            players[i].unsetupPlayer();
        }

        // The request goes out encrypted, and the reply's first list element is decrypted before
        // its StatusCode is read.
        GeneralFunction.intance.socketIo.Emit("JOINROOM", jObj.EncryptJsonObject(), delegate (JSONObject res) {
            res = res.list[0].DecryptJsonObject();

            ("JoinRoom Responce : " + res).Log();
            
            if(res.StatusCode == 200)
            {
                GameManager.goToInvitation = false;
                // Status 200 still requires the local UserId in the returned UserData; if it is
                // missing, the client goes back to the lobby with a toast.
                if (res.Content.GetField("UserData").list.Find((obj) => obj.GetField("UserId").MyStr.Equals(GameManager.UserId)))
                {
                    SetupGame(res.Content);
                    DealerManager.intance.SetupDealerChangePopup();
                }
                else
                {
                    OnBackToLobby();
                    GeneralFunction.intance.showToast("Something is wroung! Please Try again", 4f);
                }
                
            }
            else if(res.StatusCode == 405 && !GameManager.goToInvitation) //ALREADY JOIN
            {
                // Hands over to GeneralFunction.EmitRequestGame; when goToInvitation is set, a 405
                // falls to the error branch instead.
                GeneralFunction.intance.EmitRequestGame();
            }
            else
            {
                // Any other status drops the handlers, shows the server message for 6 seconds and
                // returns to HomeScene.
                GameManager.goToInvitation = false;
                UnSetEvent();
                GeneralFunction.intance.showToast(res.Message, 6f);
                GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene", 0f);
            }
            
        });

    }
    /// <summary>
    /// Copies room values from the join reply into GameManager, seats everyone, and then rebuilds
    /// the UI for the phase the round is in, so a client joining mid-round sees the current state.
    /// </summary>
    void SetupGame(JSONObject data)
    {
        GameManager.RoomType                = data.GetField("RoomType").i;

        // The switch table button is hidden when RoomType is 2 or 3.
        switchTableBtn.SetActive(GameManager.RoomType != 2 && GameManager.RoomType != 3);

        GameManager.RoomBootAmount          = data.GetField("BootAmount").i;
        GameManager.CurrencyType            = data.GetField("CurrencyType").i;
        GameManager.RoomVariationType       = data.GetField("VariationType").i;
        GameManager.RoomGameStatus          = data.GetField("GameStatus").i;
        GameManager.RoomPotAmount           = data.GetField("PotAmount").i;
        GameManager.RoomCurrentPlayerSitIndex = data.GetField("CurrentPlayerSitIndex").i;
        GameManager.RoomTotalPlayer         = data.GetField("TotalPlayer").i;
        GameManager.RoomTips                = data.GetField("Tips").i;

        // The server sends seconds since the last dealer change, and subtracting them from now
        // gives the change time; 90.7 becomes 90 after the long cast, so the time is set to 90
        // seconds ago.
        GameManager.RoomLastDealerChanged   = DateTime.Now.AddSeconds((long)data.GetField("LastDealerChangeTime").f * -1);
        // PlayerTurnTime is in milliseconds: 30000 gives 30 - 2 = 28 seconds for the local bar.
        totalTimerTime                      = data.GetField("PlayerTurnTime").i / 1000f - 2f;

        // The local player's own server seat, used as the starting point for seating below.
        long sitIndex                       = data.GetField("UserData").list.Find((obj) => obj.GetField("UserId").MyStr.Equals(GameManager.UserId)).GetField("SitIndex").i;

        GameManager.RoomJoker               = JsonUtility.FromJson<Card>(data.GetField("Joker").ToString());
        
        GameManager.RoomDealerId            = data.GetField("DealerId").i;
        // setupDealerModel runs after RoomDealerId is set on the line above.
        DealerManager.intance.setupDealerModel();

        //******************** SetSetUpVariation ********************
        setupVariationAndJoker();
        //******************** SetSetUpVariation ********************

        int slot = 2;
        //******************** Setup 5 player ********************
        for (int i = 0; i < 5; i++)
        {
            // Seats rotate so that the local player lands in slot 2: with own seat 3, slots 2, 3,
            // 4, 0 and 1 get seats 3, 4, 0, 1 and 2, both indices wrapping at 5.
            players[slot].sitIndex = sitIndex;

            slot = (slot + 1) % 5;
            sitIndex = (sitIndex + 1) % 5;
        }
        //******************** Setup 5 player ********************

        //******************** Setup player with data ********************
        foreach (JSONObject userData in data.GetField("UserData").list)
        {
            // Each user record goes to the controller whose sitIndex equals its SitIndex, so the
            // seating loop has to run first.
            players.Find((obj) => obj.sitIndex.Equals(userData.GetField("SitIndex").i)).setupPlayer(userData);
        }
        //******************** Setup player with data ********************

        switch (GameManager.RoomGameStatus)
        {
            // Between rounds: no deal, no joker, a waiting message, each active seat's status
            // reset and the local player's turn controls ended.
            case (int)GameStatus.Wait: //WAITING
                GameManager.isDealing = false;
                jokerObject.gameObject.SetActive(false);
                ShowTabelMessage("New round starting soon...");
                VariationPopupManager.intance.StopTimer();
                players.ForEach(delegate (PlayerController obj) { 
                    if (obj.isActive)
                    {
                        obj.SetPlayerStatus();
                    }
                });
                myPlayer.OnPlayerTurnEnd();
                break;

            case 2: //PLAYING

                // SetDealCoin also writes the dealer into the current player fields, and the real
                // current player is restored further down.
                SetDealCoin(data.GetField("DealSitIndex").i);

                GameManager.isDealing = false;
                foreach (JSONObject userData in data.GetField("UserData").list)
                {
                    // Restores each listed player's status and last amount mid-round.
                    players.Find((obj) => obj.sitIndex.Equals(userData.GetField("SitIndex").i)).SetPlayerStatus(userData.GetField("PlayerStatus").i, userData.GetField("PlayerLastAmount").i);
                }
                myPlayer.UpdateBtn();


                // Overrides the dealer values that SetDealCoin put in the current player fields;
                // the user id is found by seat.
                GameManager.RoomCurrentPlayerSitIndex = data.GetField("CurrentPlayerSitIndex").i;
                GameManager.RoomCurrentPlayerUserId = players.Find((obj) => obj.sitIndex.Equals(data.GetField("CurrentPlayerSitIndex").i)).playerId;
                // ReStartTimer resets currentTimerTime to a full turn, so the server's elapsed
                // time is applied after it, further down.
                ReStartTimer();
                VariationPopupManager.intance.StopTimer();

                // Turn visuals start only when the turn player is found and has not packed.
                if(currentTrunPlayer != null && !currentTrunPlayer.isPacked)
                {
                    currentTrunPlayer.OnPlayerTurnStart();
                }

                // Timer is the seconds already used in this turn: with a 28-second turn and Timer
                // 10, 18 seconds remain.
                currentTimerTime = totalTimerTime - data.GetField("Timer").f;

                // The pot amount is shown as the table message.
                ShowTabelMessage(GameManager.RoomPotAmount + "");

                ChipViewManager.intance.UpdadeChipGroup();

                break;

            case 3: //NEXT_DEALER
                // SetDealCoin sets RoomDealUserId, which the dealer check below reads.
                SetDealCoin(data.GetField("DealSitIndex").i);
                jokerObject.gameObject.SetActive(false);
                ShowTabelMessage(string.Empty, false);

                GameManager.RoomCurrentPlayerSitIndex = data.GetField("CurrentPlayerSitIndex").i;
                GameManager.RoomCurrentPlayerUserId = players.Find((obj) => obj.sitIndex.Equals(data.GetField("CurrentPlayerSitIndex").i)).playerId;

                // The variation window is 20 seconds less the time the server says has passed:
                // Timer 5 leaves 15.
                float vTimer = 20 - data.GetField("Timer").f;

                // When the dealer is the local player, the selection popup opens; every other
                // client gets the viewing popup with the dealer's controller.
                if(players.Find((obj) => obj.playerId.Equals(GameManager.RoomDealUserId)).isMyPlayer)
                {
                    VariationPopupManager.intance.showVariationSelection(vTimer);
                }
                else
                {
                    VariationPopupManager.intance.showVariation(vTimer, players.Find((obj) => obj.playerId.Equals(GameManager.RoomDealUserId)));
                }
                break;
        }

        // The loading view stays for two more seconds before HideLoading runs.
        Invoke("HideLoading", 2);
    }
    /// <summary>
    /// Hides the loading view, lifts the audio pause set in Start and greets the local player by
    /// name through text to speech.
    /// </summary>
    void HideLoading()
    {
        GeneralFunction.intance.loadingView1.SetActive(false);
        AudioListener.pause = false;
        SoundSetting.intance.TTS("wellcome " + myPlayer.playerName.GetEnglish());
    }


    /// <summary>
    /// Shows the variation label only in variation rooms, and the joker card only when the room is
    /// a variation room whose type is Joker; otherwise the joker is hidden.
    /// </summary>
    void setupVariationAndJoker()
    {
        variationText.gameObject.SetActive(GameManager.isVariationRoom);
        variationText.text      = GameManager.RoomVariationString;
        // Needs an entry in varitioanInfoString at the RoomVariationType index.
        variationInfoText.text  = varitioanInfoString[(int)GameManager.RoomVariationType].WrapText();

        //Seq Variation
        if (GameManager.isVariationRoom && GameManager.RoomVariationType == (int)RoomVariationName.Joker)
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
    
    /// <summary>
    /// Shows loading, stops the turn timer if the turn is the local player's, removes the event
    /// handlers, sends the local status, last amount and seat with LEAVEROOM, and loads HomeScene
    /// after 2 seconds.
    /// </summary>
    void LeaveRoom()
    {
        GeneralFunction.intance.loadingView1.SetActive(true);

        if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
        {
            StopTimer();
        }

        UnSetEvent();

        JSONObject jObj = new JSONObject();
        jObj.AddField("UserId", GameManager.UserId);
        jObj.AddField("RoomId", GameManager.RoomId);
        jObj.AddField("CurrencyType", GameManager.CurrencyType);
        jObj.AddField("RoomType", GameManager.RoomType);
        jObj.AddField("VariationType", GameManager.RoomVariationType);
        jObj.AddField("Status", myPlayer.playerStatus);
        jObj.AddField("LastAmount", myPlayer.playerLastAmount);
        jObj.AddField("SitIndex", myPlayer.sitIndex);

        ("Client LEAVEROOM : " + jObj).Log();

        GeneralFunction.intance.socketIo.Emit("LEAVEROOM", jObj.EncryptJsonObject());

        GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene", 2f);
    }
    private void OnApplicationQuit()
    {
    }


    /// <summary>
    /// Binds each server event name to its handler; JoinRoom calls this before each join, and
    /// UnSetEvent removes the same name and handler pairs, so the two lists have to match.
    /// </summary>
    public void SetEvent()
    {
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERJOIN"           , OnPlayerJoin);
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERLEAVE"          , OnPlayerLeave);
        GeneralFunction.intance.socketIo.OnReplace("GOTOLOBBY"              , GoToLobby);


        GeneralFunction.intance.socketIo.OnReplace("ONUPDATEGAMESTATUS"      , OnUpdateGameStatus);
        GeneralFunction.intance.socketIo.OnReplace("ONTURNCHANGE"            , OnTurnChange);
        GeneralFunction.intance.socketIo.OnReplace("ONPLAYERSTATUSUPDATE"    , OnPlayerStatusUpdate);
        GeneralFunction.intance.socketIo.OnReplace("ONSHOWCARDS"             , OnShowCards);
        GeneralFunction.intance.socketIo.OnReplace("ONSHOWRESULT"            , OnShowResult);

        GeneralFunction.intance.socketIo.OnReplace("ONCHATMESSAGERECEIVE"       , OnChatMessage);
        GeneralFunction.intance.socketIo.OnReplace("ONCHANGEDEALER"             , OnChangeDealer);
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
    /// <summary>
    /// Seats the joining player at the controller whose sitIndex matches the event's SitIndex.
    /// </summary>
    void OnPlayerJoin(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnPlayerJoin : " + ent.data).Log();

        players.Find((obj) => obj.sitIndex.Equals(ent.data.GetField("SitIndex").i)).setupPlayer(ent.data, true);
    }
    void OnPlayerLeave(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnPlayerLeave : " + ent.data).Log();

        // Ignored when the leaving user id is not seated here.
        if (players.Exists((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            PlayerController leftPlayer = players.Find((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr));

            // The leaving seat is marked packed before it is cleared.
            leftPlayer.SetPlayerStatus((int)DataEnums.PLAYER_STATUS.PACKED);
            leftPlayer.unsetupPlayer();

            // If the local player was removed, the handlers are dropped and HomeScene loads at
            // once without a LEAVEROOM emit; otherwise the local buttons are refreshed for one
            // player fewer.
            if (leftPlayer.isMyPlayer)
            {
                GameScene.intance.UnSetEvent();
                GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene", 0f);
            }
            else
            {
                myPlayer.UpdateBtn();
            }

            // The deal coin is hidden when the dealer is the one leaving.
            if (GameManager.RoomDealUserId.Equals(ent.data.GetField("UserId").MyStr))
            {
                dealCoin.SetActive(false);
            }
        }
    }
    void GoToLobby(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server GoToLobby : " + ent.data).Log();
        // Shows the server's message as a toast, then runs the normal leave path.
        GeneralFunction.intance.showToast(ent.data.Message);
        LeaveRoom();
    }


    public void OnBackToLobby()
    {
        SoundSetting.intance.PlayBtnClick();
        LeaveRoom();
    }
    public void OnSwitchTable()
    {
        // The flag is set in GameManager before leaving, so it is already there when HomeScene
        // loads.
        GameManager.switchTable = true;
        SoundSetting.intance.PlayBtnClick();
        LeaveRoom();
    }

    /// <summary>
    /// Cancels the tick and clock sound and refills the countdown; the single UpdateTimer call
    /// draws a full bar when a turn player exists, and no further ticks are scheduled.
    /// </summary>
    public void StopTimer()
    {
        CancelInvoke("UpdateTimer");
        CancelInvoke("playClockTick");
        currentTimerTime = totalTimerTime;

        UpdateTimer();
    }
    /// <summary>
    /// Resets the per-turn cue state, restarts the countdown from a full turn and repeats
    /// UpdateTimer every timerUpdateTime seconds; on the local player's turn it also vibrates and
    /// plays the turn sound, so the current player fields must be set before it runs.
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

        if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
        {
            SoundSetting.intance.Vibrate();
            SoundSetting.intance.playPlayerTurnSound(myTurnSound);
        }
    }
    
    public void UpdateTimer()
    {
        // Time is up or there is no turn player: the repeating calls stop, the local see button
        // hides if the turn was local, and the side show popup closes.
        if(currentTimerTime <= 0 || currentTrunPlayer == null)
        {
            CancelInvoke("UpdateTimer");
            CancelInvoke("playClockTick");

            if (currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
            {
                (myPlayer as MyPlayerController).seeBtn.gameObject.SetActive(false);
            }

            sideShowPopup.Close();
        }
        else
        {
            // With 14 of 28 seconds left the bar is half full.
            timerFill.fillAmount = currentTimerTime / totalTimerTime;
        }

        currentTimerTime -= timerUpdateTime;

        // The threshold is totalTimerTime / (5 - tapAnimationsLeft): with 28 seconds the three
        // cues come at 14, about 9.33 and 7 seconds left, only while playing, each tapping the
        // next playing player unless that player is the current one.
        if (tapAnimationsLeft > 0 && currentTimerTime <= totalTimerTime / (5 - tapAnimationsLeft) && GameManager.RoomGameStatus == 2) //Playing
        {
            tapAnimationsLeft--;
            if (currentTrunPlayer != null && NextPlayingPlayer(currentTrunPlayer) != currentTrunPlayer)
            {
                NextPlayingPlayer(currentTrunPlayer).TapAnimation();
            }
        }

        // Starts the thinking animation once per turn at 70 percent left (19.6 of 28 seconds),
        // during play, with the side show popup closed and the player not in a side show request.
        if (currentTrunPlayer != null && !isThinkAnimationPlay && currentTimerTime <= totalTimerTime * 0.7f && GameManager.RoomGameStatus == 2 && !sideShowPopup.isOpen && currentTrunPlayer.playerStatus != (int)DataEnums.PLAYER_STATUS.SIDESHOWREQUEST)
        {
            isThinkAnimationPlay = true;
            currentTrunPlayer.ThinkAnimation();
        }
        // Stops the animation if the turn player packs during the turn.
        if(isThinkAnimationPlay && currentTrunPlayer != null && currentTrunPlayer.isPacked)
        {
            currentTrunPlayer.StopThinkAnimation();
        }


        // At half the turn left on the local player's turn, vibrates once and starts the clock
        // tick repeating at the clip's length, so the ticks play back to back.
        if (!isclockTickOn && currentTimerTime <= totalTimerTime * 0.5f && currentTrunPlayer != null && currentTrunPlayer.isMyPlayer)
        {
            isclockTickOn = true;
            SoundSetting.intance.Vibrate();
            if (clockTickSound != null)
            {
                InvokeRepeating("playClockTick", 0, clockTickSound.length);
            }
        }

        myPlayer.UpdateBtn();
    }
    /// <summary>
    /// Plays a tick only while the turn is the local player's and they have not packed; it reads
    /// currentTrunPlayer without a null check.
    /// </summary>
    public void playClockTick()
    {
        if (currentTrunPlayer.isMyPlayer && !currentTrunPlayer.isPacked)
        {
            SoundSetting.intance.playPlayerTurnSound(clockTickSound);
        }
    }

    /// <summary>
    /// Sets the text and shows or hides the panel; passing false still replaces the text.
    /// </summary>
    public void ShowTabelMessage(string msg, bool isShow = true)
    {
        ("Show Table Message : " + msg).Log();
        messageText.text = msg;
        messageUI.SetActive(isShow);
    }
    
    
    void OnUpdateGameStatus(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server ONUPDATEGAMESTATUS : " + ent.data).Log();

        // Stored before the switch, so every branch and later handler see the new status.
        GameManager.RoomGameStatus = ent.data.GetField("GameStatus").i;

        switch (GameManager.RoomGameStatus)
        {
            // Status 0 clears the table: no deal, no joker, no message, local cards closed and the
            // timer stopped.
            case 0:
                GameManager.isDealing = false;
                jokerObject.gameObject.SetActive(false);
                ShowTabelMessage(string.Empty, false);
                myPlayer.setOpenCloseCards(false);
                StopTimer();
                break;

            case (int)GameStatus.Wait: //WAITING
                GameManager.isDealing = false;
                ShowTabelMessage("New round starting soon...");
                SoundSetting.intance.TTS("new round starting soon", 4.5f);
                myPlayer.setOpenCloseCards(false);
                StopTimer();

                GameManager.RoomGameStatus = (int)GameStatus.Wait;
                players.ForEach(delegate (PlayerController obj) {
                    if (obj.isActive)
                    {
                        obj.SetPlayerStatus();
                    }
                });
                // The pot starts again from zero for the next round.
                GameManager.RoomPotAmount = 0;
                myPlayer.OnPlayerTurnEnd();
                break;

            case 2: //PLAYING

                foreach (JSONObject userData in ent.data.GetField("UserData").list)
                {
                    // Player details are refreshed from the event before the deal starts.
                    players.Find((obj) => obj.sitIndex.Equals(userData.GetField("SitIndex").i)).updatePlayerDetail(userData);
                }

                // isDealing stays true until a turn change clears it; a WIN or LOSE status while
                // it is set stops the dealer's deal animation.
                GameManager.isDealing = true;
                SetDealCoin(ent.data.GetField("DealUserId").MyStr, ent.data.GetField("DealSitIndex").i);
                // The variation and joker for the new round come from this event and are shown
                // before the cards go out.
                GameManager.RoomVariationType = ent.data.GetField("VariationType").i;
                GameManager.RoomJoker = JsonUtility.FromJson<Card>(ent.data.GetField("Joker").ToString());
                setupVariationAndJoker();
                
                VariationPopupManager.intance.StopTimer();
                ShowTabelMessage(string.Empty, false);
                GameManager.RoomPotAmount = 0;


                foreach (PlayerController p in players)
                {
                    // Only active seats receive the round start data.
                    if(p.isActive)
                    {
                        p.setRoundStart(ent.data);
                    }
                }
                // Dealing starts one second later through DealCard.
                Invoke("DealCard", 1);
                break;

            case 3: //NEXT_DEALER
                jokerObject.gameObject.SetActive(false);

                SetDealCoin(ent.data.GetField("DealUserId").MyStr, ent.data.GetField("DealSitIndex").i);
                ShowTabelMessage(string.Empty, false);

                if (players.Find((obj) => obj.playerId.Equals(GameManager.RoomDealUserId)).isMyPlayer)
                {
                    // The dealer gets the full 20-second window to pick the variation; the others
                    // watch with the same window.
                    VariationPopupManager.intance.showVariationSelection(20);
                }
                else
                {
                    VariationPopupManager.intance.showVariation(20, players.Find((obj) => obj.playerId.Equals(GameManager.RoomDealUserId)));
                }
                break;


        }
    }
    void DealCard()
    {
        // Starts the current dealer's dealing animation.
        DealerManager.intance.currentDealerObject.StartDeailingCards();
        (5).Log();
    }
    
    /// <summary>
    /// Moves the turn: the old turn is ended while GameManager still points at it, then the ids are
    /// switched, the new turn starts and the timer restarts.
    /// </summary>
    void OnTurnChange(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server ONTURNCHANGE : " + ent.data).Log();

        GameManager.isDealing = false;
        myPlayer.UpdateBtn();

        if (currentTrunPlayer != null)
        {
            if(isThinkAnimationPlay)
            {
                isThinkAnimationPlay = false;
                currentTrunPlayer.StopThinkAnimation();
            }
            currentTrunPlayer.OnPlayerTurnEnd();
        }

        // currentTrunPlayer reads these fields, so their position between the end and start calls
        // decides which seat each call reaches.
        GameManager.RoomCurrentPlayerSitIndex   = ent.data.GetField("CurrentPlayerSitIndex").i;
        GameManager.RoomCurrentPlayerUserId     = ent.data.GetField("CurrentPlayerId").MyStr;
        if (currentTrunPlayer != null)
        {
            currentTrunPlayer.OnPlayerTurnStart();
        }
        ReStartTimer();


        // The previous player's status and amount are shown, unless that status is BUSTED.
        if (ent.data.GetField("LastPlayerStatus").i != (int)EPlayerStatus.BUSTED)
        {
            players.Find((obj) => obj.playerId.Equals(ent.data.GetField("LastPlayerId").MyStr)).SetPlayerStatus(ent.data.GetField("LastPlayerStatus").i, ent.data.GetField("LastPlayerAmount").i, true);
        }

        myPlayer.UpdateBtn();
    }
    void OnPlayerStatusUpdate(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        // Any status update stops the variation popup timer.
        VariationPopupManager.intance.StopTimer();

        ("Server ONPLAYERSTATUSUPDATE : " + ent.data).Log();

        if (players.Exists((obj) => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr)))
        {
            players.Find((obj) => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr)).SetPlayerStatus(ent.data.GetField("PlayerStatus").i, ent.data.GetField("PlayerLastAmount").i, true);
        }

        if (
            ent.data.GetField("PlayerStatus").i == (int)EPlayerStatus.WIN
            ||
            ent.data.GetField("PlayerStatus").i == (int)EPlayerStatus.LOSE
        )
        {
            // WIN or LOSE ends the round here: turns end for the current and local player, the
            // timer stops, and the pot is zeroed and shown as 0.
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
            GameScene.intance.ShowTabelMessage(GameManager.RoomPotAmount + "");

            if (GameManager.isDealing)
            {
                DealerManager.intance.currentDealerObject.stopDealAnimation();
            }


            if (
                ent.data.GetField("PlayerStatus").i == (int)EPlayerStatus.WIN &&
                players.Exists((obj) => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr))
            )
            {
                // Announces the winner by name through text to speech.
                string name = players.Find((obj) => obj.playerId.Equals(ent.data.GetField("PlayerUserId").MyStr)).playerName.GetEnglish();
                SoundSetting.intance.TTS(name + " has won this round.");
            }
        }

        myPlayer.UpdateBtn();

    }

    void OnShowResult(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnShowResult : " + ent.data).Log();

        // Showdown: the side show popup closes, the turn ends and the timer stops before the cards
        // are revealed.
        sideShowPopup.Close();

        if (currentTrunPlayer != null)
        {
            currentTrunPlayer.OnPlayerTurnEnd();
        }

        StopTimer();

        // Full pot means a pot of at least 1024 times the boot amount; it is computed before the
        // pot is zeroed further down.
        bool isFullPot = GameManager.RoomPotAmount >= GameManager.RoomBootAmount * 1024;
        PlayerController winnerPlayer = null;
        JSONObject winnerCardJson = null;

        // Each listed user's cards are revealed, with a peek first if not yet seen, and the user
        // is marked WIN with the amount when WinAmount is above zero, else LOSE with 0; if more
        // than one has a positive amount, the last one listed becomes winnerPlayer.
        ent.data.GetField("Users").list.ForEach((obj) =>
        {
            ExtentionMethods.Log(obj);
            PlayerController p = players.Find((player) => player.playerId.Equals(obj.GetField("UserId").MyStr));
            if(!p.isCardSeen)
            {
                p.PeekCard();
            }
            p.isCardSeen = true;

            p.SetCard(obj.GetField("Result").GetField("cards"));
            p.setOpenCloseCards(true);
            p.UpdateBtn();

            if (obj.GetField("WinAmount").i > 0)
            {
                winnerPlayer = p;
                winnerCardJson = obj.GetField("Result").GetField("cards");
                p.SetPlayerStatus((int)EPlayerStatus.WIN, obj.GetField("WinAmount").i, true);
            }
            else
            {
                p.SetPlayerStatus((int)EPlayerStatus.LOSE, 0);
            }
        });

        // Winner's cards are sorted ascending by Value so winnerCards receive them in that order.
        winnerCardJson.list.Sort(delegate (JSONObject x, JSONObject y) {
            return (x.GetField("Value").i.CompareTo(y.GetField("Value").i));
        });

        // On a full pot, congratulations are spoken, every other active seat and the dealer clap
        // and the full pot sound plays; otherwise the winner is announced only when the English
        // form of the name is not empty.
        if (isFullPot)
        {
            string tts = "congratulations " + (!winnerPlayer.playerName.GetEnglish().Equals(string.Empty) ? winnerPlayer.playerName : winnerPlayer.playerName.GetEnglish());
            SoundSetting.intance.TTS(tts);

            players.ForEach(delegate (PlayerController obj) {
                if (obj.isActive && !(obj.playerId.Equals(winnerPlayer.playerId)))
                {
                    obj.Clapping();
                }
            });
            DealerManager.intance.currentDealerObject.Claping();
            SoundSetting.intance.playEffectSound(fullPotSound);
        }
        else
        {
            if (!winnerPlayer.playerName.GetEnglish().Equals(string.Empty))
            {
                SoundSetting.intance.TTS(winnerPlayer.playerName + " has won this round.");
            }
        }

        // The room returns to waiting with an empty pot.
        GameManager.RoomGameStatus = (int)GameStatus.Wait;
        GameManager.RoomPotAmount = 0;

        for (int i = 0; i < winnerCards.Length; i++)
        {
            winnerCards[i].card = JsonUtility.FromJson<Card>(winnerCardJson.list[i].ToString());
            winnerCards[i].UpdateGUI();
        }
        

        // The winner card animation plays after the cards are filled.
        winnerCardAnimator.Play("ShowWinnerCard");

        ShowTabelMessage(winnerPlayer.playerName + " won this round");
    }
    void OnShowCards(SocketIOEvent ent)
    {
        // Shows each listed user's baseCard face up after closing any side show popup.
        ent.data = ent.data.DecryptJsonObject();
        
        sideShowPopup.Close();

        ("Server OnShowCards : " + ent.data).Log();

        ent.data.GetField("Users").list.ForEach((obj) =>
        {
            players.Find((p) => p.playerId.Equals(obj.GetField("UserId").MyStr)).SetCard(obj.GetField("Result").GetField("baseCard"));
            players.Find((p) => p.playerId.Equals(obj.GetField("UserId").MyStr)).setOpenCloseCards(true);
        });
    }
    /// <summary>
    /// Records the dealer as both dealer and current player in GameManager and moves the coin to
    /// that seat's dealCoinPosition; dealUserId must match a seated player.
    /// </summary>
    void SetDealCoin(string dealUserId, long dealSitIndex)
    {
        GameManager.RoomDealSitIndex = dealSitIndex;
        GameManager.RoomDealUserId = dealUserId;
        GameManager.RoomCurrentPlayerUserId = dealUserId;
        GameManager.RoomCurrentPlayerSitIndex = dealSitIndex;
        dealCoin.SetActive(true);
        dealCoin.transform.position = players.Find(delegate (PlayerController obj) { return obj.playerId.Equals(GameManager.RoomDealUserId); }).dealCoinPosition.position;
    }
    /// <summary>
    /// Resolves the dealer's id from the seat, then uses the overload above.
    /// </summary>
    void SetDealCoin(long dealSitIndex)
    {
        PlayerController p = players.Find((obj) => (obj.sitIndex == dealSitIndex));
        SetDealCoin(p.playerId, dealSitIndex);
    }


    void OnChatMessage(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnChatMessage : " + ent.data).Log();

        // The message appears on the sender's seat; a sender who is not seated is ignored.
        if (players.Exists((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            players.Find((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)).OnMessageReceive(ent.data.GetField("Message").MyStr);
        }
    }

    /// <summary>
    /// Updates the dealer model, then takes DealerPrice from the paying user's local chip count
    /// when that user is seated.
    /// </summary>
    void OnChangeDealer(SocketIOEvent ent)
    {
        ent.data = ent.data.DecryptJsonObject();
        ("Server OnChangeDealer : " + ent.data).Log();
        GameManager.RoomDealerId = ent.data.GetField("DealerId").i;
        DealerManager.intance.setupDealerModel();

        if (players.Exists((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)))
        {
            players.Find((obj) => obj.playerId.Equals(ent.data.GetField("UserId").MyStr)).playerChips -= ent.data.GetField("DealerPrice").i;
        }
    }
}

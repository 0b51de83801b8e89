/*
 * Keeps one Socket.IO connection to the card game server for the current table and turns its
 * traffic into calls on the game and UI managers. Callbacks registered in ReConnect do no game
 * work: each wraps its arguments as JSON text in a SocketResponse and adds it to a shared list.
 * HandleSocketResponse runs every 0.2 s through InvokeRepeating, takes one entry from the front of
 * that list and dispatches it to GamePlayManager subsystems. Outgoing requests go the other way:
 * the Send and Request methods serialize a payload, decode it into a plain object, queue a
 * SocketRequest, and SendSocketRequest emits one per tick. Connect must run before anything can be
 * sent, because it starts both polling loops and creates the socket manager. A SocketState value,
 * written through a property with side effects, decides how connect events and player data are
 * treated and drives the refresh button.
 */
using UnityEngine;
using BestHTTP.JSON;
using LitJson;
using System;
using System.Linq;
using UnityEngine.UI;
using static GlobalReferences;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SocketController : MonoBehaviour
{
    /// <summary>
    /// Inbound queue. Socket callbacks append to it, and HandleSocketResponse removes entries from
    /// the front, one per 0.2 s tick, so responses are handled in arrival order. ResetConnection
    /// clears it, and so does a resume outside an active game.
    /// </summary>
    List<SocketResponse> socketResponse = new List<SocketResponse>();
    /// <summary>
    /// Outbound queue. The Send and Request methods append to it, and SendSocketRequest emits the
    /// front entry each tick. Three requests queued in the same frame therefore leave about 0.2 s
    /// apart, in the order they were queued.
    /// </summary>
    List<SocketRequest> socketRequest = new List<SocketRequest>();

    #region Socket

    /// <summary>
    /// Rebuilt by every ReConnect call and null until the first one. OnError, the internet watchdog
    /// and WaitAndCheckSocketState check for null before using it.
    /// </summary>
    BestHTTP.SocketIO.SocketManager socketManager;
    #endregion

    /// <summary>
    /// Both the first delay and the repeat interval of HandleSocketResponse. At 0.2 s, at most five
    /// queued responses are handled per second.
    /// </summary>
    private const float RESPONSE_READ_DELAY = 0.2f;

    /// <summary>
    /// Both the first delay and the repeat interval of SendSocketRequest, which caps output at five
    /// emits per second.
    /// </summary>
    private const float REQUEST_SEND_DELAY = 0.2f;

    /// <summary>
    /// Records whether the last state other than ReConnecting was Game_Running. The socketState
    /// setter leaves it unchanged while ReConnecting, so the PLAY_GAME handler can tell whether to
    /// resume the match or drop the cards and wait again.
    /// </summary>
    [SerializeField] private bool isGameWasRunning;

    private string lastSereverRequest;

    /// <summary>
    /// Round number stored by SetTableId; GetRoundNo returns it in every mode except offline.
    /// </summary>
    private int roundNo = 0;

    /// <summary>
    /// Set when player data arrives during ReConnecting. The joker handler clears it on the next
    /// joker payload whose first argument is not false.
    /// </summary>
    private bool isReconnected;

    /// <summary>
    /// Cards parsed from the first player payload received after a reconnect.
    /// </summary>
    [SerializeField]
    private CardData[] reconnectingCardData;

    /// <summary>
    /// Made non-interactable and spun while the state is ReConnecting; see SetRefreshInteractable.
    /// </summary>
    [SerializeField]
    private Button refreshButton;

    /// <summary>
    /// Server table id sent in almost every outgoing payload. It stays empty until SetTableId, and
    /// OnApplicationPause reconnects only when it is non-empty.
    /// </summary>
    [SerializeField]
    private string tableId = "";

    /// <summary>
    /// Backing field for socketState. Write it through SetSocketState so the setter's side effects
    /// run.
    /// </summary>
    [SerializeField]
    private SocketState _socketState;

    /// <summary>
    /// Raw JSON of the latest game-data response handled. Most data events store it here; turn
    /// countdowns, bots, toss and chat do not.
    /// </summary>
    private string lastServerResponse = "";
    /// <summary>
    /// Lets RequestForRoom refuse to start a second WaitAndCheckSocketState while one is still
    /// polling.
    /// </summary>
    private bool isRunningSocketStateRoutine = false;

    [SerializeField]
    private GamePlayManager _GamePlayManager; 
    
    /// <summary>
    /// Makes sure repeated DISCONNECT events start only one WaitForReconnect loop at a time.
    /// </summary>
    private bool isProcedureRunning = false;

    #region Getter_Setter
    /// <summary>
    /// The setter first updates isGameWasRunning, except when entering ReConnecting, then stores
    /// and logs the state and updates the refresh button. Example: Game_Running to ReConnecting
    /// leaves isGameWasRunning true, and ReConnecting to WaitingForOpponent then sets it to false.
    /// </summary>
    private SocketState socketState { 
        get{ return _socketState; }
        set { 
            if(value != SocketState.ReConnecting)
                isGameWasRunning = value == SocketState.Game_Running;

            _socketState = value;
            Debug.Log("<color=blue> Socket State = " + value + "</color>");
            // Any state other than ReConnecting enables the button after a 2 s delay; entering
            // ReConnecting disables it at once and starts the spin.
            SetRefreshInteractable(value != SocketState.ReConnecting);
        } 
    }
    #endregion

    private void Awake() 
    {
        // Going through the setter here makes isGameWasRunning start false and schedules the
        // refresh button to be enabled after 2 s.
        SetSocketState(SocketState.NULL);
    }

    private void Start()
    {
        // If GamePlayManager reports a stored table to return to, its id is set before Connect,
        // with the round reset to 0. The CONNECT handling can then send userReconnect for that
        // table instead of joinRoom.
        string currentTableId = "";
        if (_GamePlayManager.IsReconnecting(out currentTableId))
        {
            SetTableId(currentTableId , 0);
        }

        // Offline mode never opens a socket; GetTableId and GetRoundNo then answer from local room
        // data.
        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
        {
            Connect();
        }

        // The internet watchdog runs for the whole life of this object in every mode, but it only
        // acts while Game_Running.
        StartCoroutine(WaitAndCheckInternetConnection());   
    }

    #region Events
    /// <summary>
    /// Clears both queues. A fresh connect also stops polling and sets NULL first. Then the state
    /// is set to Connecting or ReConnecting, which decides how HandleSocketResponse treats the next
    /// CONNECT event. The polling loops are restarted if stopped, and ReConnect builds a new socket
    /// manager.
    /// </summary>
    public void Connect(bool isReconnecting = false)
    {
        ResetConnection(isReconnecting);

        if (!isReconnecting)
        {
            // The socket status text is changed only when not returning to a stored table and not
            // in play-with-friends mode; the same rule is applied again on reconnect below.
            if (!_GamePlayManager.IsReconnecting() &&
            GlobalGameManager.instance.GetGameMode() != GameMode.PLAY_WITH_FRIENDS)
            {
                _GamePlayManager.InGameUiManager.ShowSocketMessage("");
            }

            SetSocketState(SocketState.Connecting);
        }
        else
        {
            if (!_GamePlayManager.IsReconnecting() && 
                GlobalGameManager.instance.GetGameMode() != GameMode.PLAY_WITH_FRIENDS)
                _GamePlayManager.InGameUiManager.ShowSocketMessage("ReConnecting...");
            
            SetSocketState(SocketState.ReConnecting);
        }

        // The IsInvoking checks keep one repeat per method. After ResetConnection(true) the loops
        // are still running, and without these checks they would be doubled.
        if(!IsInvoking("HandleSocketResponse"))
            InvokeRepeating("HandleSocketResponse",RESPONSE_READ_DELAY,RESPONSE_READ_DELAY);

        if(!IsInvoking("SendSocketRequest"))
            InvokeRepeating("SendSocketRequest",REQUEST_SEND_DELAY,REQUEST_SEND_DELAY);

        // Called last, so the queues are empty and the state is set before any event from the new
        // socket can be queued.
        ReConnect();
    }
    
    /// <summary>
    /// Closes and drops any existing manager, then builds a new one with a 4 s timeout. The
    /// library's own reconnection is turned off, so retries come only from this class:
    /// WaitForReconnect, WaitAndCheckSocketState and OnError. Every handler is registered on the
    /// new socket before Open.
    /// </summary>
    private void ReConnect()
    {
        if (socketManager != null)
            socketManager.Close();
        socketManager = null;
        BestHTTP.SocketIO.SocketOptions options = new BestHTTP.SocketIO.SocketOptions();
        options.Timeout = new TimeSpan(0, 0, 4);
        options.Reconnection = false;
        // With AutoConnect off, no connection starts until Open at the end of this method, after
        // all handlers are in place.
        options.AutoConnect = false;
        options.ReconnectionDelayMax = new TimeSpan(0, 0, 4);
        Debug.Log(_GamePlayManager.RoomData.isFree ? new System.Uri(GameConstants.PRACTICE_GAME_URL + "/socket.io/"): new System.Uri(GameConstants.RUMMY_BASE_URL + "socket.io/"));

        // Free rooms use the practice URL and the rest use the base URL. The path is joined
        // differently for each: "/socket.io/" is appended to one and "socket.io/" to the other.
        Uri uri = _GamePlayManager.RoomData.isFree ? new System.Uri(GameConstants.PRACTICE_GAME_URL + "/socket.io/"): new System.Uri(GameConstants.RUMMY_BASE_URL + "socket.io/");
        socketManager = new BestHTTP.SocketIO.SocketManager(uri, options);
        // Connect and Disconnect only queue a marker with no data; the work is done later on the
        // polling tick.
        socketManager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Connect, OnServerConnect);
        socketManager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Disconnect, OnServerDisconnect);
        socketManager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Error,OnError);
        // Of the library's reconnect events, only reconnect_attempt queues anything, and the
        // dispatcher ignores that entry.
        socketManager.Socket.On("reconnect", OnReconnect);
        socketManager.Socket.On("reconnecting", OnReconnecting);
        socketManager.Socket.On("reconnect_attempt", OnReconnectAttempt);
        socketManager.Socket.On("reconnect_failed", OnReconnectFailed);
        
        // Each server event name is bound to a callback that fixes the SocketEvetns value on which
        // HandleSocketResponse switches.
        socketManager.Socket.On("playerObject", PlayGame);
        socketManager.Socket.On("remainingCardsAndTurn", OnTurnChange);
        socketManager.Socket.On("waitingCountdown", MatchCountDown);
        socketManager.Socket.On("cardDropTimeCount", PlayerCountDown);
        socketManager.Socket.On("jocker", JokerCardDetails);
        socketManager.Socket.On("showCardTime", OnShowCardTimeFound);
        socketManager.Socket.On("tableResults", OnGotTableResult);
        socketManager.Socket.On("nextRoundTime", OnNextRoundTimerFound);
        socketManager.Socket.On("gameOverTime", OnGameOverTimerFound);
        socketManager.Socket.On("getDiscardDetails", OnDiscardedCardDataFound);
        socketManager.Socket.On("userReconnectMsg", OnReconnected);
        socketManager.Socket.On("getBotPoints",OnBotsDetailsFound);
        socketManager.Socket.On("tosData",OnTossDataFound);
        socketManager.Socket.On("sendMessage",OnChatDataFound);
        socketManager.Socket.On("getPrivateRoomDetails",OnPrivateRoomDetailsFound);
        socketManager.Socket.On("reMatchDetails",OnRematchDetailsFound);
        socketManager.Socket.On("forceLeft",OnForceLeftResponseFound);
        socketManager.Socket.On("joinRoomMessage",OnTableJoinStatusFound);
        socketManager.Socket.On("shuffleCards",OnShuffleCardResponseFound);
        socketManager.Socket.On("showTime",OnCorrectShowCountDownFound);
        socketManager.Open();


    }

    /// <summary>
    /// Game and UI calls happen here on the InvokeRepeating tick, not inside the socket callbacks.
    /// Each call handles at most one response, so a backlog of ten entries takes about 2 s to
    /// clear. Types with no case here are logged as errors and dropped.
    /// </summary>
    private void HandleSocketResponse()
    {
        if (socketResponse.Count > 0)
        {
            // The entry is read and removed from the front, which keeps handling in first-in,
            // first-out order.
            SocketResponse response = socketResponse[0];
            socketResponse.RemoveAt(0);

            switch (response.eventType)
            {
                case SocketEvetns.RECONNECT_ATTEMPT:
                {
                    break;
                }

                case SocketEvetns.CONNECT:
                {
                    // The state set by Connect decides what a CONNECT means. Connecting is a first
                    // connect, ReConnecting is a recovery, and any other state only hides the
                    // socket message screen.
                    switch (GetSocketState())
                    {
                        case SocketState.Connecting: 
                        {
                            SetSocketState(SocketState.WaitingForOpponent);

                            if (!_GamePlayManager.IsReconnecting() &&
                                GlobalGameManager.instance.GetGameMode() != GameMode.PLAY_WITH_FRIENDS)
                            {
                                _GamePlayManager.InGameUiManager.ShowSocketMessage("");
                            }
                            
                            // Returning to a stored table asks for match status with
                            // userReconnect. A fresh online game sends joinRoom. Other modes send
                            // nothing here; play-with-friends room requests go through
                            // RequestForRoom instead.
                            if (_GamePlayManager.IsReconnecting())
                            {
                                RequestForMatchStatus();
                            }
                            else
                            {
                                if(GlobalGameManager.instance.GetGameMode() == GameMode.ONLINE)
                                    SendGameJoinRequest();
                            }
                            break;
                        }
                    
                        case SocketState.ReConnecting:
                        {
                            // A recovery marks the game manager as refreshing and validating, then
                            // asks for match status. The state stays ReConnecting until player
                            // data arrives.
                            _GamePlayManager.InGameManager.SetRefreshingAndValidating(true);
                            RequestForMatchStatus();
                            break;
                        }
                        
                        default:
                        {
                            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SocketMessage, false);
                            break;
                        }
                    }

                    break;
                }
                
                case SocketEvetns.DISCONNECT:
                {
                    // Starts the reconnect coroutine unless one is already running.
                    StartReconnectProcedure();
                    break;
                }
                
                case SocketEvetns.PLAY_GAME:
                {
                    // The first player data after a reconnect ends the ReConnecting state. A game
                    // that was running resumes as Game_Running. Otherwise all cards are destroyed
                    // and the table waits for opponents again. The payload is then passed on as
                    // usual in both cases.
                    if (GetSocketState() == SocketState.ReConnecting)
                    {
                        if (!isGameWasRunning)
                        {
                            _GamePlayManager.InGameManager.DestroyAllCards();
                            SetSocketState(SocketState.WaitingForOpponent);
                        }
                        else
                        {
                            SetSocketState(SocketState.Game_Running);
                        }
                        
                        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SocketMessage);
                        isReconnected = true;
                        // The reconnect card data comes from the same payload that
                        // OnPlayerDataFound receives next.
                        reconnectingCardData = _GamePlayManager.InGameManager.ParseUserCardsAfterReconnectig(response.data);
                    }
                    
                    _GamePlayManager.InGameManager.OnPlayerDataFound(response.data);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.ON_TURN_CHANGE:
                {
                    _GamePlayManager.InGameManager.OnNextTurnDataFound(response.data);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.MATCH_MAKING_COUNT_DOWN:
                {
                    _GamePlayManager.InGameManager.OnMatchCountDownChanged(response.data);
                    lastServerResponse = response.data;
                    break;
                }
                
                // Unlike most data events, the per-turn countdown is not stored as
                // lastServerResponse.
                case SocketEvetns.PLAYER_TURN_COUNT_DOWN:
                {
                    _GamePlayManager.InGameManager.OnPlayerCountDownFound(response.data);
                    break;
                }
                
                case SocketEvetns.JOKER_CARD_DETAILS:
                {
                    // The callback serialized the whole argument array, so data[0] is the first
                    // argument the server sent. When it is a literal false the event is dropped,
                    // and isReconnected is left as it was.
                    JsonData data = JsonMapper.ToObject(response.data);
                    
                    if (data[0].Equals((JsonData)false))
                    {
                        break;
                    }
                    
                    _GamePlayManager.CardsManager.SetWildJokerCard(response.data);
                    lastServerResponse = response.data;

                    // The first valid joker after a reconnect clears the reconnect flag.
                    if (isReconnected)
                    {
                        isReconnected = false;
                    }
                    break;
                }
                
                case SocketEvetns.SHOW_CARD_TIME:
                {
                    _GamePlayManager.InGameManager.OnCardSubmitCountDownFound(response.data);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.TABLE_RESULT:
                {
                    _GamePlayManager.InGameManager.OnResultFound(response.data);
                    lastServerResponse = response.data;

                    break;
                }
                
                case SocketEvetns.NEXT_ROUND_COUNT_DOWN:
                {
                    // The next-round countdown and the game-over countdown share one handler; the
                    // bool is false here and true in the GAME_OVER case below.
                    _GamePlayManager.InGameManager.OnNextMatchCountDownFound(response.data,false);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.GAME_OVER_COUNT_DOWN:
                {
                    _GamePlayManager.InGameManager.OnNextMatchCountDownFound(response.data,true);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.DISCARDED_CARD_DATA:
                {
                    _GamePlayManager.InGameManager.OnDiscardedCardDataFound(response.data);
                    lastServerResponse = response.data;
                    break;
                }
                
                case SocketEvetns.OnReconnected:
                {
                    // Any payload that does not contain the text "Reconnect Success" is treated as
                    // a failure. The table is left with a "Match Data not found." message, passing
                    // 2 to WaitAndLeaveTable.
                    if (!response.data.Contains("Reconnect Success"))
                    {
                        _GamePlayManager.InGameManager.WaitAndLeaveTable("Match Data not found.", 2);
                    }
                    break;
                }

                case SocketEvetns.BOTS_DETAILS:
                {
                    _GamePlayManager.InGameManager.OnBotDataFound(response.data);
                    break;
                }

                case SocketEvetns.TOSS_DATA:
                {
                    _GamePlayManager.InGameManager.OnTossDataFound(response.data);
                    break;  
                }

                case SocketEvetns.ON_CHAT_RESPONSE_FOUND:
                {
                    _GamePlayManager.ChatManager.OnChatDataFound(response.data);
                    break;  
                }

                case SocketEvetns.ON_PRIVATE_ROOM_DETAILS_FOUND:
                {
                    // Skipped without error when no play-with-friends manager exists.
                    _GamePlayManager.InGameUiManager.GetPlayWithFriendsManager()?.OnSocketResponseFound(response.data);
                    break;
                }                

                case SocketEvetns.ON_REMATCH_DETAILS_FOUND:
                {
                    _GamePlayManager.InGameManager.OnRematchDetailsFound(response.data);
                    break;
                }
                
                case SocketEvetns.ON_FORCE_LEFT_RESPONSE_FOUND:
                {
                    _GamePlayManager.InGameManager.OnFoceLeftResponseFound();
                    break;
                }
                
                case SocketEvetns.ON_TABLE_JOIN_STATUS_FOUND:
                {
                    // The first argument's text is checked for "success". Any other value is shown
                    // as a message, and pressing OK returns to the main menu with true.
                    JsonData data = JsonMapper.ToObject(response.data);
                    if (!data[0].ToString().Contains("success"))
                    {
                        _GamePlayManager.InGameUiManager.ShowMessage(data[0].ToString(), ()=>
                        {
                            _GamePlayManager.InGameUiManager.GoToMainMenu(true);
                        }, "OK");
                    }
                    
                    break;
                }

                case SocketEvetns.ON_SHUFFLE_CARD_RESPONSE_FOUND:
                {
                    _GamePlayManager.InGameManager.ShowShuffleCardAnimation();
                    break;
                }
                

                case SocketEvetns.ON_CORRECT_SHOW_COUNT_DOWN_FOUND:
                {
                    // Guarded because the game manager may not exist when this countdown arrives.
                    if (_GamePlayManager.InGameManager != null)
                    {
                        _GamePlayManager.InGameManager.OnCorrectShowCountDownFound(response.data);
                    }
                    break;
                }
                
                default:
                {
                    Debug.LogError("UnHandlled EventType Found in response eventType = " + response.eventType+"   responseStructure = "+response.data);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Emits at most the front request per tick. Plain data wins when present, but every request
    /// built here sets it to null and sends the decoded object instead. A request with both fields
    /// null is removed without being sent. Connect creates socketManager before this loop's first
    /// 0.2 s tick.
    /// </summary>
    private void SendSocketRequest()
    {
        if (socketRequest.Count > 0)
        {
            SocketRequest request = socketRequest[0];
            socketRequest.RemoveAt(0);
            
            if (request.plainDataToBeSend != null)
            {
                socketManager.Socket.Emit(request.emitEvent, request.plainDataToBeSend);
            }
            else if (request.jsonDataToBeSend != null)
            {
                socketManager.Socket.Emit(request.emitEvent, request.jsonDataToBeSend);
            }
        }
    }

    #region Data Fetching Events
    private void PlayGame(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // LitJson serializes the whole params array, so every handler receives a JSON array whose
        // first element is the server's first argument.
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.PLAY_GAME;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnTurnChange(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_TURN_CHANGE;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    /// <summary>
    /// The state is checked when the event arrives. A countdown received in any state other than
    /// WaitingForOpponent is discarded, not held for later.
    /// </summary>
    private void MatchCountDown(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        if (GetSocketState() == SocketState.WaitingForOpponent)
        {
            SocketResponse res = new SocketResponse();
            res.eventType = SocketEvetns.MATCH_MAKING_COUNT_DOWN;
            res.data = dataFromServer;
            socketResponse.Add(res);
        }
    }

    private void PlayerCountDown(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.PLAYER_TURN_COUNT_DOWN;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    /// <summary>
    /// The joker payload is queued without checks; the dispatcher inspects its first argument.
    /// </summary>
    private void JokerCardDetails(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.JOKER_CARD_DETAILS;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnShowCardTimeFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.SHOW_CARD_TIME;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnGotTableResult(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.TABLE_RESULT;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnNextRoundTimerFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.NEXT_ROUND_COUNT_DOWN;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnGameOverTimerFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.GAME_OVER_COUNT_DOWN;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnDiscardedCardDataFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.DISCARDED_CARD_DATA;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnBotsDetailsFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.BOTS_DETAILS;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnTossDataFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.TOSS_DATA;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnTossTimerFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.TOSS_TIMER;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnChatDataFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_CHAT_RESPONSE_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnPrivateRoomDetailsFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_PRIVATE_ROOM_DETAILS_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    
    private void OnRematchTimerFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_REMATCH_TIMER_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    
    private void OnRematchDetailsFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_REMATCH_DETAILS_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    
    private void OnForceLeftResponseFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_FORCE_LEFT_RESPONSE_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    /// <summary>
    /// Queued for the joinRoomMessage event; the dispatcher checks the first argument for
    /// "success".
    /// </summary>
    private void OnTableJoinStatusFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_TABLE_JOIN_STATUS_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }

    private void OnShuffleCardResponseFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet,
        params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_SHUFFLE_CARD_RESPONSE_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    
    private void OnCorrectShowCountDownFound(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.ON_CORRECT_SHOW_COUNT_DOWN_FOUND;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    
    private void OnReJoinSoccess(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
    }
    
    /// <summary>
    /// Queued for the userReconnectMsg event; the dispatcher looks for the "Reconnect Success"
    /// text.
    /// </summary>
    private void OnReconnected(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        string dataFromServer = JsonMapper.ToJson(args);
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.OnReconnected;
        res.data = dataFromServer;
        socketResponse.Add(res);
    }
    #endregion
    #region Server To Client Events
    /// <summary>
    /// Connect and Disconnect entries carry null data, and their handlers never read it.
    /// </summary>
    private void OnServerConnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.CONNECT;
        socketResponse.Add(res);
    }
    
    private void OnServerDisconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.DISCONNECT;
        socketResponse.Add(res);
    }

    /// <summary>
    /// Runs directly in the socket callback, not through the queue. While Game_Running with no
    /// internet, it closes the manager. In NULL state it builds a new connection. Errors in any
    /// other state are ignored.
    /// </summary>
    private void OnError(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        if (GetSocketState() == SocketState.Game_Running)
        {
            if (!WebServices.instance.IsInternetAvailable())
            {
                if (socketManager != null)
                    socketManager.Close();
            }
        }
        else if (GetSocketState() == SocketState.NULL)
        {
            ReConnect();
        }
    }

    private void OnReconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
    }

    private void OnReconnecting(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
    }

    /// <summary>
    /// Queued only so that the dispatcher's empty RECONNECT_ATTEMPT case consumes it.
    /// </summary>
    private void OnReconnectAttempt(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        SocketResponse res = new SocketResponse();
        res.eventType = SocketEvetns.RECONNECT_ATTEMPT;

        socketResponse.Add(res);
    }

    private void OnReconnectFailed(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
    }

    #endregion

    #region Client To Server Events

    #region Join
    /// <summary>
    /// Builds the joinRoom payload from RoomData with every number as a string. As in the other
    /// Send methods, LitJson produces the text, BestHTTP's Json.Decode turns it into an object for
    /// Emit, and requestDataStructure keeps the text. The request goes out on a later tick.
    /// </summary>
    public void SendGameJoinRequest()
    {
        JoiningRequestData jData = new JoiningRequestData();
        RoomData roomData = _GamePlayManager.RoomData;
        jData.userId = "" + GlobalGameManager.USER_ID;
        jData.players = roomData.players.ToString();
        jData.roomId = roomData.roomId.ToString();
        jData.value = roomData.entryFee.ToString();
        jData.userName = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;


        string dataToBeSend = JsonMapper.ToJson(jData);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "joinRoom";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }
    #endregion

    #region Card_Events

    public void SendCardDropRequest(ServerCardObject cardObject, SendCardData cardData)
    {
        // A point value of zero or below is replaced with 2 before sending; for example -1 and 0
        // both go out as "2".
        if (cardData.point <= 0)
        {
            cardData.point = 2;
        }

        CardDropData data = new CardDropData();
        data.userId = ""+GlobalGameManager.USER_ID;
        data.tableId = tableId;
        data.card = cardObject;
        data.point = cardData.point.ToString();
        data.cards = cardData.cards;
        data.cardGroup = cardData.cardGroup;
        data.isCard = cardData.isCard;

        string dataToBeSend = JsonMapper.ToJson(data);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "dropCard";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// Points, groups and the isCard flag come from
    /// CalculateCardPointsForSubmission(false,false,true). cardThrow is "openCard" for the discard
    /// pile and "nextcard" for the closed deck; any other CardType leaves it unset.
    /// </summary>
    public void SendCardGetRequest(ServerCardObject cardObject, CardType cardType)
    {
        CardGetData data = new CardGetData();
        data.getcard = cardObject;
        data.userId = ""+GlobalGameManager.USER_ID;
        data.tableId = tableId;
        
       
        SendCardData sendCardRequest = _GamePlayManager.InGameManager.CalculateCardPointsForSubmission(false,false,true);
        data.point = sendCardRequest.point.ToString();
        data.cardGroup = sendCardRequest.cardGroup;
        data.cards = sendCardRequest.cards;
        data.isCard = sendCardRequest.isCard;
        
        if (cardType == CardType.DiscardedCard)
        {
            data.cardThrow = "openCard";
        }
        else if (cardType == CardType.CloseCard)
        {
            data.cardThrow = "nextcard";
        }
        
        string dataToBeSend = JsonMapper.ToJson(data);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "getCard";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    public void SendShowCardRequest(ServerCardObject showCard, string playerAction)
    {
        // Uses the same points calculation as getCard. In this anonymous payload point keeps its
        // numeric type, whereas dropCard and getCard send it as a string.
        SendCardData sendCardRequest = _GamePlayManager.InGameManager.CalculateCardPointsForSubmission(false,false,true);
        
        string dataToBeSend = JsonMapper.ToJson(new
        {
            userId = ""+GlobalGameManager.USER_ID,
            tableId,
            cards = sendCardRequest.cards,
            cardGroup = sendCardRequest.cardGroup,
            point = sendCardRequest.point,
            isCard = sendCardRequest.isCard,
            action = playerAction,
            showCard = showCard
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "showCards";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// Fills the table and user ids on the caller's object, and sets isCard to true only when point
    /// is zero or below: 0 gives true, 15 gives false. The event is dropRound when dropping and
    /// sendShowCards otherwise.
    /// </summary>
    public void SendAllCards(SendCardData sendCardRequest,bool isSendDropEvent)
    {
        sendCardRequest.tableId = tableId;
        sendCardRequest.userId = ""+GlobalGameManager.USER_ID;
        sendCardRequest.isCard = sendCardRequest.point <= 0;
        
        string dataToBeSend = JsonMapper.ToJson(sendCardRequest);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        if (isSendDropEvent)
        {
            req.emitEvent = "dropRound";
        }
        else
        {
            req.emitEvent = "sendShowCards";
        }
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }
    
    /// <summary>
    /// Bot points carry the local user as senderId rather than userId.
    /// </summary>
    public void SendBotCardPoints(BotsCardData sendCardRequest)
    {
        sendCardRequest.tableId = tableId;
        sendCardRequest.senderId = ""+GlobalGameManager.USER_ID;
        
        string dataToBeSend = JsonMapper.ToJson(sendCardRequest);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "getBotPoints";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// ReconnectData serves here and in several other requests as a payload holding only userId and
    /// tableId.
    /// </summary>
    public void SendDiscardedCardDataRequest()
    {
        string dataToBeSend = JsonMapper.ToJson(new ReconnectData()
        {
            userId = ""+GlobalGameManager.USER_ID,
            tableId = tableId
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "getDiscardDetails";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    #endregion

    #region Chat_Events

    /// <summary>
    /// The sender and receiver ids are both sent as strings.
    /// </summary>
    public void SendChatMessage(int receiverId,string title,string desc)
    {
        string dataToBeSend = JsonMapper.ToJson(new SendMessageData()
        {
            from =""+GlobalGameManager.USER_ID,
            to = ""+receiverId,
            title = title,
            desc = desc,
            tableId = tableId
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "sendMessage";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    #endregion

    #region Reconnection_Events
    /// <summary>
    /// The rejoin points are sent as a string, together with the user id and the table id.
    /// </summary>
    public void SendRejoinRequest(int point)
    {
        string dataToBeSend = JsonMapper.ToJson(new RejoinData()
        {
            userId=""+GlobalGameManager.USER_ID,
            tableId = tableId,
            points = ""+point
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "userReJoin";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    #endregion

    #region Play_With_Friends

    /// <summary>
    /// Sends the caller's data as it is; no table or user id is added here.
    /// </summary>
    public void SendPrivateTableJoinRequest(JoinPrivateTableData data)
    {
        string dataToBeSend = JsonMapper.ToJson(data);
        var plainData = Json.Decode(dataToBeSend);
        SocketRequest req = new SocketRequest();
        req.emitEvent = "joinPrivateRoom";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    #endregion
    /// <summary>
    /// Sends only the user and table ids under splitRequest.
    /// </summary>
    public void SendSplitRequest()
    {
        string dataToBeSend = JsonMapper.ToJson(new ReconnectData()
        {
            userId=""+GlobalGameManager.USER_ID,
            tableId = tableId
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "splitRequest";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// Sends only the user and table ids under reMatch.
    /// </summary>
    public void SendReMatchRequest()
    {
        string dataToBeSend = JsonMapper.ToJson(new ReconnectData()
        {
            userId=""+GlobalGameManager.USER_ID,
            tableId = tableId
        });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "reMatch";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    #endregion
        
    /// <summary>
    /// Only one room routine can run at a time. A call made while one is running only logs an
    /// error, and its request is never queued.
    /// </summary>
    public void RequestForRoom(bool isJoiner,string roomCode)
    {
        if (!isRunningSocketStateRoutine)
        {
            StartCoroutine(WaitAndCheckSocketState(isJoiner,roomCode));
        }
        else
        {
            Debug.LogError("Cannot run same coroutine multiple times =  WaitAndCheckSocketState ");
        }
    }
    
    /// <summary>
    /// Checks for an open socket up to 30 times, 2 s apart. When it finds one, it queues a single
    /// room request and stops. After every tenth failed check the manager is rebuilt, at counter
    /// values 10, 20 and 30, so about 18 s, 38 s and 58 s in. If the socket never opens, nothing is
    /// queued.
    /// </summary>
    private IEnumerator WaitAndCheckSocketState(bool isJoiner,string roomCode)
    {
        isRunningSocketStateRoutine = true;

        int counter = 0;
        while (counter < 30)
        {
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                if (isJoiner)
                {
                    // The joiner payload is built by hand around roomCode rather than through a
                    // data class.
                    string dataToBeSend = "{\"tableId\":\""+roomCode+"\"}";
                    var plainData = Json.Decode(dataToBeSend);

                    SocketRequest req = new SocketRequest();
                    req.emitEvent = "getPrivateRoomDetails";
                    req.plainDataToBeSend = null;
                    req.jsonDataToBeSend = plainData;
                    req.requestDataStructure = dataToBeSend;
                    socketRequest.Add(req);
                    break;
                }
                else
                {
                    // The creator path sends the room id, player count, entry fee and user id, all
                    // as strings, under createPrivateRoom.
                    RoomCodeRequestData jData = new RoomCodeRequestData();
                    RoomData roomData = _GamePlayManager.RoomData;
                    jData.roomId = roomData.roomId.ToString();
                    jData.players = roomData.players.ToString();
                    jData.value = roomData.entryFee.ToString();
                    jData.userId = "" + GlobalGameManager.USER_ID;

                    string dataToBeSend = JsonMapper.ToJson(jData);
                    var plainData = Json.Decode(dataToBeSend);

                    SocketRequest req = new SocketRequest();
                    req.emitEvent = "createPrivateRoom";
                    req.plainDataToBeSend = null;
                    req.jsonDataToBeSend = plainData;
                    req.requestDataStructure = dataToBeSend;
                    socketRequest.Add(req);
                    break;
                }
            }
            counter++;

            if (counter % 10 == 0)
            {
                ReConnect();
            }
                
            yield return new WaitForSeconds(2f);
        }

        // The guard is cleared one frame-end after the loop finishes, whether it ended by success
        // or by running out of checks.
        yield return new WaitForEndOfFrame();
        isRunningSocketStateRoutine = false;
    }
    #endregion

    #region Core_Methods
    public SocketState GetSocketState()
    {
        return socketState;
    }

    public void SetSocketState(SocketState state)
    {
        socketState = state;
    }
    /// <summary>
    /// Tells GlobalGameManager to change the table id from GamePlayManager.TableID to the new one,
    /// but only when the new id is non-empty. The round number is always stored.
    /// </summary>
    public void SetTableId(string id, int roundNoToSet)
    {
        tableId = id;

        if (!string.IsNullOrEmpty(id))
        {
            GlobalGameManager.instance.ChangeGameSceneTableId(_GamePlayManager.TableID, id);
        }

        roundNo = roundNoToSet;
    }

    /// <summary>
    /// Offline mode answers with the local offline room id as a string instead of the server table
    /// id.
    /// </summary>
    public string GetTableId()
    {       
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            return ""+_GamePlayManager.InGameManager.roomIdForOffline;
        }
        else
        {
            return tableId;
        }
    }

    /// <summary>
    /// Offline rounds count from the local room data plus one; for example currentRound 0 gives
    /// round 1.
    /// </summary>
    public int GetRoundNo()
    {
        if(GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            return _GamePlayManager.RoomData.currentRound + 1;
        }
        else
        {
            return roundNo;
        }
    }

    /// <summary>
    /// Closes the manager only if it is open. Both queues are always cleared, so pending requests
    /// and unhandled responses are lost. A full reset also stops polling and sets NULL. A reconnect
    /// keeps the polling loops and leaves the state for Connect to set to ReConnecting.
    /// </summary>
    public void ResetConnection(bool isReconnecting=false)
    {
        if (socketManager != null && socketManager.Socket.IsOpen)
        {
            socketManager.Close();
        }

        socketRequest.Clear();
        socketResponse.Clear();

        if (!isReconnecting)
        {
            if(IsInvoking("HandleSocketResponse"))
                CancelInvoke("HandleSocketResponse");

            if(IsInvoking("SendSocketRequest"))
                CancelInvoke("SendSocketRequest");

            SetSocketState(SocketState.NULL);
        }
    }

    private void StartReconnectProcedure()
    {
        if (!isProcedureRunning)
        {
            StartCoroutine(WaitForReconnect());
        }
    }
    
    /// <summary>
    /// Shows the poor-network message, sets ReConnecting and rebuilds the socket, then checks once
    /// a second for up to 30 checks. While closed, the manager is rebuilt whenever counter is a
    /// multiple of five, so at about 1, 6, 11, 16, 21 and 26 s. If still closed at the end, Retry
    /// runs this coroutine again and Cancel returns to the main menu with false. Success logs a
    /// Reconnecting analytics event.
    /// </summary>
    private IEnumerator WaitForReconnect()
    {
        isProcedureRunning = true;
        if(_GamePlayManager.InGameUiManager!=null)
        {
            _GamePlayManager.InGameUiManager.ShowMessage("Poor Network connection, Please check your internet connection", null, "OK");
        }
        _GamePlayManager.InGameUiManager.ShowSocketMessage("ReConnecting");
        SetSocketState(SocketState.ReConnecting);
        ReConnect();
        
        int counter = 0;
        int maxCount = 30;
        int reInitialisationCount = 5;
        while (counter < maxCount)
        {
            yield return new WaitForSeconds(1);
            
            if (socketManager.Socket.IsOpen)
            {
                // Setting counter to maxCount ends the loop once the increment below runs.
                counter = maxCount;
            }
            else
            {
                if (counter % reInitialisationCount == 0)
                {
                    ReConnect();
                }
            }

            counter++;
        }
        
        if (!socketManager.Socket.IsOpen)
        {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SocketMessage);
            _GamePlayManager.InGameUiManager.ShowMessage(
                "ReConnect Attempt failed, please check your network connection",
                () =>
                {
                    StartCoroutine(WaitForReconnect());
                },
                () =>
                {
                    _GamePlayManager.InGameUiManager.GoToMainMenu(false);
                }
                , "Retry", "Cancel");
        }
        else
        {
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Reconnecting, 0);
        }
        isProcedureRunning = false;
    }

    /// <summary>
    /// Skipped while the play-with-friends screen is active. Otherwise it queues userReconnect with
    /// the user and table ids, and the reply comes back as player data that ends ReConnecting.
    /// </summary>
    private void RequestForMatchStatus()
    {
        if(_GamePlayManager.InGameUiManager.IsScreenActive(InGameScreens.PLAY_WITH_FRIENDS))
            return;
        
        ReconnectData data = new ReconnectData();
        data.userId = "" + GlobalGameManager.USER_ID;
        data.tableId = tableId;


        string dataToBeSend = JsonMapper.ToJson(data);
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "userReconnect";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// Checks every 3 s. While Game_Running with no internet, it closes the manager, which is the
    /// same rule OnError applies.
    /// </summary>
    IEnumerator WaitAndCheckInternetConnection()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            if (GetSocketState() == SocketState.Game_Running)
            {
                if (!WebServices.instance.IsInternetAvailable())
                {
                    if (socketManager != null)
                        socketManager.Close();
                }
            }
        }
    }

    /// <summary>
    /// Queues leftFromTable; it is emitted only if the send loop is still running on a later tick.
    /// </summary>
    public void LeaveTable()
    {
        string dataToBeSend = JsonMapper.ToJson(new ReconnectData(){
            userId = ""+GlobalGameManager.USER_ID,
            tableId=tableId
            });
        var plainData = Json.Decode(dataToBeSend);

        SocketRequest req = new SocketRequest();
        req.emitEvent = "leftFromTable";
        req.plainDataToBeSend = null;
        req.jsonDataToBeSend = plainData;
        req.requestDataStructure = dataToBeSend;
        socketRequest.Add(req);
    }

    /// <summary>
    /// Reuses the resume path, so it reconnects only when a table id is set.
    /// </summary>
    public void RefreshGame()
    {
        OnApplicationPause(false);
    }


    /// <summary>
    /// Cancels any pending enable first. true schedules the button to be enabled after 2 s, and
    /// false disables it now and starts the spin after 0.4 s. Example: ReConnecting and then
    /// Game_Running 1 s later enables the button about 3 s after the reconnect began.
    /// </summary>
    private void SetRefreshInteractable(bool isShow)
    {
        if(IsInvoking("TurnOnRefreshInteractable"))
        {
            CancelInvoke("TurnOnRefreshInteractable");
        }

        if (isShow)
        {
            Invoke("TurnOnRefreshInteractable", 2f);
        }
        else
        {
            refreshButton.interactable = isShow;
            
            if(IsInvoking("ShowRefreshTurnAnimation"))
            {
                CancelInvoke("ShowRefreshTurnAnimation");
            }
            Invoke("ShowRefreshTurnAnimation",0.4f);             
        }        
    }

    /// <summary>
    /// Enabling the button also cancels the next spin step.
    /// </summary>
    private void TurnOnRefreshInteractable()
    {
        refreshButton.interactable = true;
        if(IsInvoking("ShowRefreshTurnAnimation"))
        {
            CancelInvoke("ShowRefreshTurnAnimation");
        }
    }

    /// <summary>
    /// Each step turns the button 180 degrees over 0.4 s and schedules the next step while the
    /// button stays disabled. The rotation stops once it is enabled.
    /// </summary>
    private void ShowRefreshTurnAnimation()
    {
        if(!refreshButton.interactable)
        {
            float rotation = refreshButton.transform.eulerAngles.z;
            refreshButton.transform.DORotate(new Vector3(0, 0, 180+rotation),
                0.4f);
            Invoke("ShowRefreshTurnAnimation",0.4f);
        }
    }

    /// <summary>
    /// On resume with a table id set, this always reconnects while keeping the polling loops. A
    /// game that was running or initializing cards is first marked as a previous match. Otherwise
    /// both queues are emptied before Connect.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (tableId != null && tableId != "")
            {
                Debug.LogError("Application Resumed");
                
                if (socketState == SocketState.Game_Running || socketState == SocketState.InitializingCards)
                {
                    GlobalGameManager.instance.TogglePreviousMatchStatus(true);
                    Connect(true);
                }
                else
                {
                    socketResponse.Clear();
                    socketRequest.Clear();
                    Connect(true);
                }
            }
        }
    }
    #endregion
}

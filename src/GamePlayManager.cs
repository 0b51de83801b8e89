/*
 * Acts as the per-table hub: it exposes the table's components and tracks minimized state, table
 * id, room data and a snapshot for saving running games. UserGameDetails gathers snapshots from
 * several tables and merges lists without repeating a table id. Setting TableID starts a coroutine
 * that, after 0.2 seconds, asks GlobalGameManager to store room details once per table id, except
 * for online free rooms. Setting RoomData updates the multi-table toggle and the snapshot's room
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class UserGameDetails
{
    public List<GamePlayManager.SerializableData> runningGames;
    /// <summary>
    /// Each entry is a fresh snapshot from GetSerializableData, so its reconnect flag starts false.
    /// </summary>
    public UserGameDetails(List<GamePlayManager> games)
    {
        runningGames = new List<GamePlayManager.SerializableData>();
        for (int i = 0; i < games.Count; i++)
            runningGames.Add(games[i].GetSerializableData());
    }

    /// <summary>
    /// Ignores a null list. An entry is skipped if its socketTableID matches any entry already
    /// present, including ones added earlier in this same call.
    /// </summary>
    public void AddToRunningGamesList(List<GamePlayManager.SerializableData> list)
    {
        if (list == null)
            return;
        if (runningGames == null)
            runningGames = new List<GamePlayManager.SerializableData>();

        for (int i = 0; i < list.Count; i++)
        {
            // Skips table ids already in the list.
            if (runningGames.Any(o => o.socketTableID == list[i].socketTableID))
                continue;
            else
                runningGames.Add(list[i]);
        }
    }
}

public class GamePlayManager : MonoBehaviour
{
    [Header("Components")]
    [SerializeField] private Canvas? canvas;
    [SerializeField] private InGameManager? _InGameManager;
    [SerializeField] private CardsManager? _CardsManager;
    [SerializeField] private InGameUiManager? _InGameUiManager;
    [SerializeField] private SocketController? _SocketController;
    [SerializeField] private ChatManager? _ChatManager;
    [SerializeField] private AIBrainScript? _AIBrainScript;
    [SerializeField] private ResultScreenManager? _ResultManager;
    private CardSubmissionManager? _CardSubmissionManager;
    [SerializeField] private DragHandller? _DragHandller;
    [SerializeField] private Timer? _Timer;
    [SerializeField] private DiscardedCardHistoryManager? _DiscardedCardHistoryManager;

    public InGameManager? InGameManager
    {
        get {return _InGameManager; }
        set { this._InGameManager = value; }
    }
    public CardsManager? CardsManager
    {
        get { return _CardsManager; }
        set { this. _CardsManager = value; }
    }

    public InGameUiManager? InGameUiManager
    {
        get { return this._InGameUiManager; }
        set { this._InGameUiManager = value; }
    }

    public SocketController? SocketController {
        get { return _SocketController;}
        set { this._SocketController = value;}
    }
    
    public ChatManager? ChatManager
    {
        get {return _ChatManager;}
        set { this. _ChatManager = value;}
    }

    public AIBrainScript? AIBrainScript {
        get { return _AIBrainScript; }
        set { this._AIBrainScript = value; }
    }

    public ResultScreenManager? ResultManager
    {
        get { return _ResultManager; }
        set { this._ResultManager = value; }
    }

    /// <summary>
    /// Not cached: each read looks up the SendCard screen again and returns null if the UI manager,
    /// the screen or the component is missing.
    /// </summary>
    public CardSubmissionManager? CardSubmissionManager
    {
        get{
            if(InGameUiManager == null) return null;
            var cardSubmissionScreen = InGameUiManager.GetScreen(InGameScreens.SendCard);
            if(cardSubmissionScreen != null && cardSubmissionScreen.TryGetComponent<CardSubmissionManager>(out CardSubmissionManager cardSubmissionManager)){
                return  cardSubmissionManager;
            }
            return null;
        }
    }

    public DragHandller? DragHandller{
        get {return _DragHandller; }
        set {_DragHandller = value; }
    }

    public Timer? Timer {
        get {return _Timer; }
        set {_Timer = value; }
    }

    public DiscardedCardHistoryManager? DiscardedCardHistoryManager{
        get {return _DiscardedCardHistoryManager; }
        set {_DiscardedCardHistoryManager = value; }
    }
    
    [SerializeField] private int sceneIndex = 1;
    [SerializeField] private bool _IsMinimized;

    public bool IsMinimized{
        get { return _IsMinimized;}
    }

  

   
    /// <summary>
    /// Guard that limits StoreRoomDetails to one call per table id; it is reset only by the TableID
    /// setter.
    /// </summary>
    [SerializeField] private bool _IsRoomDataStored= false;
    [SerializeField] private string _tableId = "";
    /// <summary>
    /// RoomData must be set before this, because StoreRoomData reads RoomData.gameMode. The guard
    /// is reset only when the new value is valid and different, but the coroutine starts on every
    /// set. Example: setting "A" stores after 0.2 s, and setting "A" again stores nothing.
    /// </summary>
    public string? TableID {
        get { return _tableId; }
        set { 
            if(value.IsValidTableID() && _tableId != value){
                _IsRoomDataStored = false;
            }
            _tableId = value;
            StartCoroutine(StoreRoomData());
        }
    }
    [SerializeField] private RoomData? _RoomData;
    public RoomData? RoomData {
        get { return _RoomData; }
        set
        {
            _RoomData = value;
            // The multi-table toggle is shown only for online rooms that are not free.
            InGameUiManager?.ToggleMultiTable(RoomData!.gameMode == GameMode.ONLINE && !RoomData.isFree);
            // Updates the existing snapshot in place, or creates one with the current TableID.
            if(SerializableTableData != null)
                 SerializableTableData.roomData = value;
            else
                SerializableTableData = new SerializableData(value, TableID);
        }
    }

     [System.Serializable]
    public class SerializableData
    {
    public RoomData? roomData;
    public bool _isReconnecting = false;
    public  string? socketTableID;
    bool isMatchOver = false;
    public SerializableData(RoomData mRoomData, string? mTableID)
        {
            roomData = mRoomData;
            socketTableID = mTableID;
        }


        public bool IsGameOver()
        {
            return isMatchOver;
        }

        public void SetIsGameOver(bool isOver)
        {
            isMatchOver = isOver;
        }
    }


    [SerializeField] private SerializableData? _SerializableDataa;
    public SerializableData? SerializableTableData
    {
        get { return _SerializableDataa; }
        set { _SerializableDataa = value; }
    }

    /// <summary>
    /// Hides the canvas, stops DragHandller input and disables the cards, then reports the table as
    /// not maximized.
    /// </summary>
    public void Minimize(){
        _IsMinimized = true;
        EnableCanvas(false);
        DragHandller!.Minimize(true);
        InGameManager!.EnableAllCards(false);
        GlobalGameManager.instance.TriggerTableMaximizeEvent(TableID,!IsMinimized);
    }        
   
    public void Maximize(){
        // Moves the shared camera onto this table before showing it.
        GlobalGameManager.instance.SetCameraPostion(this.transform.position);
        EnableCanvas(true);
        _IsMinimized = false;
        _DragHandller!.Minimize(false);
        InGameManager!.EnableAllCards(true);
        GlobalGameManager.instance.TriggerTableMaximizeEvent(TableID,!IsMinimized);
    }

    /// <summary>
    /// Skipped for online free rooms. After the wait, validity and the guard are checked again, so
    /// several TableID sets within 0.2 s end in a single store.
    /// </summary>
    IEnumerator StoreRoomData()
    {
        if(RoomData!.gameMode == GameMode.ONLINE && RoomData.isFree)
        {
            yield break;
        }
        yield return new WaitForSeconds(0.2f);
        if(TableID.IsValidTableID() && !_IsRoomDataStored){
            GlobalGameManager.instance.StoreRoomDetails(false);
            _IsRoomDataStored = true;
        }
    }

    private void EnableCanvas(bool isShow = true)
    {
        canvas!.enabled = isShow;
    }

    /// <summary>
    /// Without a snapshot, gives an empty table id and false.
    /// </summary>
    public bool IsReconnecting(out string tableID)
    {
        if(SerializableTableData != null)
        {
            tableID = SerializableTableData.socketTableID;
            return SerializableTableData._isReconnecting;
        }else{
        tableID = "";
        return false;
        }
    }

    public bool IsReconnecting()
    {
        if(SerializableTableData != null)
        {            
            return SerializableTableData._isReconnecting;
        }else{
        return false;
        }
    }

    /// <summary>
    /// Creates the snapshot from RoomData and TableID if none exists yet, so the flag is never
    /// lost.
    /// </summary>
    public void SetIsReconnecting(bool isReconnect)
    {
        if(SerializableTableData != null)
        {   
           SerializableTableData._isReconnecting = isReconnect;          
        }else{
           SerializableTableData = new SerializableData(RoomData!,this.TableID);
           SerializableTableData._isReconnecting = isReconnect;
        }
    }

    public void SetSceneIndex(int index)
    {
        sceneIndex = index;
    }

    public int GetSceneIndex()
    {
        return sceneIndex;
    }

    /// <summary>
    /// Returns a new object, so the current reconnect flag and game-over state are not carried
    /// over.
    /// </summary>
    public SerializableData GetSerializableData()
    {
        return new SerializableData(this.RoomData!,TableID);
    }

    public void PlayCardMoveSound()
    {
        // Card sounds are muted while minimized; ToggleTimerSound is not gated.
        if(IsMinimized)
            return;
        SoundManager.instance.PlayCardMoveSound();
    } 
    
    public void PlayCardDistributeSound()
    {
        if(IsMinimized)
            return;
        SoundManager.instance.PlayCardDistributeSound();
    }

    public void ToggleTimerSound(bool isShow){
        SoundManager.instance.ToggleTimerSound(isShow);
    }
}

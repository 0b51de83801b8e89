/*
 * Finds the player's unfinished games and rejoins them over a separate socket, or leaves one
 * table, then destroys its own GameObject. Init waits for network access and asks the server for
 * progress data, and the running games it lists are queued in listOfRooms. A socket connection is
 * then retried every three seconds until it connects. On connect the queue is worked through one
 * table at a time: each reconnect is emitted and its reply awaited before the next, and successes
 * are collected in availableRooms. The collected list goes to the callback before cleanup. When
 * LeaveTable was called instead, a single leave is emitted, user records are refetched, and the
 * object is destroyed.
 */
using System;
using BestHTTP.JSON;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using LitJson;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TableStatusManager : MonoBehaviour
{
    /// <summary>
    /// Queue of games still to process. Element 0 is always the table whose reconnect reply is
    /// awaited.
    /// </summary>
    [SerializeField] List<GamePlayManager.SerializableData> listOfRooms = new List<GamePlayManager.SerializableData>();
    /// <summary>
    /// Games confirmed as joinable. This list is passed to AvailableRoomsUpdated.
    /// </summary>
    [SerializeField] List<GamePlayManager.SerializableData> availableRooms = new List<GamePlayManager.SerializableData>();

    private SocketManager socketManager;
    /// <summary>
    /// Set by the connect and disconnect handlers. WaitAndConnectSocket keeps retrying while it is
    /// false.
    /// </summary>
    [SerializeField] private bool isConnectedToSocket;


    private System.Action<List<GamePlayManager.SerializableData>> AvailableRoomsUpdated;
    string leaveTableId;
    /// <summary>
    /// Decides whether OnServerConnect rejoins the queued games or leaves leaveTableId.
    /// </summary>
    bool isLeavingTable;

    // Start is called before the first frame update
    void Start()
    {
        leaveTableId = "";
        availableRooms = new List<GamePlayManager.SerializableData>();
        listOfRooms = new List<GamePlayManager.SerializableData>();
    }

    public void Init(System.Action<List<GamePlayManager.SerializableData>> mAvailableRoomsUpdated)
    {
        AvailableRoomsUpdated = mAvailableRoomsUpdated;
        availableRooms = new List<GamePlayManager.SerializableData>();
        isLeavingTable = false;
        StartCoroutine(WaitAndDownloadPendingMatchDetails());
    }

    public void LeaveTable(string tableId)
    {
        leaveTableId = tableId;
        isLeavingTable = true;
        StartCoroutine(WaitAndConnectSocket());
    }

    IEnumerator WaitAndDownloadPendingMatchDetails()
    {
        RequestData<string> requestData = new RequestData<string>(GlobalGameManager.USER_ID + "");

        // Polls once a second until the device has network access, then sends the request a single
        // time.
        while (Application.internetReachability == NetworkReachability.NotReachable)
            yield return new WaitForSeconds(1);

        WebServices.instance.SendRequest(RequestType.GetPlayerProgressData,
            LitJson.JsonMapper.ToJson(requestData), true, true, OnServerRes);
        yield return new WaitForEndOfFrame();
    }

    IEnumerator WaitAndConnectSocket()
    {
        // Each pass builds a fresh SocketManager in Connect. A connection that takes longer than
        // three seconds is closed and replaced by the next attempt.
        while (!isConnectedToSocket)
        {
            Connect();
            yield return new WaitForSeconds(3);
        }
        yield return new WaitForEndOfFrame();
    }

    void Connect()
    {
        if (this.socketManager != null)
        {
            // The previous manager is closed so that only one socket is left open by this object.
            this.socketManager.Close();
        }

        socketManager = null;

        SocketOptions options = new SocketOptions();
        this.socketManager = new SocketManager(new Uri(GameConstants.RUMMY_BASE_URL + "socket.io/"), options);

        this.socketManager.Socket.On(SocketIOEventTypes.Connect, OnServerConnect);
        this.socketManager.Socket.On(SocketIOEventTypes.Disconnect, delegate (Socket socket, Packet packet, object[] args) {
            isConnectedToSocket = false;
        });
        // Replies to the userReconnect emits arrive on this event and are handled by
        // OnReconnected.
        this.socketManager.Socket.On("userReconnectMsg", OnReconnected);

        this.socketManager.Open();
    }


    void OnServerConnect(Socket socket, Packet packet, params object[] args)
    {
        isConnectedToSocket = true;
        if (!isLeavingTable)
        {
            SendReconnectRequest();
        }
        else
        {
            LeaveTable();
        }
    }

    void SendReconnectRequest()
    {
        // The recursion stops here once the queue is empty, handing back whatever was collected.
        if (listOfRooms.Count == 0)
        {
            AvailableRoomsUpdated?.Invoke(availableRooms);
            DisconnectAndDestroy();
            return;
        }

        // Blocked tables are dropped without any emit, and the next table is tried at once.
        if (ActiveTablesManager.IsPresentInBlockedTables(listOfRooms[0].socketTableID))
        {
            //this table contains in active table's continous join cancel list means user want to skip this table for rejoining
            // so continue for the next table
            listOfRooms.RemoveAt(0);
            SendReconnectRequest();
            return;
        }

        // Tables already open in this client count as available without a reconnect emit.
        if (GlobalGameManager.instance.GetActiveTablesList().Contains(listOfRooms[0].socketTableID))
        {
            //already connected skipping user reconnect on socket for this table and adding to available room directly
            availableRooms.Add(listOfRooms[0]);
            listOfRooms.RemoveAt(0);
            SendReconnectRequest();
            return;
        }

        RequestData<int, string> data = new RequestData<int, string>(GlobalGameManager.USER_ID, listOfRooms[0].socketTableID);

        // Data is serialized with LitJson and decoded back into a plain object, which is the form
        // Emit receives.
        object dataObj = Json.Decode(LitJson.JsonMapper.ToJson(data));
        // Nothing more is sent until OnReconnected runs, so each reply pairs with listOfRooms[0].
        socketManager.Socket.Emit("userReconnect", dataObj);
    }

    void LeaveTable()
    {
        ReconnectData data = new ReconnectData()
        {
            userId = GlobalGameManager.USER_ID + "",
            tableId = leaveTableId
        };

        object dataObj = Json.Decode(LitJson.JsonMapper.ToJson(data));

        this.socketManager.Socket.Emit("leftFromTable", dataObj);
        Debug.LogError("requestdeta");
        StartCoroutine(LeaveAndFetchUserDetails());
    }

    void OnReconnected(Socket socket, Packet packet, params object[] args)
    {
        string msg = LitJson.JsonMapper.ToJson(args);
        Debug.LogError(msg);
        // The head is removed whether or not the reply reports success, so a failed table is
        // dropped rather than retried.
        if (listOfRooms.Count > 0)
        {
            if (msg.Contains("Reconnect Success"))
            {
                LitJson.JsonData data = LitJson.JsonMapper.ToObject(msg);
                // isGameOver is set only when the value equals boolean true; any other value sets
                // it false.
                if (data[0].Keys.Contains("isGameOver"))
                {
                    listOfRooms[0].SetIsGameOver(data[0]["isGameOver"].Equals(true));
                }

                availableRooms.Add(listOfRooms[0]);
            }
            listOfRooms.RemoveAt(0);
        }

        if (listOfRooms.Count > 0)
        {
            SendReconnectRequest();
        }
        else
        {
            AvailableRoomsUpdated?.Invoke(availableRooms);
            DisconnectAndDestroy();
        }
    }

    IEnumerator LeaveAndFetchUserDetails()
    {
        // Waits two seconds after the leave emit, then refreshes user records and closes the
        // socket.
        yield return new WaitForSeconds(2f);
        MainMenuController.instance?.FetchUserRecords(false, false);
        DisconnectAndDestroy();
    }

    /// <summary>
    /// this function is used to Diconnect the socket connection of other game tables
    /// </summary>
    void DisconnectAndDestroy()
    {
        if (CloseConnection())
        {
            // With an open socket, destruction follows one second after closing it; with none, the
            // object is destroyed at once.
            Destroy(gameObject,1f);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// This function is used to Close the Socket Connection of the other game tables
    /// </summary>
    /// <returns></returns>
    bool CloseConnection()
    {
        if (this.socketManager != null)
        {
            this.socketManager.Close();
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnServerRes(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        if (string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(serverResponse))
        {
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(serverResponse);

            // Requires status true and a playerProgress string longer than 10 characters; anything
            // else is treated as having no games to rejoin.
            if (data["status"].Equals(true) && data["data"][0]["playerProgress"] != null && data["data"][0]["playerProgress"].ToString().Length > 10)
            {
                string jsonStr = "";

                try
                {
                    // If the conversion throws, the run ends with availableRooms as it stands,
                    // which Init leaves empty.
                    jsonStr = data["data"][0]["playerProgress"].ToString().ConvertToJsonString();
                }
                catch
                {
                    AvailableRoomsUpdated?.Invoke(availableRooms);
                    DisconnectAndDestroy();
                    return;
                }

                LitJson.JsonData playerData = LitJson.JsonMapper.ToObject(jsonStr);
                if (playerData.Keys.Contains("runningGames"))
                {
                    // Without a runningGames key, listOfRooms keeps its earlier contents.
                    listOfRooms = JsonConvert.DeserializeObject<List<GamePlayManager.SerializableData>>(playerData["runningGames"].ToJson());
                }

                if (listOfRooms.Count > 0)
                {
                    StartCoroutine(WaitAndConnectSocket());
                }
                else
                {
                    AvailableRoomsUpdated?.Invoke(availableRooms);
                    DisconnectAndDestroy();
                }
            }
            else
            {
                AvailableRoomsUpdated?.Invoke(availableRooms);
                DisconnectAndDestroy();
            }
        }
        else
        {
            AvailableRoomsUpdated?.Invoke(availableRooms);
            DisconnectAndDestroy();
        }
    }
}

/*
 * Runs the play-with-friends flow for two roles chosen by GlobalGameManager.IsRoomJoiner. A
 * creator asks the socket controller for a new room and is shown the returned code to share. A
 * joiner types a code, has it looked up, and then sees the room's details. OnSocketResponseFound
 * stores the table id and, for a joiner, requests the room list, and OnServerResponseFound picks
 * the matching room and hands it to the global and gameplay managers. The "play" event then sends
 * a join request built from roomData and roomCode, so both must have been filled by the earlier
 * replies.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Newtonsoft.Json;

public class PlayWithFriendsModeManager : MonoBehaviour {
    private GamePlayManager _GamePlayManager;

    public GameObject virtualKeypad;
    public InputField roomCodeInputField;
    public GameObject[] screens;
    public GameObject loadingScreen;

    private string roomCode;
    /// <summary>
    /// Starts as an empty instance so the screens and the play request can read its fields before
    /// any reply. For a creator, Start replaces it with the gameplay manager's RoomData.
    /// </summary>
    private RoomData roomData = new RoomData();
    /// <summary>
    /// Id of the room reported in a joiner's socket reply. OnServerResponseFound uses it to pick
    /// that room out of the GetRoomDetails list.
    /// </summary>
    private int roomId;

    void Start()
    {
        roomId = 0;

        // Requires a ScreenScript on the same GameObject to reach the gameplay manager.
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
        if (GlobalGameManager.IsRoomJoiner)
        {
            ShowScreen(PlayWithFriendsScreen.JoinRoom);
            ToggleLoadingScreen(false);
        }
        else
        {
            roomData = _GamePlayManager.RoomData;
            ToggleLoadingScreen(true);
        
            // Passing false with an empty code asks for a new room, while the submit event passes
            // true with the typed code for a lookup. The loading overlay stays up until the reply
            // is handled.
            _GamePlayManager.SocketController.RequestForRoom(false, "");
        }
        
    }

    public void HandleEvents(string eventName)
    {
        SoundManager.instance.PlayClickSound();
        // Guards against repeated taps. This method sets the lock but never clears it.
        if (_GamePlayManager.InGameUiManager.IsButtonLock())
        {
            Debug.LogError("Button is lock");
            return;
        }

        _GamePlayManager.InGameUiManager.ToggleButtonLock(true);

        switch (eventName)
        {
            case "close":
                _GamePlayManager.InGameUiManager.GoToMainMenu(true);
                break;

            case "share":
                NativeFunctionalityIntegration.SharedInstance.ShareRoomCode(roomCode);
                FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Share_Room_Code);
                break;

            case "play":
                _GamePlayManager.RoomData.isRoomJoiner = GlobalGameManager.IsRoomJoiner;
                Debug.LogError(" _GamePlayManager.RoomData.isRoomJoiner = " + GlobalGameManager.IsRoomJoiner);
                // Only joiners are checked, against the first entry of gamePoints parsed as a
                // float. For example, a fee of 100 with gamePoints[0] of "80" shows the message
                // and returns to the main menu, and a non-numeric string makes float.Parse throw.
                if (GlobalGameManager.IsRoomJoiner && roomData.entryFee > float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
                {
                    _GamePlayManager.InGameUiManager.ShowMessage("You don't have sufficent coins to play this game", () =>
                    {
                        _GamePlayManager.InGameUiManager.GoToMainMenu(true);
                    });
                }
                else
                {
                    // The numeric room fields are sent as strings. tableId comes from roomCode,
                    // which the socket reply overwrites with the server's table id.
                    JoinPrivateTableData joinPrivateTableData = new JoinPrivateTableData();
                    joinPrivateTableData.roomId = roomData.roomId.ToString();
                    joinPrivateTableData.players = roomData.players.ToString();
                    joinPrivateTableData.value = roomData.entryFee.ToString();
                    joinPrivateTableData.userId = "" + GlobalGameManager.USER_ID;
                    joinPrivateTableData.tableId = roomCode;

                    ToggleLoadingScreen(true);
                    // The friends screen is destroyed before the join request is sent, with the
                    // loading overlay already shown.
                    _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.PLAY_WITH_FRIENDS);
                    _GamePlayManager.SocketController.SendPrivateTableJoinRequest(joinPrivateTableData);
                }
                break;

            case "submit":
                // The typed code is kept only until the socket reply replaces roomCode with the
                // server's tableId.
                roomCode = roomCodeInputField.text; 
                if (string.IsNullOrEmpty(roomCode))
                    _GamePlayManager.InGameUiManager.ShowMessage("Please enter room Id");
                else
                {
                    _GamePlayManager.SocketController.RequestForRoom(true, roomCode);
                    ToggleLoadingScreen(true);
                }
                break;
            default:
                Debug.LogError("unhandled event name found = " + eventName);
                break;
        }
    }

    /// <summary>
    /// Screens are indexed by the enum's value, so the array order must match
    /// PlayWithFriendsScreen. All screens are hidden, one is shown, and its labels are filled by
    /// finding children at fixed paths.
    /// </summary>
    private void ShowScreen(PlayWithFriendsScreen screenName)
    {
        for (int i = 0; i < screens.Length; i++)
        {
            screens[i].SetActive(false);
        }

        screens[(int)screenName].SetActive(true);

        switch (screenName)
        {
            case PlayWithFriendsScreen.RoomCode:
                var roomCodeScreen = screens[(int)screenName];
                roomCodeScreen.transform.Find("RoomCode/Text").GetComponent<Text>().text = roomCode;
                string heading = "";
                // Builds the heading from the game type. For example, POOL with gameOrPoint 101
                // gives "POOL-101", DEAL with 2 gives "DEAL 2", and POINT ignores gameOrPoint.
                switch (roomData.gameTypeEnum)
                {
                    case GameType.DEAL:
                        heading = "DEAL " + roomData.gameOrPoint;
                        break;
                    case GameType.POOL:
                        heading = "POOL-" + roomData.gameOrPoint;
                        break;
                    case GameType.POINT:
                        heading = "POINT";
                        break;
                    default:
                        heading = "UNKNOWN";
                        Debug.LogError("UNKNOWN game type found  = " + roomData.gameTypeEnum);
                        break;
                }
                roomCodeScreen.transform.Find("Heading").GetComponent<Text>().text = heading;
                roomCodeScreen.transform.Find("Players").GetComponent<Text>().text = "Players : " + roomData.players;
                roomCodeScreen.transform.Find("Entry").GetComponent<Text>().text = "Entry Fee : " + roomData.entryFee;
                break;
            case PlayWithFriendsScreen.RoomDetails:
                var roomDetailsScreen = screens[(int)screenName];
                string gameType = "";
                switch (roomData.gameTypeEnum)
                {
                    case GameType.DEAL:
                        gameType = "DEAL " + roomData.gameOrPoint;
                        break;
                    case GameType.POOL:
                        gameType = "POOL-" + roomData.gameOrPoint;
                        break;
                    case GameType.POINT:
                        gameType = "POINT";
                        break;
                    default:
                        gameType = "UNKNOWN";
                        Debug.LogError("UNKNOWN game type found  = " + roomData.gameTypeEnum);
                        break;
                }
                roomDetailsScreen.transform.Find("Heading").GetComponent<Text>().text = gameType;
                roomDetailsScreen.transform.Find("Players").GetComponent<Text>().text = "Players : " + roomData.players;
                roomDetailsScreen.transform.Find("Entry").GetComponent<Text>().text = "Entry Fee : " + roomData.entryFee;
                break;
            case PlayWithFriendsScreen.JoinRoom:
                break;
            default:
                Debug.LogError("unhandled screen name found = " + screenName);
                break;
        }
    }

    private bool IsScreenActive(PlayWithFriendsScreen screenName)
    {
        return screens[(int)screenName].activeInHierarchy;
    }

    /// <summary>
    /// Returns the index of the first active screen cast to the enum. If none is active, it logs an
    /// error and falls back to RoomCode.
    /// </summary>
    private PlayWithFriendsScreen GetActiveScreen()
    {
        for (int i = 0; i < screens.Length; i++)
        {
            if (screens[i].activeInHierarchy == true)
                return (PlayWithFriendsScreen)i;
        }

        Debug.LogError("No Active Screen Found in PlayWithFriendsManager");
        return PlayWithFriendsScreen.RoomCode;
    }

    private void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
    }
   
    #region SOCKET_RESPONSE

    public void OnSocketResponseFound(string serverResponse)
    {
        // The reply is read as an array whose first element carries success, tableId, roomId and
        // message. A success value of 1 means the request worked.
        JsonData response = JsonMapper.ToObject(serverResponse);
        Debug.LogError(serverResponse);
        if (int.Parse(response[0]["success"].ToString()) == 1)
        {
            roomCode = response[0]["tableId"].ToString();
            Debug.Log("Room Code : " + roomCode);
            _GamePlayManager.SocketController.SetTableId(roomCode,1);
            Debug.Log("SetTableId: " + roomCode);
            // A creator is shown the code straight away. A joiner must still fetch the room's
            // details, so the loading overlay stays up until OnServerResponseFound hides it.
            if (GlobalGameManager.IsRoomJoiner)
            {
                roomId = int.Parse(response[0]["roomId"].ToString());
                // Sends an empty JSON object as the body and routes the reply to
                // OnServerResponseFound.
                WebServices.instance.SendRequest(RequestType.GetRoomDetails, JsonMapper.ToJson(new { }), true, true, OnServerResponseFound);
            }
            else
            {
                ToggleLoadingScreen(false);
                ShowScreen(PlayWithFriendsScreen.RoomCode);
            }
        }
        else
        {
            _GamePlayManager.InGameUiManager.ShowMessage(response[0]["message"].ToString());
            ToggleLoadingScreen(false);
        }
    }

    #endregion


    #region SERVER_RESPONSE

    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        Debug.Log("Enter in OnServerResponseFound ");
        // Hiding the overlay first leaves it hidden on every path, including the early error
        // return.
        ToggleLoadingScreen(false);

        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            _GamePlayManager.InGameUiManager.ShowMessage(errorMessage);
            return;
        }
       
        if (requestCode == RequestType.GetRoomDetails)
        {
            
            // Replies of zero or one character are ignored, and no screen changes.
            if (serverResponse.Length>1)
            {
                JsonData Jsonresponse = JsonMapper.ToObject(serverResponse);
                // The userObject field is written back to JSON with LitJson and then deserialized
                // with Newtonsoft into RoomData objects.
                List<RoomData> rawRoomData = JsonConvert.DeserializeObject< List<RoomData>>(Jsonresponse["userObject"].ToJson());
                Debug.LogError(JsonConvert.SerializeObject(rawRoomData));
                // FirstOrDefault yields null when no room has the joiner's roomId, and in that
                // case no screen is shown.
                roomData = rawRoomData.Where(o => o.roomId == roomId).FirstOrDefault();
               
                if(roomData!=null)
                {
                    Debug.LogError("Room found = " + JsonConvert.SerializeObject(roomData));
                    // The mode is set before the same instance is handed to the global manager,
                    // the gameplay manager and the serializable table data, so all of them see
                    // PLAY_WITH_FRIENDS.
                    roomData.gameMode = GameMode.PLAY_WITH_FRIENDS;
                    GlobalGameManager.instance.SetRoomData(roomData);
                    _GamePlayManager.RoomData = roomData;
                    _GamePlayManager.SerializableTableData.roomData = roomData;
                    ShowScreen(PlayWithFriendsScreen.RoomDetails);
                }
            }
         
          
        }
        else
        {
            Debug.LogError("Something went wrong request code is different = " + requestCode);
        }
    }


    #endregion

    #region VIRTUAL_KEY_BOARD

    public void ShowVirtualKeyboard(bool isShow)
    {
        virtualKeypad.SetActive(isShow);
        if (isShow)
            virtualKeypad.GetComponent<VirtualNumPad>().Init(VirtualKeyboardType.Amount, "Enter room code", OnKeypadValueRecieve, 999999);
    }

    public void OnKeypadValueRecieve(string value)
    {
        roomCodeInputField.text = value;
    }

    #endregion
}

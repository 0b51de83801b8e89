/*
 * Fills the table info panel once in Start, using the GamePlayManager taken from the ScreenScript
 * on the same object. It shows the mode label, the variant heading, the table and game ids, the
 * drop points and the turn time. Offline games get random ids and a fixed turn time of 45. Online
 * games use the room id, the socket table id and TURN_TIMER. The back button sends the Info UI
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfoUiManager : MonoBehaviour
{
    public Text? gameType;
    public Text? tableId;
    public Text? gameId;
    public Text? turnTime;
    public Text? dropPoints;
    public Text? gameVarient;
    public GameObject? DropPointsRow;
    private GamePlayManager? _GamePlayManager;

    private void Start()
    {
        this._GamePlayManager = this.GetComponent<ScreenScript>()!.GetGamePlayManager();
        var roomData = _GamePlayManager!.RoomData;
        // The drop-points row is hidden for DEAL games.
        DropPointsRow!.SetActive(!(roomData!.gameTypeEnum == GameType.DEAL));
        // Any mode not listed here, online included, falls through to "Cash Game".
        switch (GlobalGameManager.instance.GetGameMode())
        {
            case GameMode.OFFLINE:
                {

                    gameType!.text = "Practice";
                    break;
                }
            case GameMode.PLAY_WITH_FRIENDS:
                {
                    gameType!.text = "Private Table";
                    break;
                }
            case GameMode.TOURNAMENT:
                {
                    gameType!.text = "Tournament";
                    break;
                }
            default:
                {
                    gameType!.text = "Cash Game";
                    break;
                }

        }

        gameVarient!.text = Utility.GetHeading(this._GamePlayManager);

        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {            
            // Random.Range with ints excludes the upper bound, so the shown ids run from 1000 to
            // 9998.
            tableId!.text = "" + Random.Range(1000,9999);
            gameId!.text = "" + Random.Range(1000,9999);            
            dropPoints!.text = "First : " + roomData.firstDropPoint + " Mid : " + roomData.middleDropPoint +" Full : "  + GameConstants.MAX_CARDS_POINT;
            if(roomData.gameTypeEnum == GameType.POINTS){
                // Points games append a value to the heading: " 1" offline, and the room's
                // gameOrPoint online.
                gameVarient.text += " 1";
            }
            turnTime!.text = "45";
        }else{
            tableId!.text = "" + roomData.roomId;
            gameId!.text = "" + _GamePlayManager.SocketController.GetTableId();
            dropPoints!.text =  "First : " + roomData.firstDropPoint + " Mid : " + roomData.middleDropPoint +" Full : "  + GameConstants.MAX_CARDS_POINT ;
            turnTime!.text = "" + GameConstants.TURN_TIMER;
            if(roomData.gameTypeEnum == GameType.POINTS){
                gameVarient.text += " "+ roomData.gameOrPoint;
            }
        }


    }

    public void OnClickOnBack()
    {
        this._GamePlayManager!.InGameUiManager!.HandleUiEvents(InGameUiEvents.Info);
    }

   
}

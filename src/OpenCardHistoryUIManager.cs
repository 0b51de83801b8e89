/*
 * Builds a panel that lists each player's discarded cards, either from local game state in offline
 * mode or from a server reply otherwise. Start picks the path by game mode. The online path shows
 * a loader, sends a socket request and schedules OnTimeOver after five seconds.
 * OnServerResponseFound cancels that pending timer and builds rows from the JSON. Both builders
 * clear old rows first, look players up by user id, and skip ids with no player object, logging
 * them. The game manager comes from the ScreenScript component on the same GameObject.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class OpenCardHistoryUIManager : MonoBehaviour
{
    //Declareation Sector
    GamePlayManager _GamePlayManager;
    /// <summary>
    /// Assigned in Awake, so it refers to the last instance that awoke.
    /// </summary>
    public static OpenCardHistoryUIManager instance;
    public Button closeButton; //! close button on side
    public GameObject playerRecordsPrefab; //! It will hold player records
    public GameObject cardsRecordPrefab; //! Card data holder 

    public GameObject loadingScreen;//! Loading screen
    public Transform playerRecordsParentTransform; //! It will hold all player records prefab


    public Text messageField; //! error message field

    /// <summary>
    /// Seconds RequestForData waits for a reply before OnTimeOver replaces the loader with an error
    /// message.
    /// </summary>
    private const float MAX_WAITING_TIME_FOR_RESPONSE = 5f;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Needs a ScreenScript component on the same GameObject, and every later method relies on
        // this field.
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
        messageField.gameObject.SetActive(false);
        // Offline play already holds the history locally, so no server round trip or timeout is
        // started.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            ShowCardHistory();
        }
        else
        {
            RequestForData();
        }
    }
    /// <summary>
    /// This method is used to show card history
    /// </summary>
    public void ShowCardHistory()
    {
        ToggleLoadingScreen(false);
        // Removes rows from an earlier call, so calling this again does not duplicate player
        // entries.
        DestroyAllChild(playerRecordsParentTransform);
        DiscardedCardHistoryData historyData =  _GamePlayManager.DiscardedCardHistoryManager.GetDiscardedCardHistoryData();
        for (int i =0;i< historyData.playerDiscardedCardHistory.Count; i++)
        {
            // GetPlayerObject can return null for an id, and such entries are skipped by the else
            // branch.
            Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(historyData.playerDiscardedCardHistory[i].userId);
            if (playerObject != null)
            {
                GameObject playerRecordsObject = Instantiate(playerRecordsPrefab, playerRecordsParentTransform);
                if (playerObject.GetPlayerData().profileTexture != null)
                {
                    // The texture is only replaced when one exists, so otherwise the photo from
                    // the prefab stays.
                    playerRecordsObject.transform.Find("Profile/Photo").gameObject.GetComponent<RawImage>().texture = playerObject.GetPlayerData().profileTexture;
                }
                playerRecordsObject.transform.Find("Name").gameObject.GetComponent<Text>().text = playerObject.GetPlayerData().userName;
                // Paths are relative to the row prefab, so renaming its children breaks these
                // lookups.
                Transform cardContentField = playerRecordsObject.transform.Find("ScrollRect/Cards");
                DestroyAllChild(cardContentField);
                Debug.LogError(playerObject.GetPlayerData().userId + " : " + historyData.playerDiscardedCardHistory[i].cards.Count);
                for (int j = 0; j < historyData.playerDiscardedCardHistory[i].cards.Count; j++)
                {
                    GameObject newCardObject = Instantiate(cardsRecordPrefab, cardContentField);
                    newCardObject.GetComponent<Image>().sprite = historyData.playerDiscardedCardHistory[i].cards[j].cardsSprite;

                    // Discarded cards get the shared tint, and the rest keep the prefab's default
                    // colour.
                    if (historyData.playerDiscardedCardHistory[i].cards[j].isDiscarded ==true)
                    {
                        newCardObject.GetComponent<Image>().color = _GamePlayManager.CardsManager.discardedCardColor;
                    }
                }
            }
            else
            {
                Debug.LogError("Null Reference exception found player not available with id = " + historyData.playerDiscardedCardHistory[i].userId);
            }
        }
    }

    /// <summary>
    /// This method is used to destroy all the child of a object
    /// </summary>
    /// <param name="transformObject"></param>
    private void DestroyAllChild(Transform transformObject)
    {
        // Destroy defers removal to the end of the frame, so childCount does not shrink during the
        // loop and every child is reached.
        for (int i = 0; i < transformObject.childCount; i++)
        {
            Destroy(transformObject.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// This method is used to close panel
    /// </summary>
    public void ClosePanel()
    {
        // The button is disabled first, so repeated clicks cannot request the destroy again while
        // the screen closes.
        closeButton.interactable = false;
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory, false);
    }

    /// <summary>
    /// This method is used to Request the data from server
    /// </summary>
    public void RequestForData()
    {
        messageField.gameObject.SetActive(false);
        ToggleLoadingScreen(true);
        _GamePlayManager.SocketController.SendDiscardedCardDataRequest();
        // Invoke finds the method by its name string, so renaming OnTimeOver silently stops the
        // timeout from firing.
        this.Invoke("OnTimeOver", MAX_WAITING_TIME_FOR_RESPONSE);
    }

    /// <summary>
    /// This method is used to call when time over 
    /// </summary>
    public void OnTimeOver()
    {
        Debug.Log("Time is over");
        // Shows the message and hides the loader, so the user is not left waiting on the spinner.
        ShowErrorMessage("Response not found");
    }

    /// <summary>
    /// This method is used to show error message on loading screen
    /// </summary>
    /// <param name="messageToShow"></param>
    public void ShowErrorMessage(string messageToShow)
    {
        messageField.gameObject.SetActive(true);
        messageField.text = messageToShow;
        ToggleLoadingScreen(false);
    }

    /// <summary>
    /// This method is used to toggle loader
    /// </summary>
    /// <param name="isShow"></param>
    private void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
    }

    /// <summary>
    /// This method will call when we get response from server and create panel
    /// </summary>
    /// <param name="serverResponse"></param>
    public void OnServerResponseFound(string serverResponse)
    {
        ToggleLoadingScreen(false);
        messageField.gameObject.SetActive(false);
        // Cancelling stops a pending timer from showing an error over rows that already arrived;
        // CancelInvoke removes every pending call with this name.
        if (IsInvoking("OnTimeOver"))
        {
            CancelInvoke("OnTimeOver");
        }
        
        // Expects element 0 to be a list of player entries, each with userId and an allDisCards
        // list whose cards carry isRemove.
        JsonData jsonData = JsonMapper.ToObject(serverResponse);
        DestroyAllChild(playerRecordsParentTransform);       
        for (int i = 0; i < jsonData[0].Count; i++)
        {
            // userId goes through ToString and int.Parse, so both numeric and quoted values work,
            // but a non-numeric value throws and stops the remaining rows from being built.
            Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(int.Parse(jsonData[0][i]["userId"].ToString()));
            if (playerObject != null)
            {
                GameObject playerRecordsObject = Instantiate(playerRecordsPrefab, playerRecordsParentTransform);
                if (playerObject.GetPlayerData().profileTexture != null)
                {
                    playerRecordsObject.transform.Find("Profile/Photo").gameObject.GetComponent<RawImage>().texture = playerObject.GetPlayerData().profileTexture;
                }
                playerRecordsObject.transform.Find("Name").gameObject.GetComponent<Text>().text = playerObject.GetPlayerData().userName;
                Transform cardContentField = playerRecordsObject.transform.Find("ScrollRect/Cards");                
                DestroyAllChild(cardContentField);                 
                for (int j = 0; j < jsonData[0][i]["allDisCards"].Count; j++)
                {                    
                    GameObject newCardObject = Instantiate(cardsRecordPrefab, cardContentField);                    
                    // CardData is built from the card's own JSON object and supplies the sprite
                    // shown.
                    CardData cardData = new CardData(jsonData[0][i]["allDisCards"][j]);
                    Image cardImage = newCardObject.GetComponent<Image>();
                    cardImage.sprite = cardData.cardsSprite;
                    // A substring test is used, so any isRemove text containing "Yes" marks the
                    // card as removed and tints it.
                    if (jsonData[0][i]["allDisCards"][j]["isRemove"].ToString().Contains("Yes"))
                    {
                        cardImage.color = _GamePlayManager.CardsManager.discardedCardColor;
                    }
                }                
            }
            else
            {
                Debug.LogError("Null Reference exception found player not available with id = " + jsonData[0][i]["userId"]);
            }
        }
    }



}

/*
 * A screen that lists players as tabs and shows the cards the selected player discarded during the
 * round. In offline mode it builds the view from the local DiscardedCardHistoryManager data;
 * online it requests the data over the socket and waits for OnServerResponseFound, closing with a
 * timeout message if nothing arrives in time. Both paths create one tab and one card holder per
 * known player, each named with the user id, and ShowUserCards switches between them by comparing
 * those names. Discards that are flagged as taken are tinted, and joker cards show their marker.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class DeckHistory : MonoBehaviour
{
    GamePlayManager _GamePlayManager;

    [Header("Player...")]
    public Transform playerContainer;
    public GameObject playerPrefab;

    public Sprite selectSprite;
    public Sprite deselectSprite;

    [Header("Cards...")]
    public Transform cardsContainer;
    public GameObject cardsPrefab;
    public GameObject cardHolderPrefab;

    /// <summary>
    /// Awake sets this to the newest instance, so the static reference points to the panel opened
    /// most recently.
    /// </summary>
    public static DeckHistory instance;

	/// <summary>
	/// Seconds to wait for the server before OnTimeOver closes the panel.
	/// </summary>
	const float MAX_WAITING_TIME_FOR_RESPONSE = 5f;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();

        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            ShowCardHistory();
            return;
        }
        RequestForData();
    }

    /// <summary>
    /// Tabs and holders are named with the user id as a string, so matching is exact string
    /// equality. Only the matching holder stays active and only its tab gets the selected sprite.
    /// </summary>
    void ShowUserCards(string userId)
    {
        for (int i = 0; i < cardsContainer.childCount; i++)
        {
            cardsContainer.GetChild(i).gameObject.SetActive(cardsContainer.GetChild(i).name == userId);
        }

        for (int i = 0; i < playerContainer.childCount; i++)
        {
            playerContainer.GetChild(i).GetComponent<Image>().sprite = playerContainer.GetChild(i).name == userId ? selectSprite : deselectSprite;
        }
    }

    public void ShowCardHistory()
    {
        DiscardedCardHistoryData discardedCardHistoryData = _GamePlayManager.DiscardedCardHistoryManager.GetDiscardedCardHistoryData();

        for (int i = 0; i < discardedCardHistoryData.playerDiscardedCardHistory.Count; i++)
        {
            Player player = _GamePlayManager.InGameManager.GetPlayerObject(discardedCardHistoryData.playerDiscardedCardHistory[i].userId);

            if (player != null)
            {
                Transform holder = Instantiate(playerPrefab, playerContainer).transform;
               
                string userID = "" + player.GetPlayerData().userId;

                holder.name = userID;
                holder.Find("Text").GetComponent<Text>().text = player.GetPlayerData().userName;
                // userID is a new local variable on each iteration, so every button's lambda keeps
                // its own id.
                holder.GetComponent<Button>().onClick.AddListener(() => { ShowUserCards(userID); });
                
                holder = null;
                holder = Instantiate(cardHolderPrefab, cardsContainer).transform;
                holder.name = userID;

                Debug.LogError(discardedCardHistoryData.playerDiscardedCardHistory[i].cards.Count);

                for (int j = 0; j < discardedCardHistoryData.playerDiscardedCardHistory[i].cards.Count; j++)
                {
                    GameObject go = Instantiate(cardsPrefab, holder);
                    // Each card is moved to the front of its holder, so the newest discard comes
                    // first in layout order.
                    go.transform.SetAsFirstSibling();
                    Debug.LogError(go.name, go);
                    Image cardImage = go.GetComponent<Image>();
                    cardImage.sprite = discardedCardHistoryData.playerDiscardedCardHistory[i].cards[j].cardsSprite;

                    // The history manager sets isDiscarded when a card is taken back from the
                    // discard pile.
                    if (discardedCardHistoryData.playerDiscardedCardHistory[i].cards[j].isDiscarded == true)
                    {
                        cardImage.color = _GamePlayManager.CardsManager.discardedCardColor;
                    }

                    Transform joker = go.transform.Find("Joker");
                    if (joker != null)
                    {
                        joker.gameObject.SetActive(_GamePlayManager.CardsManager.IsJokerCard(discardedCardHistoryData.playerDiscardedCardHistory[i].cards[j]));
                    }
                }
            }
            else
            {
                Debug.LogError("Null Reference exception found player not available with id = " + discardedCardHistoryData.playerDiscardedCardHistory[i].userId);
            }
        }

        if (discardedCardHistoryData.playerDiscardedCardHistory.Count > 0)
        {
            // The first player in the history is selected by default.
            ShowUserCards("" + discardedCardHistoryData.playerDiscardedCardHistory[0].userId);
        }
    }

	public void RequestForData()
	{
		_GamePlayManager.SocketController.SendDiscardedCardDataRequest();
		// OnTimeOver is invoked by its name string. OnServerResponseFound cancels it if the
		// response arrives first.
		Invoke("OnTimeOver", MAX_WAITING_TIME_FOR_RESPONSE);
	}

    public void OnTimeOver()
    {
        Debug.Log("Time is over");
        _GamePlayManager.InGameUiManager.ShowInGameMessage("Response not found", () => { }, "Request Timeout", "OK");
        ClosePanel();
    }

	public void OnServerResponseFound(string serverResponse)
	{
		// The timeout is cancelled first so a late OnTimeOver cannot close a panel that already
		// has data.
		if (IsInvoking("OnTimeOver")) { CancelInvoke("OnTimeOver"); }

        JsonData jsonData = JsonMapper.ToObject(serverResponse);

        // Expects jsonData[0] to be an array of players, each with userId and allDisCards. Every
        // card entry also needs an isRemove field.
        for (int i = 0; i < jsonData[0].Count; i++)
        {
            Player player = _GamePlayManager.InGameManager.GetPlayerObject(int.Parse(jsonData[0][i]["userId"].ToString()));

            if (player != null)
            {
                Transform holder = Instantiate(playerPrefab, playerContainer).transform;

                string userID = "" + player.GetPlayerData().userId;

                holder.name = userID;
                holder.Find("Text").GetComponent<Text>().text = player.GetPlayerData().userName + userID;
                holder.GetComponent<Button>().onClick.AddListener(() => { ShowUserCards(userID); });
                
                holder = null;

                holder = Instantiate(cardHolderPrefab, cardsContainer).transform;
                holder.name = userID;
    
                for (int j = 0; j < jsonData[0][i]["allDisCards"].Count; j++)
                {
                    GameObject go = Instantiate(cardsPrefab, holder);
                    CardData currentCard = new CardData(jsonData[0][i]["allDisCards"][j]);
                    Image cardImage = go.GetComponent<Image>();
                    cardImage.sprite = currentCard.cardsSprite;

                    // Any isRemove text that contains Yes tints the card with the discarded
                    // colour.
                    if (jsonData[0][i]["allDisCards"][j]["isRemove"].ToString().Contains("Yes"))
                    {
                        cardImage.color = _GamePlayManager.CardsManager.discardedCardColor;
                    }

                    Transform joker = go.transform.Find("Joker");
                    if (joker != null)
                    {
                        joker.gameObject.SetActive(_GamePlayManager.CardsManager.IsJokerCard(currentCard));
                    }
                }
            }
            else
            {
                Debug.LogError("Null Reference exception found player not available with id = " + jsonData[0][i]["userId"]);
            }
        }
        if (jsonData[0].Count > 0)
        {
            // The first player in the response is selected by default.
            ShowUserCards(jsonData[0][0]["userId"].ToString());
        }
	}

	public void ClosePanel()
	{
		_GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory , false);
	}
}

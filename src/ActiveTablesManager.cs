/*
 * Keeps the list of the player's unfinished tables and shows it as a popup of buttons.
 * FetchActiveTables asks GlobalGameManager for the tables, and its callback UpdateActiveTablesList
 * stores a copy, raises ActiveTablesUpdate_Event, rebuilds one prefab item per table and refreshes
 * the balance. Each item is named by its socket table ID so that the turn-timer handler can find
 * it later and fill its timer image. Clicking an item switches to that table's game scene.
 * ToggleCurrentGamePopUp chooses between this list and a short animated no-game notice. A static
 * blocked-table list is kept apart from the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ActiveTablesManager : MonoBehaviour
{
    public delegate void ActiveTablesUpdate(List<GamePlayManager.SerializableData> activeTables);

    public static event ActiveTablesUpdate ActiveTablesUpdate_Event;

    public static ActiveTablesManager Instance;

    [SerializeField]
    private GameObject activeTablePrefab;

    [SerializeField]
    private GameObject noGameObject;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private List<GamePlayManager.SerializableData> activeTables = new();

    [SerializeField]
    private Animator activeGameAnimation;

    private bool isShowingNoGameScreenAnimation;

    /// <summary>
    /// Static, so it is shared by every caller and is not tied to one manager instance.
    /// </summary>
    private static List<string> BlockedTables = new();

    public static void AddToBlockedTables(string tableID)
    {
        if (BlockedTables == null) BlockedTables = new();

        // Duplicates are ignored, so each ID is stored at most once.
        if (BlockedTables.Contains(tableID)) return;

        BlockedTables.Add(tableID);
    }

    public static bool IsPresentInBlockedTables(string tableID)
    {
        if (BlockedTables == null) return false;

        return BlockedTables.Contains(tableID);
    }

    void Awake()
    {
        // Other classes reach the manager through this static field, and the last instance to wake
        // replaces it.
        Instance = this;
    }

    void Start()
    {
        // The event is static, so the matching unsubscribe in OnDestroy is needed or the event
        // would keep calling a destroyed manager.
        GlobalGameManager.PlayerTurnTimer_Event += PlayerTurnTimerFound;
        activeTables = new();
    }

    private void OnDestroy()
    {
        GlobalGameManager.PlayerTurnTimer_Event -= PlayerTurnTimerFound;
    }

    public void FetchActiveTables()
    {
        GlobalGameManager.instance.GetPreviousGamesStatus(UpdateActiveTablesList);
    }

    void UpdateActiveTablesList(List<GamePlayManager.SerializableData> mList)
    {
        // Copies the list so later changes to the caller's list don't alter the stored one; the
        // elements themselves are shared.
        activeTables = new List<GamePlayManager.SerializableData>(mList);
        Debug.Log("Total Active tables found = " + activeTables.Count);

        // Listeners get the new list before the UI is rebuilt from it.
        ActiveTablesUpdate_Event?.Invoke(activeTables);

        UpdateTablesInUI();

        MainMenuController.instance.RefreshBalance();
    }

    void UpdateTablesInUI()
    {
        // These are the tables GlobalGameManager currently knows about, matched below by socket
        // table ID through the Contains extension.
        var reconnectingList = GlobalGameManager.instance.GetActiveTablesList();

        ToggleRuningGame(activeTables.Count != 0);

        // Old items are destroyed before new ones are added, but Destroy takes effect at the end
        // of the frame, so both sets exist until then.
        container.EmptyContainer();

        if (activeTables.Count == 0)
        {
            container.gameObject.SetActive(false);
        }

        for (int i = 0; i < activeTables.Count; i++)
        {
            GamePlayManager.SerializableData table = activeTables[i];
            Transform item = Instantiate(activeTablePrefab, container).transform;

            // PlayerTurnTimerFound uses this name as the key to find the item.
            item.name = table.socketTableID;
            item.Find("Name").GetComponent<Text>().text = Utility.GetHeading(table.roomData);
            // The timer starts empty until a turn-timer event for this table arrives.
            item.Find("Timer").GetComponent<Image>().fillAmount = 0;

            if (!reconnectingList.Contains(table.socketTableID))
            {
                table._isReconnecting = true;
            }

            // table is declared inside the loop, so each listener captures its own table.
            item.GetComponent<Button>().onClick.AddListener(() => GlobalGameManager.instance.ChangeGameScene(
                                      table.socketTableID,
                                      true,
                                      table));
        }
    }

    public void ToggleRuningGame(bool isShow)
    {
        // When hidden, the animator is stopped and the scale is reset, so the indicator doesn't
        // stay at whatever scale the animation left.
        activeGameAnimation.enabled = isShow;
        if (!isShow)
        {
            activeGameAnimation.gameObject.transform.localScale = Vector3.one;
        }
    }

    private void PlayerTurnTimerFound(string tableID, int userId, int time)
    {
        // Only the local player's turns drive the timers.
        if (userId != GlobalGameManager.USER_ID) return;

        for (int i = 0; i < container.childCount; i++)
        {
            Transform child = container.GetChild(i);
            if (child.name == tableID)
            {
                // The float cast avoids integer division, which would give 0 for every time below
                // TURN_TIMER; for example, half the turn time left gives a fill of 0.5.
                child.Find("Timer").GetComponent<Image>().fillAmount = (float)time / GameConstants.TURN_TIMER;
            }
        }
    }

    public void ToggleCurrentGamePopUp(bool isShow)
    {
        // Either source counts, so a table known to GlobalGameManager but not yet fetched still
        // opens the list.
        bool isGamesAvailable = GlobalGameManager.instance.GetActiveTablesList().Count != 0 || activeTables.Count != 0;

        if (isShow)
        {
            if (isGamesAvailable)
            {
                container.gameObject.SetActive(true);
                FetchActiveTables();

                return;
            }
            else if (!isShowingNoGameScreenAnimation)
            {
                // The flag stops repeated calls during the notice from starting overlapping
                // coroutines.
                StartCoroutine(WaitAndShowNoGameScreen());
                return;
            }
        }
        else
        {
            container.gameObject.SetActive(false);
            noGameObject.SetActive(false);
        }
    }

    IEnumerator WaitAndShowNoGameScreen()
    {
        // Scales the notice in from zero over 0.3 s, holds it about 2 s, and scales it out. It
        // then restores the original scale and hides it, so the next run starts from the same
        // size; the flag is cleared only at the end.
        isShowingNoGameScreenAnimation = true;
        Vector3 objectScale = noGameObject.transform.localScale;
        noGameObject.transform.localScale = Vector3.zero;
        noGameObject.SetActive(true);
        noGameObject.transform.DOScale(objectScale, 0.3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(2);
        noGameObject.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.5f);
        noGameObject.transform.localScale = objectScale;
        noGameObject.SetActive(false);
        isShowingNoGameScreenAnimation = false;
    }

    public bool IsRunningGameAvailable() => activeTables.Count > 0;

    public bool CanAddMoreTable()
    {
        // Compares against the last fetched list, not a live count.
        return activeTables.Count < GameConstants.MAX_CONCURRENT_TABLES_ALLOWED;
    }
}

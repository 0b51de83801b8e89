using UnityEngine;
using UnityEngine.UI;

/*
 * Script that handles a single table's display and click event
 * This is used just for display and not actual game
 * On click it changes scene
 */
public class SmallTable : MonoBehaviour
{
    [SerializeField] Text tableNameText;
    [SerializeField] Text tableEntryText;
    [SerializeField] Image timerImage;
    [SerializeField] GameObject maximizedObj;
    private Button tableButton;
    [SerializeField] private Button tableImageBt;
    private string tableId = "";

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so a destroyed thumbnail never receives
        // timer, maximize or table id events.
        GlobalGameManager.PlayerTurnTimer_Event += PlayerTurnTimerFound;
        GlobalGameManager.TableMaximized_Event += OnTableMaximized;
        GlobalGameManager.TableIDUpdated_Event += OnTableIDUpdated;
    }

    public void Init(GamePlayManager.SerializableData table,bool isOnTable)
    {
        tableNameText.text = Utility.GetHeading(table.roomData);
        tableEntryText.text = table.roomData.requireAmountForEntry.ToString();

        tableButton = GetComponent<Button>();
        tableButton.onClick.AddListener(delegate () {
            // change scenes; tableId follows a later id change of the table
            GlobalGameManager.instance.ChangeGameScene(tableId,true, table);
        });

        tableId = table.socketTableID;
        transform.name = tableId;

        // Applied once here because the maximize event only fires on later changes; a table that
        // is not minimized counts as maximized.
        bool isTableMaximized = !GlobalGameManager.instance.IsTableMinimized(table.socketTableID);

        OnTableMaximized(tableId, isTableMaximized); 
        maximizedObj.GetComponent<Image>().enabled = isOnTable;
    }

    private void OnDestroy()
    {
        GlobalGameManager.PlayerTurnTimer_Event -= PlayerTurnTimerFound;
        GlobalGameManager.TableMaximized_Event -= OnTableMaximized;
        GlobalGameManager.TableIDUpdated_Event -= OnTableIDUpdated;
    }

    private void PlayerTurnTimerFound(string mTableID, int userId, int time)
    {
        if (mTableID != tableId)
        {
            return;
        }

        // The timer shows only while the thumbnail is clickable (table minimized) and the turn
        // belongs to the local user.
        timerImage.gameObject.SetActive(tableButton.interactable && userId == GlobalGameManager.USER_ID);
        if (userId != GlobalGameManager.USER_ID)
            return;

        // Fill is the remaining fraction of a full turn, e.g. 15 of a 45 second turn gives 0.33.
        timerImage.fillAmount = (float)time / GameConstants.TURN_TIMER;

    }

    /// <summary>
    /// Ignores events for other tables; the thumbnail button and the image button are always in
    /// opposite interactable states.
    /// </summary>
    private void OnTableMaximized(string mTableID, bool isMaximized)
    {
        if (tableId != mTableID)
        {
            return;
        }

        tableButton.interactable = !isMaximized;
        tableImageBt.interactable = isMaximized;
        maximizedObj.SetActive(isMaximized);
    }

    public string GetTableID()
    {
        return tableId;
    }

    /// <summary>
    /// Follows a server-side table id change so lookups by id and the object name stay in step.
    /// </summary>
    private void OnTableIDUpdated(string prevID, string newID)
    {
        if (prevID != tableId)
        {
            return;
        }

        tableId = newID;
        transform.name = tableId;
    }
}

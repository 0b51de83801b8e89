/*
 * Runs the end-of-round phase in which players submit their grouped cards. Start turns off auto
 * sorting, hides the sort, leave and drop buttons, clears leftover screens and the user block, and
 * switches the game state to card submission; in offline mode it also starts a local countdown.
 * Countdown updates come from that timer or from callers of the two remaining-time methods. Those
 * methods close the block popup, take the shown card out of the local hand, and force submission
 * once time falls to the buffer. SendCards is guarded by a flag so the hand is submitted at most
 * once, and OnDestroy restores the hidden buttons and table cards.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardSubmissionManager : MonoBehaviour
{
    GamePlayManager _GamePlayManager;
    public Text remainingTimeText;


    bool isLockCards = false;
    /// <summary>
    /// Set once the cards are submitted. It blocks a second submission and stops later time updates
    /// from closing the block popup.
    /// </summary>
    bool isCardSent = false;
    /// <summary>
    /// Only AutoSubmitAllCards sets this, so repeated timeout ticks cannot start another automatic
    /// submission.
    /// </summary>
    bool isFindingBestSequence = false;

    /// <summary>
    /// Seconds left on the local offline timer. UpdateCountDown lowers it by one each second.
    /// </summary>
    int timerCountDown;

    void Start()
    {
        // Requires a ScreenScript on the same object. Every later method depends on this
        // reference, OnDestroy included.
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();

        if (_GamePlayManager.InGameUiManager.IsAutoSortingOn())
        {
            _GamePlayManager.InGameUiManager.ToggleAutoSorting();
        }

        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(false);
        _GamePlayManager.InGameUiManager.ToggleLeaveButtons(false);
        _GamePlayManager.InGameUiManager.ShowTableMessage("");
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory, false);
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.MessageScreen, false);
        _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3, false);
        _GamePlayManager.InGameManager.ToggleUserBlock(false);
        _GamePlayManager.InGameUiManager.ToggleDropButton(false);
        _GamePlayManager.InGameManager.SetInGameState(InGameState.CARD_SUBMISSION);

        // For Offline mode we do not need the response from server. We can auto sort and send the cards. 
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            // In offline mode no server countdown arrives, so the local timer drives
            // ShowRemainingTime and the automatic submission.
            ToggleCardSubmitTimer(true);
        }

        remainingTimeText.text = "";

        // If I am already out of the game then show result screen
        if (_GamePlayManager.InGameManager.GetMyPlayerObject() != null && _GamePlayManager.InGameManager.GetMyPlayerObject().IsPlayerOutOfGame())
        {
            // A player who is already out of the game has nothing to submit, so the result screen
            // opens straight away.
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true, false, null, new Vector3());
        }
    }

    /// <summary>
    /// Undoes what Start hid so the table is usable after this screen closes. It also destroys the
    /// finished card object if one is left.
    /// </summary>
    private void OnDestroy()
    {
        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(true);
        _GamePlayManager.InGameUiManager.ToggleLeaveButtons(true);
        _GamePlayManager.InGameManager.ToggleTableCards(true);

        if (_GamePlayManager.InGameManager.finishedCard != null)
        {
            Destroy(_GamePlayManager.InGameManager.finishedCard);
        }
    }

    public void SendCards()
    {
        SoundManager.instance.PlayClickSound();

        if (isCardSent == true)
        {
            Debug.LogError("Cannot send card data because its already sent...");
            return;
        }

        // The hand is scored before the flag is set. Below, the score decides whether this user
        // waits behind the block or goes to the results.
        int earnPoints = _GamePlayManager.InGameManager.CalculateCardPointsForSubmission(false, true, false).point;

        isCardSent = true;

        // On this user's turn, offline play goes straight to results. Online, a positive score
        // closes the send-card screen and shows the user block, while zero or less opens results.
        // On any other player's turn, results open directly.
        if (_GamePlayManager.InGameManager.GetCurrentTurn() == GlobalGameManager.USER_ID)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true, false, null, new Vector3());
                return;
            }

            if (earnPoints > 0)
            {
                _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SendCard, false);
                _GamePlayManager.InGameManager.ToggleUserBlock(true);
            }
            else
            {
                _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true, false, null, new Vector3());
            }
        }
        else
        {
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true, false, null, new Vector3());
        }
    }

    public void ShowRemainingTime(int remainingTime, string userId, string action, CardData showCard)
    {
        // Example: with remaining time R above the buffer B, the label shows R − B. At or below B
        // it shows 0 and automatic submission starts, which does nothing if the cards were already
        // sent.
        if (remainingTime > GameConstants.BUFFER_TIME)
        {
            remainingTime -= GameConstants.BUFFER_TIME; // Wait for 20 second instead if 23 seconds
        

            // If we show open card then close the close card popup
            if (_GamePlayManager.InGameManager.userBlockPopUp.activeSelf && isCardSent == false)
            {
                // The popup is closed only while the cards are unsent. Dragging is turned back on
                // so the player can still rearrange before time runs out.
                _GamePlayManager.InGameManager.ShowUserBlock(false);
                // Enable the dragging
                _GamePlayManager.DragHandller.ToggleDragging(true);
                _GamePlayManager.InGameManager?.ToggleCardGlowEffect(false);

            }

            // action must not be null because Contains is called on it. UpdateCountDown passes an
            // empty string here.
            if ( action.Contains("openCard"))
            {
                _GamePlayManager.CardsManager.ShowOldDiscardedCardOnTable();
            }


            // The shown card is removed from this user's available cards only when the update
            // names this user and carries a card. Timer ticks pass null, so they go to the log
            // branch.
            if (userId == GlobalGameManager.USER_ID.ToString() && showCard != null)
            {
                _GamePlayManager.InGameManager.GetMyPlayerObject().RemoveCardFromAvailable(showCard.cardNumber, showCard.cardIcon);
            }
            else
            {
                Debug.LogError("This condition is failed " + userId + " " + action + " " + (showCard != null));
            }
        }
        else
        {
            remainingTime = 0;
            AutoSubmitAllCards();
        }

        // The label gets the adjusted value, so it counts down to 0 rather than to the buffer.
        if (remainingTimeText != null)
        {
            remainingTimeText.text = "" + remainingTime;
        }
        else
        {
            Debug.LogError("Null Reference Exception remainigTimeText is null  in CardSubmissionManager ");
        }

    }
    /// <summary>
    /// Follows the same steps as ShowRemainingTime: the buffer subtraction, closing the popup,
    /// removing the shown card, and automatic submission at the end.
    /// </summary>
    public void OnCorrectShowCountDownFound(int remainingTime, string userId, string action, CardData showCard)
    {
        if (remainingTime > GameConstants.BUFFER_TIME)
        {
            remainingTime -= GameConstants.BUFFER_TIME; // Wait for 20 second instead if 23 seconds

            // If we show open card then close the close card popup
            if (_GamePlayManager.InGameManager.userBlockPopUp.activeSelf && isCardSent == false)
            {
                _GamePlayManager.InGameManager.ShowUserBlock(false);
                // Enable the dragging
                _GamePlayManager.DragHandller.ToggleDragging(true);
                _GamePlayManager.InGameManager.ToggleCardGlowEffect(false);

            }

            if (action.Contains("openCard"))
            {
                _GamePlayManager.CardsManager.ShowOldDiscardedCardOnTable();
            }


            if (userId == GlobalGameManager.USER_ID.ToString() && showCard != null)
            {
                _GamePlayManager.InGameManager.GetMyPlayerObject().RemoveCardFromAvailable(showCard.cardNumber, showCard.cardIcon);
            }
            else
            {
                Debug.LogError("This condition is failed " + userId + " " + action + " " + (showCard != null));
            }

        }
        else
        {
            remainingTime = 0;
            AutoSubmitAllCards();
        }

        if (remainingTimeText != null)
        {
            remainingTimeText.text = "" + remainingTime;
        }
        else
        {
            Debug.LogError("Null Reference Exception remainigTimeText is null  in CardSubmissionManager ");
        }


    }


    /// <summary>
    /// This goes through SendCards, so the click sound plays and the same turn checks apply. The
    /// extra flag stops later ticks from retrying even before SendCards sets its own flag.
    /// </summary>
    public void AutoSubmitAllCards()
    {
        if (isCardSent == true || isFindingBestSequence == true)
        {
            Debug.LogError("Cannot send card data because its already sent...");
            return;
        }

        isFindingBestSequence = true;

        SendCards();
    }

    #region Handle Timer

    /// <summary>
    /// Any running countdown is cancelled first, so calling this twice never stacks two repeating
    /// invokes.
    /// </summary>
    public void ToggleCardSubmitTimer(bool isShow)
    {
        if (IsInvoking("UpdateCountDown"))
        {
            CancelInvoke("UpdateCountDown");
        }

        if (isShow == true)
        {
            // Wait for 30 seconds for showing the cards
            timerCountDown = GameConstants.CARD_SBMIT_TIMER_LIMIT;
            // The first tick comes after 0.1 s, then one each second. Unity finds the method by
            // its name string, so renaming UpdateCountDown stops the timer without any compile
            // error.
            InvokeRepeating("UpdateCountDown", 0.1f, 1f);
        }
    }

    /// <summary>
    /// Each tick passes the raw count to ShowRemainingTime. Automatic submission therefore fires on
    /// the first tick where the count is at or below the buffer, before the timer stops at 0, and
    /// the sent flags make later ticks do nothing.
    /// </summary>
    private void UpdateCountDown()
    {

        if (timerCountDown > 0)
        {
            timerCountDown -= 1;

            if (timerCountDown <= 0)
            {
                ToggleCardSubmitTimer(false);
            }
        }
        else
        {
            ToggleCardSubmitTimer(false);
        }

        // The current turn player's id is passed with no card, so these ticks never remove a card
        // from the hand.
        ShowRemainingTime(timerCountDown, "" + _GamePlayManager.InGameManager.GetCurrentTurnPlayer().GetPlayerData().userId,
            "", null);
    }

    #endregion

}

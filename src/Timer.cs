/*
 * Counts down a player's turn once per second, updating the given text and fill bar with colour
 * bands, and calls a callback when the count reaches zero. ToggleTimer restarts the countdown
 * through InvokeRepeating of UpdateTime. ShowTimer instead sets the display from a given remaining
 * time, less a buffer. Each update starts a coroutine that slides the bar down by one second,
 * stopping any earlier one. PauseTimer makes ticks do nothing until ResumeTimer is called. The
 * warning sound is turned on for the local player at 15 seconds or fewer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Timer class that handles timer for both host and guest players
/// if timer ends host will handle the timing out case
/// UI will be sent by reference 
/// </summary>
public class Timer : MonoBehaviour
{
    [SerializeField] GamePlayManager _GamePlayManager;

    /// <summary>
    /// Seconds that make a full bar. ToggleTimer and ShowTimer replace this value.
    /// </summary>
    int maxCountDown = 45;
    public int currentTime = 0;
    private Coroutine fillCoroutine;
    System.Action OnTimeEndMethod = null;

    [SerializeField] Text timerText = null;
    Image timerBar = null;

    bool isPause = false;
    bool isFilling = false;

    public void ToggleTimer(bool isStart, bool isTurnMissed = false,
         Text playerTimerText = null, Image playerTimerBar = null, System.Action timeOverMethod = null)
    {
        // A missed turn counts down 30 seconds instead of the normal turn time.
        if (isTurnMissed)
        {
            maxCountDown = 30;
        }
        else
        {
            maxCountDown = GameConstants.TURN_TIMER;
        }

        // Any running countdown is stopped before a restart or a stop, so two tick loops never run
        // together.
        if (IsInvoking("UpdateTime"))
        {
            CancelInvoke("UpdateTime");

            currentTime = 0;
            if (timerText != null)
            {
                timerText.text = "";
            }
        }


        if (isStart)
        {
            timerBar = playerTimerBar;
            timerText = playerTimerText;
            // Starts one above the maximum because the first tick, 0.001 seconds later, decrements
            // before drawing. With a maximum of 30, the first tick shows 30 and a full bar.
            currentTime = maxCountDown + 1;
            OnTimeEndMethod = timeOverMethod;

            timerBar.fillAmount = 0;
            InvokeRepeating("UpdateTime", 0.001f, 1);
        }
        else
        {
            _GamePlayManager.ToggleTimerSound(false);
        }
    }

    void UpdateTime()
    {
        if (isPause)
        {
            return;
        }

        if (currentTime > 0)
        {
            currentTime--;

            // Bands: above 30 is green, 16 to 30 is yellow, and 15 or less is red.
            if (currentTime <= 15)
                timerBar.color = Color.red;
            else if (currentTime <= 30)
                timerBar.color = Color.yellow;
            else
                timerBar.color = Color.green;

            timerBar.fillAmount = (float)currentTime / maxCountDown;
            if (fillCoroutine != null) StopCoroutine(fillCoroutine);
            // Slides the bar from currentTime to currentTime - 1 over about one second, replacing
            // the fill set just above.
            fillCoroutine = StartCoroutine(AnimateFillAmount(currentTime, currentTime - 1));
            timerText.text = currentTime + "";

            // The callback fires on the tick that reaches 0. Later ticks skip everything because
            // currentTime stays 0, although the repeating invoke keeps running.
            if (currentTime == 0)
            {
                OnTimeEndMethod?.Invoke();
            }

            if (currentTime <= 15 && (_GamePlayManager.InGameManager.GetPlayerObject(_GamePlayManager.InGameManager.GetCurrentTurn()).GetPlayerData().userId == GlobalGameManager.USER_ID))
            {
                _GamePlayManager.ToggleTimerSound(true);
            }
        }
    }

    public void SetTimerText(Text playerTimerText, Image playerTimerBar)
    {
        timerText = playerTimerText;
        timerBar = playerTimerBar;

        timerText.text = "";
        timerBar.fillAmount = 0;
    }

    public void ShowTimer(int remainingTime, int totalTime = 48)
    {
        // The shown count and the bar leave out GameConstants.BUFFER_TIME, while currentTime keeps
        // the unreduced remaining time that IsTimeAvailable checks.
        maxCountDown = totalTime - GameConstants.BUFFER_TIME;
        currentTime = remainingTime;
        remainingTime -= GameConstants.BUFFER_TIME;

        Player cur = _GamePlayManager.InGameManager.GetPlayerObject(_GamePlayManager.InGameManager.GetCurrentTurn());
        if (timerBar != null && !timerBar.gameObject.activeInHierarchy)
        {
            cur?.ToggleTimer(true);
        }

        if (remainingTime <= 15 && cur.GetPlayerData().userId == GlobalGameManager.USER_ID)
        {
            _GamePlayManager.ToggleTimerSound(true);
        }

        // A remaining time below zero is clamped to 0 and the warning sound is stopped.
        if (remainingTime < 0)
        {
            remainingTime = 0;
            _GamePlayManager.ToggleTimerSound(false);
        }

        int userId = _GamePlayManager.InGameManager.GetCurrentTurnPlayer().GetPlayerData().userId;

        if (userId == GlobalGameManager.USER_ID)
        {
            // Only the local player's remaining time is broadcast as a timer event.
            GlobalGameManager.instance.TriggerTimerEvent(_GamePlayManager.TableID, userId, remainingTime);
        }

        if (timerText != null && timerBar != null)
        {
            if (remainingTime <= 15)
                timerBar.color = Color.red;
            else if (remainingTime <= 30)
                timerBar.color = Color.yellow;
            else
                timerBar.color = Color.green;

            timerText.text = remainingTime + "";
            if (fillCoroutine != null) StopCoroutine(fillCoroutine);
            fillCoroutine = StartCoroutine(AnimateFillAmount(remainingTime, remainingTime - 1));
        }
        else
        {
            Debug.LogError("Null Reference Exception found timer text or timerImage is null ");
        }
    }

    public bool IsTimeAvailable()
    {
        // Returns false once the remaining time is within the buffer.
        if (currentTime <= GameConstants.BUFFER_TIME)
        {
            return false;
        }
        return true;

    }


    public void PauseTimer()
    {
        isPause = true;
    }

    public void ResumeTimer()
    {
        isPause = false;
    }

    IEnumerator AnimateFillAmount(float initial, float final)
    {
        isFilling = true;
        // Lowers the value by each frame's delta time. The do-while runs at least one frame, even
        // when initial does not exceed final.
        do
        {
            timerBar.fillAmount = initial / maxCountDown;
            yield return null;
            initial -= Time.deltaTime;
            timerBar.fillAmount = initial / maxCountDown;
        } while (initial > final);
        isFilling = false;
    }
}

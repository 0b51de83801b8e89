/*
 * Runs the resend countdown on the OTP screen and fills the code field from an incoming SMS.
 * Enabling the object starts a 60-second timer that keeps the resend button disabled, and pressing
 * resend restarts it. The SMS event is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class OtpVerificationUiManager : MonoBehaviour
{
    [SerializeField] private InputField otpField = null;
    const int MAX_SEC = 60;

    public Text countDownText;

    public Button resendButton;

    int _currrentCountDown;

    void OnEnable()
    {
        ToggleTimer(true);
    }

    void OnDestroy()
    {
        ToggleTimer(false);
        UnitySMSReceiver.OnSMSReceiveHandler -= OnSMSReceive;
    }

    void Start()
    {
        UnitySMSReceiver.OnSMSReceiveHandler += OnSMSReceive;
    }

    void ToggleTimer(bool isShow)
    {
        if(isShow)
        {
            countDownText.gameObject.SetActive(true);
            resendButton.interactable = false;
            _currrentCountDown = MAX_SEC;
            countDownText.text = "Resend in " + _currrentCountDown;
            // The guard keeps a single repeating tick, so a restart only resets the counter.
            if (!IsInvoking(nameof(UpdateCountDown)))
            {
                InvokeRepeating(nameof(UpdateCountDown), 1, 1);
            }
        }
        else
        {
            countDownText.gameObject.SetActive(false);
            resendButton.interactable = true;
            if(IsInvoking(nameof(UpdateCountDown)))
            {
                CancelInvoke(nameof(UpdateCountDown));
            }
            
        }
    }
    
    void UpdateCountDown()
    {
        // The text counts from 60 down to 0, and the tick after it shows 0 hides the text and
        // enables resend, about 61 seconds in all.
        if (_currrentCountDown > 0)
        {
            _currrentCountDown--;
            countDownText.text = "Resend in " + _currrentCountDown;
        }
        else
        {
            ToggleTimer(false);
        }
    }
    
    public void OnClickOnResendButton()
    {
        ToggleTimer(true);
    }

    private void OnSMSReceive(object o, SMSReceiveEventArgs arg)
    {
        if (!gameObject.activeSelf)
            return;
        Debug.LogError("SMS Recieved = " + arg.Sender);

        if (arg.Sender.Contains(GameConstants.SMS_SENDER))
        {
            // The first run of digits in the message body becomes the code.
            otpField.text = Regex.Match(arg.Message, "\\d+").Value;
        }
    }

}

/*
 * Backs an on-screen keypad that writes into numField. Init sets the keyboard type, clears the
 * field and stores the callback and the limit. Digit buttons go through AddChar, which applies the
 * OTP and birthdate rules, and both AddChar and BackSpace pass the new text to PaymentManager when
 * one exists. OK hands the final text to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VirtualNumPad : MonoBehaviour
{
    public InputField numField;
    public Action<string> callBackMethod;
    private long limit;
    private VirtualKeyboardType type;

    /// <summary>
    /// Use this method to initialize the keyboard.
    /// </summary>
    /// <param name="placeholderText">Text to show when no text is entered</param>
    /// <param name="mCallBackMethod">Method to be called when user is done with his input</param>
    public void Init(VirtualKeyboardType keyboardType,string placeholderText, Action<string> mCallBackMethod, long mLimit = -1)
    {
        type = keyboardType;
        numField.text = "";
        numField.contentType = (type == VirtualKeyboardType.Otp) ? InputField.ContentType.IntegerNumber : InputField.ContentType.Standard;
        numField.placeholder.GetComponent<Text>().text = placeholderText;

        callBackMethod = mCallBackMethod;
        // A limit of -1 means OTP input has no upper limit.
        limit = mLimit;
    }

    public void OnClickOnNumber(int num)
    {
        AddChar(num.ToString());
    }

    public void OK()
    {
        if (callBackMethod != null)
        {
            callBackMethod(numField.text);
        }
        else
        {
            Debug.LogError("callBackMethod is null");
        }
    }

    void AddChar(string toAdd)
    {
        // OTP input cannot start with 0.
        if (type == VirtualKeyboardType.Otp && numField.text.Length == 0 && toAdd == "0")
        {
            return;
        }
        // Example with a limit of 5000: the text "500" plus "1" parses to 5001, so the digit is
        // dropped.
        if (type == VirtualKeyboardType.Otp && limit != -1 && long.Parse(numField.text + toAdd) > limit)
        {
            return;
        }
        numField.text += toAdd;

        if (type == VirtualKeyboardType.Birthdate)
        {
            // Typing "1" and then "2" gives "12-"; a dash also follows the fifth character, as in
            // "12-34-".
            if (numField.text.Length == 2 || numField.text.Length == 5)
            {
                numField.text += "-";
            }
            // A dash taken back with backspace comes again before the digit typed in its place.
            else if ((numField.text.Length == 3 || numField.text.Length == 6) && numField.text[numField.text.Length - 2] != '-')
            {
                // Example: "12-" is backspaced to "12", then "3" is typed, giving "123", which
                // becomes "12-3".
                numField.text = numField.text.Insert(numField.text.Length - 1, "-");
            }
        }

        if (PaymentManager.instance != null)
        {
            PaymentManager.instance.ChangeAmount(numField.text);
        }
    }

    public void BackSpace()
    {
        if (numField.text.Length == 0)
        {
            return;
        }

        // Removes the last character, including a dash that was added automatically.
        var newText = numField.text.Remove(numField.text.Length - 1);
        numField.text = newText;

        if (PaymentManager.instance != null)
        {
            PaymentManager.instance.ChangeAmount(numField.text);
        }
    }
}

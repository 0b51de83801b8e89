using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Eye button that shows or hides the password field's text.
/// </summary>
public class ToggleInputField : MonoBehaviour
{
    bool isHide ;
    public InputField password;

    private Image myImage;
    void Start()
    {
        myImage = GetComponent<Image>();
        isHide = true;
        myImage.sprite = RegistrationManager.instance.eyeCloseSprite;
        GetComponent<Button>().onClick.AddListener(() => { ChangeIsHide(); });
    }

    public void ChangeIsHide()
    {
        isHide = !isHide;
        myImage.sprite = isHide ? RegistrationManager.instance.eyeCloseSprite:  RegistrationManager.instance.eyeOpenSprite;
        password.contentType = isHide ? InputField.ContentType.Password :  InputField.ContentType.Standard;
        StartCoroutine(RefreshPassword());
    }

    /// <summary>
    /// Content type changes only show up once the text is set again, so the text is set twice over
    /// two frames to force a redraw; the text ends unchanged.
    /// </summary>
    IEnumerator RefreshPassword()
    {
        string passwordText = password.text;
        yield return null;
        password.text = passwordText + " ";
        yield return null;
        password.text = passwordText;
    }
}

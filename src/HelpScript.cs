/*
 * Shows and hides a help panel and handles its buttons. One button closes the panel, one opens a
 * messaging link built from a fixed prefix and the number held by GlobalGameManager, and one opens
 * a mail link to the support address. Each button hides the panel before it acts, and the panel
 * starts hidden.
 */
using UnityEngine;

 

public class HelpScript : MonoBehaviour
{
  public GameObject helpScreen ;
    void Start()
    {
        ToggleHelpScreen(false);
    }

    /// <summary>
    /// eventName comes from the button; a name not listed here does nothing.
    /// </summary>
    public void OnClickOnButton(string eventName)
    {
        switch (eventName)
        {
            case "back":
                ToggleHelpScreen(false);
                break;
            case "whatsApp":
                ToggleHelpScreen(false);
                string appUrl = "http://wa.me/91" + GlobalGameManager.instance.WhatsAppNumber;
                Application.OpenURL(appUrl);
                break;
            case "mail":
                ToggleHelpScreen(false);
                SendEmail();
                break;
        }
    }

    public void SendEmail()
    {

        string email = GlobalGameManager.instance.SupportEmailID;
        string subject = MyEscapeURL("Lordetia Rummy Support");
        string body = MyEscapeURL("...");
        // Subject and body are percent-escaped so the mail client shows them as written.
        Application.OpenURL("mailto:" + email+ "?subject=" + subject+ "&body=" + body);

    }

    /// <summary>
    /// EscapeURL turns spaces into '+', which mail clients show literally in a mailto link.
    /// "Lordetia Rummy Support" becomes "Lordetia%20Rummy%20Support".
    /// </summary>
    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void ToggleHelpScreen(bool isShow) {
        helpScreen.SetActive(isShow);
    }
}

/*
 * Runs the profile screen: the listed button events take no action here and only unknown names are
 * logged, while an image picked from the gallery becomes the profile picture if it is within the
 * size limit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ProfileScreenScript : MonoBehaviour
{
    public Text username;
    public Text coins;
    public Text referalCode;
    public RawImage profileImage;
    /// <summary>
    /// 500 KB in bytes, i.e. 512,000; the message divides back to show 500.
    /// </summary>
    private const float MAX_FILE_SIZE = 500f * 1024f;

    /// <summary>
    /// Handles the click on button event.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    public void OnClickOnButton(string eventName)
    {
        switch (eventName)
        {
            case "back":
            case "logout":
            case "changePassword":
            case "play":
                break;

            default:
                Debug.LogError("Unhandled event found : " + eventName);
                break;
        }
    }

    public void OnImageLoadedFromGallary(string imagePath)
    {
        // A missing file passes this check and goes straight to parsing.
        if(File.Exists(imagePath) && new FileInfo(imagePath).Length > MAX_FILE_SIZE)
        {
            MainMenuController.instance.ShowMessage("Image Size should be less than " + (MAX_FILE_SIZE / 1024f)+ " KB", null, "OK");
            return;
        }
        Texture2D t2D = NativeFunctionalityIntegration.SharedInstance.ParseFilePath(imagePath, "profileImage");
        // The texture is shown on the Mask/Photo child and also stored on GlobalGameManager.
        profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = t2D;
        GlobalGameManager.playerProfileImage = t2D;
    }
}

/*
 * Drives a device camera shown on a RawImage. StartCamera opens the device at CameraIndex,
 * ToggleCamera moves to the next device, StopCamera halts playback, and TakePic copies the current
 * frame into a new Texture2D. The static instance is set in Start and cleared in OnDestroy, which
 * also stops the camera. TakePic needs a started camera, because it reads webcamTexture's pixels
 * into a texture sized from rawimage.texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebCamera : MonoBehaviour
{
    public RawImage rawimage;
    public Text txt;
    WebCamTexture webcamTexture;

    /// <summary>
    /// Index into WebCamTexture.devices; it must be below the device count when StartCamera runs.
    /// </summary>
    public int CameraIndex;

    public static WebCamera instance;
    
    void OnDestroy()
    {
        StopCamera();
        instance = null;
        rawimage = null;
        webcamTexture = null;
    }

    void Start()
    {
        instance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            StopCamera();
        }
    }

    public void StartCamera()
    {
        WebCamDevice[] deviceInfo = WebCamTexture.devices;
        if (deviceInfo.Length == 0)
        {
            return;
        }

        string cameraName = deviceInfo[CameraIndex].name;

        webcamTexture = new WebCamTexture(cameraName);
        rawimage.texture = webcamTexture;
        // Both the RawImage texture and its material's main texture are pointed at the live feed.
        rawimage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
    }

    public void ToggleCamera()
    {
        WebCamDevice[] deviceInfo = WebCamTexture.devices;
        if (deviceInfo.Length == 0)
        {
            return;
        }

        // Wraps to the first device after the last one; with two devices the index goes 0, 1, 0.
        CameraIndex++;
        if (CameraIndex > deviceInfo.Length - 1)
        {
            CameraIndex = 0;
        }

        string cameraName = deviceInfo[CameraIndex].name;
        // The camera that was playing is released before the next one opens.
        StopCamera();
        webcamTexture = new WebCamTexture(cameraName);
        txt.text = cameraName;
        rawimage.texture = webcamTexture;
        rawimage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
    }

    public void TakePic(out Texture2D tex)
    {
        SaveImage(out tex);
    }

    public void StopCamera()
    {
        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }
    }

    /// <summary>
    /// Returns null when rawimage is missing. Otherwise SetPixels needs the webcam frame to have
    /// the same pixel count as rawimage.texture, which StartCamera and ToggleCamera ensure by
    /// assigning the webcam texture to it.
    /// </summary>
    void SaveImage(out Texture2D tex)
    {
        if (rawimage == null)
        {
            tex = null;
            return;
        }

        Texture2D texture = new Texture2D(rawimage.texture.width, rawimage.texture.height, TextureFormat.ARGB32, false);
        texture.SetPixels(webcamTexture.GetPixels());
        texture.Apply();
        tex = texture;

        texture.EncodeToPNG();
    }
}

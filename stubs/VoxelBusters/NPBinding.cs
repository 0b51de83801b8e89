// Stand-in for the VoxelBusters native plug-ins (NPBinding, NPSettings, toasts, sharing, media library, rate-my-app), written for this project.
using System;
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eToastMessageLength { SHORT, LONG }
    public enum eShareOptions { UNDEFINED = 0, MESSAGE, MAIL, FB, TWITTER, WHATSAPP }
    public enum eShareResult { CLOSED }
    public enum eImageSource { ALBUM, CAMERA, BOTH }
    public enum ePickImageFinishReason { SELECTED, CANCELLED, FAILED }
    public enum ePlayVideoFinishReason { PLAYBACK_ENDED, PLAYBACK_ERROR, USER_EXITED }

    public delegate void SharingCompletion(eShareResult _result);
    public delegate void PickImageCompletion(ePickImageFinishReason _reason, Texture2D _image);
    public delegate void PlayVideoCompletion(ePlayVideoFinishReason _reason);

    /// <summary>The plug-in's entry points. Finish callbacks arrive on the loop's thread in a later frame, as the device's do.</summary>
    public static class NPBinding
    {
        public static NativeUI UI { get; } = new NativeUI();
        public static Sharing Sharing { get; } = new Sharing();
        public static MediaLibrary MediaLibrary { get; } = new MediaLibrary();
        public static NativeUtility Utility { get; } = new NativeUtility();
    }

    public static class NPSettings
    {
        public static UtilitySettings Utility { get; } = new UtilitySettings();
    }

    public class UtilitySettings
    {
        public RateMyAppSettings RateMyApp { get; } = new RateMyAppSettings();
    }

    public class RateMyAppSettings
    {
        public bool IsEnabled { get; set; } = true;
        public string Title { get; set; } = "Rate this app";
        public string Message { get; set; } = "If you enjoy playing, please take a moment to rate the app.";
    }

    public class NativeUI
    {
        /// <summary>
        /// Only logs the message, where the plug-in shows a native toast on the device; _length is
        /// ignored.
        /// </summary>
        public void ShowToast(string _message, eToastMessageLength _length) => Debug.Log("Toast: " + _message);
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public interface IShareView { }

    public class ShareSheet : IShareView
    {
        public string Text { get; set; }
        public virtual eShareOptions[] ExcludedShareOptions { get; set; } = new eShareOptions[0];
        internal bool screenshot;
        public void AttachScreenShot() => screenshot = true;
    }

    public class Sharing
    {
        /// <summary>Stand-in only: the text of the last sheet shown.</summary>
        public static string LastShared;

        /// <summary>Prints what the sheet shares; the user then closes it.</summary>
        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            var sheet = _shareView as ShareSheet;
            LastShared = sheet?.Text;
            Debug.Log("Share: " + sheet?.Text + (sheet != null && sheet.screenshot ? " [screenshot]" : ""));
            PlayerLoopStandIn.Post(() => _onCompletion?.Invoke(eShareResult.CLOSED));
        }
    }

    public class MediaLibrary
    {
        /// <summary>The device's picker returns the image file named by RUMMY_GALLERY_IMAGE; unset, the user cancels.</summary>
        public void PickImage(eImageSource _source, float _scaleFactor, PickImageCompletion _onCompletion)
        {
            // The _source and _scaleFactor arguments are ignored here, unlike the plug-in, which
            // opens the album or camera and scales the picked image.
            string path = Environment.GetEnvironmentVariable("RUMMY_GALLERY_IMAGE");
            ePickImageFinishReason reason = ePickImageFinishReason.CANCELLED;
            Texture2D image = null;
            if (!string.IsNullOrEmpty(path))
            {
                reason = ePickImageFinishReason.FAILED;
                if (File.Exists(path))
                {
                    var tex = new Texture2D(2, 2);
                    if (tex.LoadImage(File.ReadAllBytes(path))) { image = tex; reason = ePickImageFinishReason.SELECTED; }
                }
            }
            PlayerLoopStandIn.Post(() => _onCompletion?.Invoke(reason, image));
        }

        public void PlayVideoFromURL(VoxelBusters.Utility.URL _URL, PlayVideoCompletion _onCompletion)
        {
            Debug.Log("Video: " + _URL.URLString);
            // Nothing is played here: the completion always reports PLAYBACK_ENDED, where the
            // plug-in plays the video and can report an error or the user's exit.
            PlayerLoopStandIn.Post(() => _onCompletion?.Invoke(ePlayVideoFinishReason.PLAYBACK_ENDED));
        }
    }

    public class NativeUtility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public interface IRateMyAppDelegate
    {
        bool CanShowRateMyAppDialog();
        void OnBeforeShowingRateMyAppDialog();
    }

    public class RateMyApp
    {
        public IRateMyAppDelegate Delegate { private get; set; }

        /// <summary>Shows the dialog at once, as the plug-in does: the delegate is told just before; the dialog is printed.</summary>
        public void AskForReviewNow()
        {
            Delegate?.OnBeforeShowingRateMyAppDialog();
            RateMyAppSettings s = NPSettings.Utility.RateMyApp;
            // The dialog is only logged, where the plug-in shows a native alert.
            Debug.Log("RateMyApp: " + s.Title + ": " + s.Message);
        }
    }
}

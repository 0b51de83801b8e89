// Stand-in for the Unity engine's Application, SystemInfo, Handheld, TextEditor, Android permissions and the native SMS plug-in, written for this project.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    /// <summary>An Android phone whose data folder is RUMMY_DATA_DIR (default: rummy-data in the temp folder).</summary>
    public static class Application
    {
        internal static string DataDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("RUMMY_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "rummy-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string persistentDataPath => DataDir;
        /// <summary>The setter is the stand-in's own: tests may take the device offline.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";

        /// <summary>Stand-in only: every URL the game asked the device to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            OpenedUrls.Add(url);
        }

        public static void Quit() => PlayerLoopStandIn.QuitRequested = true;
    }

    public static class SystemInfo
    {
        /// <summary>Made once per data folder and kept there, as a phone keeps its id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.DataDir, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
        public static string deviceModel => "StandIn Phone";
        public static string deviceName => "StandIn Phone";
        public static string operatingSystem => "Android OS 13 / API-33";
        public static string processorType => "ARM64 FP ASIMD AES";
        public static int systemMemorySize => 4096;
    }

    public static class Handheld
    {
        /// <summary>Stand-in only: how many times the phone vibrated.</summary>
        public static int Vibrations;
        public static void Vibrate() => Vibrations++;
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        bool selected;
        public string text { get; set; } = "";
        public void SelectAll() => selected = true;
        /// <summary>Copies the selected text to the clipboard, GUIUtility.systemCopyBuffer.</summary>
        public void Copy() { if (selected) GUIUtility.systemCopyBuffer = text; }
    }

    /// <summary>The device's own per-frame work, run from PlayerLoopStandIn.OnFrame.</summary>
    internal static class DeviceStandIn
    {
        static readonly HashSet<string> delivered = new HashSet<string>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static long nextPoll;

        internal static void OnFrame()
        {
            Input.EndFrame();
            if (clock.ElapsedMilliseconds >= nextPoll) { nextPoll = clock.ElapsedMilliseconds + 200; DeliverTextMessages(); }
        }

        /// <summary>Each new file of the RUMMY_SMS_INBOX folder holds one text message as the JSON the native SMS plug-in
        /// passes on ({"S": sender, "M": message}); it reaches the game as UnitySendMessage("UnitySMSReceiver",
        /// "OnSMSReceive", json) would. A file that does not parse yet (still being written) is tried again later.</summary>
        static void DeliverTextMessages()
        {
            string inbox = Environment.GetEnvironmentVariable("RUMMY_SMS_INBOX");
            if (string.IsNullOrEmpty(inbox) || !Directory.Exists(inbox)) return;
            foreach (string file in Directory.GetFiles(inbox).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (delivered.Contains(file) || Path.GetFileName(file).StartsWith(".") || file.EndsWith(".tmp")) continue;
                string json;
                try { json = File.ReadAllText(file); using (JsonDocument.Parse(json)) { } }
                catch (Exception e) when (e is IOException || e is JsonException) { continue; }
                delivered.Add(file);
                GameObject receiver = GameObject.Find("UnitySMSReceiver");
                if (receiver == null) Debug.Log("SendMessage: object UnitySMSReceiver not found!");
                else receiver.SendMessage("OnSMSReceive", json);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game names the namespace but loads no scenes: its screens are prefabs.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.Android
{
    /// <summary>Every permission is granted.</summary>
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) { }
    }
}

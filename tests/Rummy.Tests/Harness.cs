using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rummy.Tests
{
    /// <summary>Starts the game as the host does, on a data folder of the test's own, and runs its frames.</summary>
    public static class Game
    {
        static Game()
        {
            Environment.SetEnvironmentVariable("RUMMY_SERVER_HOST", "127.0.0.1");
            UnityEngine.Debug.Enabled = Environment.GetEnvironmentVariable("RUMMY_TEST_LOG") == "1";
        }

        public static string NewDataDir() => Directory.CreateTempSubdirectory("rummy-test-").FullName;

        /// <summary>A fresh start of the app on the given data folder (a restart when the folder was used before).</summary>
        public static void Start(string dataDir)
        {
            PlayerLoopStandIn.Reset();
            lock (UnityEngine.Debug.Exceptions) UnityEngine.Debug.Exceptions.Clear();
            Environment.SetEnvironmentVariable("RUMMY_DATA_DIR", dataDir);
            PlayerPrefs.Reload();
            Scene.Build();
            Run(1);
        }

        public static void Run(float seconds) => PlayerLoopStandIn.RunFor(seconds);

        /// <summary>Runs frames until the condition holds; fails the test once the timeout has passed on the engine
        /// clock and, since the engine clock runs ahead of the real one, also in real time (up to 20 s) for the
        /// server's replies.</summary>
        public static void Until(Func<bool> condition, string what, float timeoutSeconds = 30)
        {
            var real = Stopwatch.StartNew();
            float end = Time.time + timeoutSeconds;
            while (!PlayerLoopStandIn.RunUntil(condition, Math.Max(end - Time.time, 0.5f)))
                if (Time.time >= end && real.Elapsed.TotalSeconds >= Math.Min(timeoutSeconds, 20))
                    Assert.Fail("timed out waiting for " + what);
        }

        public static void NoExceptions()
        {
            lock (UnityEngine.Debug.Exceptions) Assert.Empty(UnityEngine.Debug.Exceptions);
        }
    }

    /// <summary>The stand-in server, started once for the tests that need it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        readonly Process process;
        public readonly string SmsInbox = Directory.CreateTempSubdirectory("rummy-sms-").FullName;

        public ServerFixture()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Rummy.sln"))) root = Path.GetDirectoryName(root);
            var info = new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
            {
                RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            info.Environment["RUMMY_SERVER_SPEED"] = "10";
            info.Environment["RUMMY_SMS_INBOX"] = SmsInbox;
            Environment.SetEnvironmentVariable("RUMMY_SMS_INBOX", SmsInbox);
            process = Process.Start(info);
            var ready = new System.Threading.ManualResetEventSlim();
            process.OutputDataReceived += (_, e) => { if (e.Data != null && e.Data.Contains("server ready")) ready.Set(); };
            process.ErrorDataReceived += (_, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Assert.True(ready.Wait(20000), "the stand-in server did not start");
        }

        /// <summary>Waits in real time for the text of the user's newest OTP (it comes a moment after the reply), and answers the OTP.</summary>
        public string TextedOtp(string mobile)
        {
            string otp = Session.Post("/test/user", new { mobile })["result"]["otp"].ToString();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => Directory.GetFiles(SmsInbox, "*.json").Any(f => File.ReadAllText(f).Contains(otp)), 10000), "the texted OTP");
            return otp;
        }

        /// <summary>The newest OTP that the server texted.</summary>
        public string LastOtp()
        {
            string file = Directory.GetFiles(SmsInbox, "*.json").OrderBy(f => f).LastOrDefault();
            return file == null ? null : new string(File.ReadAllText(file).SkipWhile(c => !char.IsDigit(c)).TakeWhile(char.IsDigit).ToArray());
        }

        public void Dispose()
        {
            try { process.Kill(true); } catch (InvalidOperationException) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}

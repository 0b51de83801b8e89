// Stand-in for the Facebook SDK for Unity (Facebook.Unity), written for this project: a sign-in stand-in for the account in RUMMY_FB_USER ("id:name"; unset = the user cancels).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    sealed class Result : ILoginResult, IGraphResult
    {
        public string RawResult { get; set; }
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>Callbacks run synchronously, inside the call.</summary>
    public static class FB
    {
        static string userId, userName;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => userId != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub; the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// The requested permissions are ignored and no access token is produced; the SDK asks the
        /// user for the permissions and returns a token on success.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string account = Environment.GetEnvironmentVariable("RUMMY_FB_USER");
            var result = new Result();
            if (string.IsNullOrEmpty(account))
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                int colon = account.IndexOf(':');
                userId = colon < 0 ? account : account.Substring(0, colon);
                userName = colon < 0 ? account : account.Substring(colon + 1);
                result.ResultDictionary["user_id"] = userId;
                result.RawResult = BestHTTP.JSON.Json.Encode(result.ResultDictionary);
            }
            callback?.Invoke(result);
        }

        /// <summary>Any Graph query answers with the signed-in account's id and name.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            if (IsLoggedIn)
            {
                result.ResultDictionary["id"] = userId;
                result.ResultDictionary["name"] = userName;
                result.RawResult = BestHTTP.JSON.Json.Encode(result.ResultDictionary);
            }
            else result.Error = "not logged in";
            callback?.Invoke(result);
        }

        public static void LogOut() { userId = userName = null; }
    }
}

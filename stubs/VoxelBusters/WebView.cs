// Stand-in for the VoxelBusters native plug-ins' WebView component, written for this project: it loads its URL with an HTTP GET.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public delegate void WebViewDidStartLoad(WebView _webview);
    public delegate void WebViewDidFinishLoad(WebView _webview);
    public delegate void WebViewDidFailLoadWithError(WebView _webview, string _error);

    /// <summary>The component on the web view prefab. Its load events are raised on the loop's thread.</summary>
    public class WebView : MonoBehaviour
    {
        static readonly HttpClient http = new HttpClient();

        public static event WebViewDidStartLoad DidStartLoadEvent;
        public static event WebViewDidFinishLoad DidFinishLoadEvent;
        public static event WebViewDidFailLoadWithError DidFailLoadWithErrorEvent;

        public Rect Frame { get; set; }
        public bool CanHide { get; set; }
        /// <summary>The URL last requested (stand-in only, for tests).</summary>
        public string URL { get; private set; }
        [NonSerialized] CancellationTokenSource loading;

        public void LoadRequest(string _URL)
        {
            URL = _URL;
            loading?.Cancel();
            loading = new CancellationTokenSource();
            CancellationToken token = loading.Token;
            PlayerLoopStandIn.Post(() => { if (this != null && !token.IsCancellationRequested) DidStartLoadEvent?.Invoke(this); });
            _ = Load(_URL, token);
        }

        async Task Load(string url, CancellationToken token)
        {
            string error = null;
            try
            {
                using HttpResponseMessage reply = await http.GetAsync(url, token);
                if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
            PlayerLoopStandIn.Post(() =>
            {
                if (this == null || token.IsCancellationRequested) return;
                if (error == null) DidFinishLoadEvent?.Invoke(this);
                else DidFailLoadWithErrorEvent?.Invoke(this, error);
            });
        }

        public void Show() => Debug.Log("WebView: " + URL);

        /// <summary>Destroys the native view: a load in progress raises no more events.</summary>
        public void Destroy() => loading?.Cancel();
    }
}

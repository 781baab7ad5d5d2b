// STAND-IN for Microsoft.Web.WebView2.Core.CoreWebView2 (its browser runtime is Windows-only).
// Holds the current address or HTML and the back/forward history, and raises NavigationStarting
// (which may cancel) and NavigationCompleted for each navigation. No page is fetched or rendered
// and no JavaScript runs: ExecuteScriptAsync carries out the two statements a host sends to a
// page in this product, document.location.replace(url) (navigates) and
// window.chrome.webview.postMessage(value) (the page's side of a web message: raises
// WebMessageReceived with the value as JSON), and throws InvalidOperationException for any other
// script. Only the members NORSAVANWebView calls are public.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private const string DocumentLocationReplace = "document.location.replace";
        private const string PostMessage = "window.chrome.webview.postMessage";

        private readonly CoreWebView2Environment mEnvironment;
        private readonly List<HistoryEntry> mHistory = new List<HistoryEntry>();
        private int mHistoryIndex = -1;

        internal event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        internal event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        internal event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// Raised when a page's certificate is not trusted. Nothing is fetched over TLS here, so
        /// it is never raised.
        /// </summary>
        public event EventHandler<CoreWebView2ServerCertificateErrorDetectedEventArgs> ServerCertificateErrorDetected;

        internal CoreWebView2(CoreWebView2Environment environment)
        {
            mEnvironment = environment;
            Profile = new CoreWebView2Profile();
            Settings = new CoreWebView2Settings();
        }

        public CoreWebView2Profile Profile { get; }
        public CoreWebView2Settings Settings { get; }

        /// <summary>
        /// Cookies belong to the environment, so views over one environment share them.
        /// </summary>
        public CoreWebView2CookieManager CookieManager
        {
            get { return mEnvironment.CookieManager; }
        }

        internal string Source
        {
            get { return mHistoryIndex < 0 ? null : mHistory[mHistoryIndex].Uri; }
        }

        /// <summary>
        /// HTML given to NavigateToString for the current page; null for an address.
        /// </summary>
        internal string Html
        {
            get { return mHistoryIndex < 0 ? null : mHistory[mHistoryIndex].Html; }
        }

        internal void Navigate(string uri)
        {
            Go(new HistoryEntry(uri, null), -1);
        }

        /// <summary>
        /// As in WebView2, the page reports a data: URI while starting and about:blank as its
        /// source afterwards.
        /// </summary>
        internal void NavigateToString(string html)
        {
            Go(new HistoryEntry("about:blank", html ?? ""), -1);
        }

        internal void Reload()
        {
            if (mHistoryIndex >= 0)
                Go(mHistory[mHistoryIndex], mHistoryIndex);
        }

        internal void GoBack()
        {
            if (mHistoryIndex > 0)
                Go(mHistory[mHistoryIndex - 1], mHistoryIndex - 1);
        }

        internal void GoForward()
        {
            if (mHistoryIndex < mHistory.Count - 1)
                Go(mHistory[mHistoryIndex + 1], mHistoryIndex + 1);
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            string script = (javaScript ?? "").Trim().TrimEnd(';').Trim();

            if (TryGetArgument(script, DocumentLocationReplace, out JToken url) && url.Type == JTokenType.String)
            {
                Navigate((string)url);
                return Task.FromResult("null");
            }

            if (TryGetArgument(script, PostMessage, out JToken message))
            {
                WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(message.ToString(Formatting.None)));
                return Task.FromResult("null");
            }

            throw new InvalidOperationException("The WebView2 stand-in runs no JavaScript: " + javaScript);
        }

        /// <summary>
        /// Matches "function(value)" where value is one JSON value.
        /// </summary>
        private static bool TryGetArgument(string script, string function, out JToken argument)
        {
            argument = null;
            if (!script.StartsWith(function + "(", StringComparison.Ordinal) || !script.EndsWith(")", StringComparison.Ordinal))
                return false;

            string text = script.Substring(function.Length + 1, script.Length - function.Length - 2);
            try
            {
                argument = JToken.Parse(text);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Raises NavigationStarting and, unless a handler cancelled (the current page then
        /// stays), makes the entry current and raises NavigationCompleted. A new entry
        /// (historyIndex -1) drops the forward history; a history index revisits that entry.
        /// </summary>
        private void Go(HistoryEntry entry, int historyIndex)
        {
            string startUri = entry.Html == null
                ? entry.Uri
                : "data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(entry.Html));
            var starting = new CoreWebView2NavigationStartingEventArgs(startUri);
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel)
                return;

            if (historyIndex < 0)
            {
                mHistory.RemoveRange(mHistoryIndex + 1, mHistory.Count - mHistoryIndex - 1);
                mHistory.Add(entry);
                historyIndex = mHistory.Count - 1;
            }
            mHistoryIndex = historyIndex;

            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
        }

        private sealed class HistoryEntry
        {
            public HistoryEntry(string uri, string html)
            {
                Uri = uri;
                Html = html;
            }

            public string Uri { get; }
            public string Html { get; }
        }
    }
}

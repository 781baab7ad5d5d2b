/*
 * Hosts a WebView2 browser inside a WinForms user control and links the page to an IWebViewCaller.
 * The constructors only add the docked browser, and InitAsync must run before any events reach the
 * caller. InitAsync creates the cache folder, starts the runtime with that folder as user data,
 * applies settings and subscribes the navigation and message handlers. The path of each navigation
 * and each web message becomes an InvokeData passed to the caller, and the caller can cancel a
 * navigation by returning true. In the other direction, CallFunction runs a page function with
 * JSON-encoded arguments and returns its result as text.
 */
using MelviLix.Client;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UICommon.Controls
{
    public class NORSAVANWebView : UserControl
    {
        private readonly WebView2 mWebView;
        private Action<string> mPopupRequest;
        private IWebViewCaller mCaller;
        /// <summary>
        /// Keeps a second InitAsync call from building another environment or adding the event
        /// handlers twice.
        /// </summary>
        private bool mInitiated;

        public string ApplicationDataPath
        {
            // For example, this resolves to the user's roaming AppData folder followed by
            // RenriLia\NORSAVAN4.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenriLia", "NORSAVAN4"); }
        }
        public string CachePath
        {
            get { return Path.Combine(ApplicationDataPath, "Cache"); }
        }

        /// <summary>
        /// The caller gets message and load callbacks; the parameterless constructor leaves mCaller
        /// null, so those callbacks are skipped.
        /// </summary>
        public NORSAVANWebView(IWebViewCaller caller)
        {
            try
            {
                mCaller = caller;
                mWebView = new WebView2();
                SetWebView();
            }
            catch { }
        }

        public NORSAVANWebView()
        {
            try
            {
                mWebView = new WebView2();
                SetWebView();
            }
            catch { }
        }

        private void SetWebView()
        {
            mWebView.DefaultBackgroundColor = Color.White;
            mWebView.Dock = DockStyle.Fill;
            Controls.Add(mWebView);
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            mPopupRequest?.Invoke(e.Uri);
            e.Handled = true;
        }

        public async void InitAsync()
        {
            try
            {
                if (!mInitiated)
                {
                    if (!Directory.Exists(CachePath))
                    {
                        Directory.CreateDirectory(CachePath);
                    }

                    // CachePath is the user data folder, so cookies and cache are stored there;
                    // the null browser folder selects the installed runtime.
                    var env = await CoreWebView2Environment.CreateAsync(null, CachePath);
                    await mWebView.EnsureCoreWebView2Async(env);

                    mWebView.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;
                    mWebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    mWebView.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                    mWebView.CoreWebView2.Settings.IsZoomControlEnabled = false;

                    // The flag is set after the settings succeed, so a failure above leaves it
                    // false and InitAsync can be tried again.
                    mInitiated = true;

                    mWebView.CoreWebView2.ServerCertificateErrorDetected += ServerCertificateErrorDetected;
                    mWebView.NavigationStarting += OnLoadStarted;
                    mWebView.NavigationCompleted += OnLoaded;
                    mWebView.WebMessageReceived += OnMessageReceived;
                }                
            }
            catch
            {
                MessageBox.Show("Could not initialize WebView2.");
            }
        }

        private void ServerCertificateErrorDetected(object sender, CoreWebView2ServerCertificateErrorDetectedEventArgs e)
        {
            _ = e.ServerCertificate;
            // Leaves the response to the certificate error to WebView2's default handling.
            e.Action = CoreWebView2ServerCertificateErrorAction.Default;
        }

        public void LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            mWebView.Source = new Uri(url);
        }

        public async Task AddCookieAsync(string url, string cookieString)
        {
            try
            {
                if (string.IsNullOrEmpty(cookieString))
                    return;

                await mWebView.EnsureCoreWebView2Async();
                if (mWebView.CoreWebView2 == null)
                    return;

                var uri = new Uri(url);
                var host = uri.Host;
                var parts = cookieString.Split(';');
                if (parts.Length == 0)
                    return;

                var nameValue = parts[0].Split(new[] { '=' }, 2);
                if (nameValue.Length != 2)
                    return;

                var name = nameValue[0].Trim();
                var value = nameValue[1].Trim();
                var path = "/";
                var httpOnly = false;
                var secure = uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
                for (int i = 1; i < parts.Length; i++)
                {
                    var token = parts[i].Trim();
                    if (token.StartsWith("path=", StringComparison.OrdinalIgnoreCase))
                        path = token.Substring(5).Trim();
                    else if (token.Equals("httponly", StringComparison.OrdinalIgnoreCase))
                        httpOnly = true;
                    else if (token.Equals("secure", StringComparison.OrdinalIgnoreCase))
                        secure = true;
                }

                var cookie = mWebView.CoreWebView2.CookieManager.CreateCookie(name, value, host, path);
                cookie.IsHttpOnly = httpOnly;
                cookie.IsSecure = secure;
                mWebView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);
            }
            catch (Exception exc)
            {
                // Failures are only traced, including an invalid url that makes new Uri throw.
                Trace.WriteLine($"Error adding WebView cookie: {exc}");
            }
        }

        public async void NavigateToStringAsync(string html)
        {
            try
            {
                await mWebView.EnsureCoreWebView2Async();
                mWebView.NavigateToString(html);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void OnMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            var data = new InvokeData();
            try
            {
                data = NorsavanSerializer.Deserialize<InvokeData>(e.WebMessageAsJson);
            }
            catch
            {
                // If deserializing fails, the raw message is used as the function name: a page
                // posting the string refresh arrives as "\"refresh\"" and becomes Function
                // "refresh".
                var temp = e.WebMessageAsJson.Trim('"');
                if (data != null)
                    data.Function = temp;
            }

            mCaller?.OnMessageReceived(data);
        }

        private void OnLoadStarted(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            var url = e.Uri ?? "";
            // These are skipped so that page content loaded from a string or a blank page is never
            // turned into a command.
            if (url.StartsWith("data:", StringComparison.OrdinalIgnoreCase) || url.Equals("about:blank", StringComparison.OrdinalIgnoreCase))
                return;

            var uri = new Uri(url);
            var rest = uri.PathAndQuery;
            if (string.IsNullOrEmpty(rest))
                return;

            if (rest.Length <= 1)
                return;

            var function = rest.Substring(1);
            var data = new InvokeData
            {
                Function = function,
            };

            // Cancelling here makes links to these paths act as commands for the caller instead of
            // real page loads.
            if (mCaller?.OnMessageReceived(data) ?? false)
                e.Cancel = true;
        }

        private void OnLoaded(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Runs for every completed navigation, whether it succeeded or not, and reports the
            // control's current Source.
            mCaller?.OnLoadedAsync(mWebView.Source.AbsoluteUri);
        }

        /// <summary>
        /// Reloading raises NavigationStarting again, so a URL with a path is passed to the caller
        /// once more.
        /// </summary>
        public void Reload()
        {
            mWebView.Reload();
        }

        public async Task CancelRequest(string url)
        {
            // The url is JSON-serialized, which turns it into a quoted script string literal with
            // escaping, and null becomes "". replace swaps out the current history entry instead
            // of adding a new one. This needs CoreWebView2 to be initialized.
            await mWebView.CoreWebView2.ExecuteScriptAsync("document.location.replace(" + JsonConvert.SerializeObject(url ?? string.Empty) + ");");
        }

        public async Task<string> CallFunction(string functionName, object[] parameters)
        {
            if (mWebView?.CoreWebView2 == null)
                return string.Empty;

            try
            {
                var script = CreateFunctionScript(functionName, parameters);
                var json = await mWebView.CoreWebView2.ExecuteScriptAsync(script);

                // JSON booleans are mapped to .NET's "True"/"False" casing, and null or undefined
                // results give an empty string.
                if (json == "true")
                    return "True";

                if (json == "false")
                    return "False";

                if (string.IsNullOrEmpty(json) || json == "null")
                    return string.Empty;

                // A JSON string "\"abc\"" returns abc and 5 returns "5". An object or array
                // returns its JSON text.
                var value = JsonConvert.DeserializeObject(json);
                return value?.ToString() ?? string.Empty;
            }
            catch (Exception ex) when (ex is COMException || ex is JsonException || ex is InvalidOperationException)
            {
                Trace.WriteLine($"CallFunction error ({functionName}): {ex}");
                // Returns null only for the listed exception types, so callers must tell this
                // apart from an empty result.
                return null;
            }
        }

        private string CreateFunctionScript(string functionName, object[] parameters)
        {
            // ("setName", ["Ann", 3]) gives setName("Ann", 3); and an empty array gives
            // setName();. functionName is inserted without encoding, and parameters must be
            // non-null.
            var script = functionName + "(";
            for (var index = 0; index < parameters.Length; index++)
            {
                script += JsonConvert.SerializeObject(parameters[index]);
                if (index < parameters.Length - 1)
                    script += ", ";
            }

            script += ");";
            return script;
        }

        public void GoBack()
        {
            mWebView.GoBack();
        }

        public void GoForward()
        {
            mWebView.GoForward();
        }
    }
}

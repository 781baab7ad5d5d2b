// STAND-IN for Microsoft.Web.WebView2.WinForms.WebView2 (its browser runtime is Windows-only).
// A plain control: setting Source or calling NavigateToString initialises the CoreWebView2 if
// needed and navigates it; the navigation and message events of the CoreWebView2 are raised
// here, synchronously, on the caller's thread. Only the members NORSAVANWebView calls are public.
// With no browser engine, the control paints the current page as plain text (tags left out).
using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// Null until EnsureCoreWebView2Async (or the first navigation) has run.
        /// </summary>
        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// Colour shown where the page draws nothing; with no renderer, the whole control.
        /// </summary>
        public Color DefaultBackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// The address of the current page (about:blank after NavigateToString). Setting it
        /// navigates there; null before the first navigation.
        /// </summary>
        public Uri Source
        {
            get { return CoreWebView2 == null || CoreWebView2.Source == null ? null : new Uri(CoreWebView2.Source); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                EnsureCore(null);
                CoreWebView2.Navigate(value.AbsoluteUri);
            }
        }

        /// <summary>
        /// Creates the CoreWebView2 on first call, over the given environment or a default one
        /// without a user data folder; later calls keep the existing one.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            EnsureCore(environment);
            return Task.FromResult(true);
        }

        public void NavigateToString(string htmlContent)
        {
            EnsureCore(null);
            CoreWebView2.NavigateToString(htmlContent);
        }

        public void Reload()
        {
            CoreWebView2?.Reload();
        }

        public void GoBack()
        {
            CoreWebView2?.GoBack();
        }

        public void GoForward()
        {
            CoreWebView2?.GoForward();
        }

        private string mPageText;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mPageText != null)
                TextRenderer.DrawText(e.Graphics, mPageText, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }

        /// <summary>The current page as the control paints it: its text without tags, read once per navigation.</summary>
        private void ShowPage()
        {
            string page = CoreWebView2.Html ?? CoreWebView2.Source;
            if (page != null)
            {
                page = Regex.Replace(page, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                page = Regex.Replace(page, "<(br|/p|/h\\d|tr|/table|/li|/div)[^>]*>", "\n", RegexOptions.IgnoreCase);
                page = Regex.Replace(page, "</t[dh]>", " \u2003 ", RegexOptions.IgnoreCase);
                page = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(page, "<[^>]*>", ""), "[ \t\r]*\n\\s*", "\n")).Trim();
            }
            mPageText = page;
            Invalidate();
        }

        private void EnsureCore(CoreWebView2Environment environment)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(environment ?? new CoreWebView2Environment(null));
                CoreWebView2.NavigationStarting += (s, e) => NavigationStarting?.Invoke(this, e);
                CoreWebView2.NavigationCompleted += (s, e) => { ShowPage(); NavigationCompleted?.Invoke(this, e); };
                CoreWebView2.WebMessageReceived += (s, e) => WebMessageReceived?.Invoke(this, e);
            }
        }
    }
}

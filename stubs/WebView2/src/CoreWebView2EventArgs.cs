// STAND-IN for the event argument types of Microsoft.Web.WebView2.Core that NORSAVANWebView
// handles (the browser runtime is Windows-only): navigation starting (cancellable) and completed,
// a web message from the page, a new-window request and a server certificate error. Only the
// members NORSAVANWebView reads or sets are public.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs()
        {
        }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string webMessageAsJson)
        {
            WebMessageAsJson = webMessageAsJson;
        }

        public string WebMessageAsJson { get; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        internal CoreWebView2NewWindowRequestedEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2ServerCertificateErrorDetectedEventArgs : EventArgs
    {
        internal CoreWebView2ServerCertificateErrorDetectedEventArgs(X509Certificate2 serverCertificate)
        {
            ServerCertificate = serverCertificate;
        }

        public X509Certificate2 ServerCertificate { get; }
        public CoreWebView2ServerCertificateErrorAction Action { get; set; } = CoreWebView2ServerCertificateErrorAction.Default;
    }

    public enum CoreWebView2ServerCertificateErrorAction
    {
        AlwaysAllow,
        Cancel,
        Default
    }
}

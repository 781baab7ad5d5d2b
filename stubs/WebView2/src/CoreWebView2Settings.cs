// STAND-IN for Microsoft.Web.WebView2.Core.CoreWebView2Settings, CoreWebView2Profile and
// CoreWebView2PreferredColorScheme (the browser runtime is Windows-only). They hold the options a
// host sets, with WebView2's defaults; there is no renderer for them to change. Only the members
// NORSAVANWebView calls are public.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Settings
    {
        internal CoreWebView2Settings()
        {
        }

        public bool AreDefaultContextMenusEnabled { get; set; } = true;
        public bool IsPinchZoomEnabled { get; set; } = true;
        public bool IsZoomControlEnabled { get; set; } = true;
    }

    public class CoreWebView2Profile
    {
        internal CoreWebView2Profile()
        {
        }

        public CoreWebView2PreferredColorScheme PreferredColorScheme { get; set; } = CoreWebView2PreferredColorScheme.Auto;
    }

    public enum CoreWebView2PreferredColorScheme
    {
        Auto,
        Light,
        Dark
    }
}

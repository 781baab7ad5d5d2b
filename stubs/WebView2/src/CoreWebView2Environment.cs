// STAND-IN for Microsoft.Web.WebView2.Core.CoreWebView2Environment (its browser runtime is
// Windows-only). Holds the user data folder, created on CreateAsync as WebView2 does, and the
// cookie store shared by the views created over it. Only the members NORSAVANWebView calls are
// public.
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        internal CoreWebView2Environment(string userDataFolder)
        {
            UserDataFolder = userDataFolder;
            CookieManager = new CoreWebView2CookieManager();
        }

        internal string UserDataFolder { get; }
        internal CoreWebView2CookieManager CookieManager { get; }

        /// <summary>
        /// No browser is needed, so browserExecutableFolder is not read.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            if (!string.IsNullOrEmpty(userDataFolder))
                Directory.CreateDirectory(userDataFolder);
            return Task.FromResult(new CoreWebView2Environment(userDataFolder));
        }
    }
}

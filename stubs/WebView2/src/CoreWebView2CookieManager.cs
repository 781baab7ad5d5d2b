// STAND-IN for Microsoft.Web.WebView2.Core.CoreWebView2CookieManager and CoreWebView2Cookie (the
// browser runtime is Windows-only). Keeps the cookies in a list: AddOrUpdateCookie replaces the
// cookie with the same name, domain and path or adds it, and GetCookiesAsync (WebView2's own read
// method, the one way to see the list) returns those a request to the URI would carry. Only the
// members NORSAVANWebView calls, and that read, are public.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2CookieManager
    {
        private readonly List<CoreWebView2Cookie> mCookies = new List<CoreWebView2Cookie>();

        internal CoreWebView2CookieManager()
        {
        }

        public CoreWebView2Cookie CreateCookie(string name, string value, string Domain, string Path)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A cookie needs a name.", nameof(name));
            return new CoreWebView2Cookie(name, value, Domain, Path);
        }

        public void AddOrUpdateCookie(CoreWebView2Cookie cookie)
        {
            lock (mCookies)
            {
                mCookies.RemoveAll(c => c.Name == cookie.Name &&
                    string.Equals(c.Domain, cookie.Domain, StringComparison.OrdinalIgnoreCase) && c.Path == cookie.Path);
                mCookies.Add(cookie);
            }
        }

        /// <summary>
        /// Cookies whose domain is the URI's host or a parent domain of it, whose path is a prefix
        /// of the URI's path, and, when secure, only for https.
        /// </summary>
        public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri)
        {
            var target = new Uri(uri);
            lock (mCookies)
            {
                return Task.FromResult(mCookies.Where(c =>
                    (string.Equals(target.Host, c.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase) ||
                     target.Host.EndsWith("." + c.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase)) &&
                    target.AbsolutePath.StartsWith(c.Path, StringComparison.Ordinal) &&
                    (!c.IsSecure || target.Scheme == Uri.UriSchemeHttps)).ToList());
            }
        }
    }

    public class CoreWebView2Cookie
    {
        internal CoreWebView2Cookie(string name, string value, string domain, string path)
        {
            Name = name;
            Value = value ?? "";
            Domain = domain ?? "";
            Path = string.IsNullOrEmpty(path) ? "/" : path;
        }

        public string Name { get; }
        public string Value { get; set; }
        public string Domain { get; }
        public string Path { get; }
        public bool IsHttpOnly { get; set; }
        public bool IsSecure { get; set; }
    }
}

using System;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Address of the cloud (website, API and SOAP service share it). It comes from the environment setting
    /// NORSAVAN_CLOUD_URL; without that setting the local cloud at http://localhost:49876/ is used.
    /// </summary>
    public abstract class NORSAVANUrls
    {
        private const string LocalCloudUrl = "http://localhost:49876/";

        protected NORSAVANUrls()
        {
        }

        /// <summary>
        /// Cloud address, always ending with '/'.
        /// </summary>
        public static string Url
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("NORSAVAN_CLOUD_URL");
                if (string.IsNullOrWhiteSpace(url))
                {
                    return LocalCloudUrl;
                }
                url = url.Trim();
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static string WebsiteUrl => Url;

        public static string APIUrl => Url;

        /// <summary>
        /// Host name of the cloud, as shown to users.
        /// </summary>
        public static string Website => new Uri(Url).Host;

        public static string Brand => "norsaVan";
    }

    /// <summary>
    /// The name older code uses for NORSAVANUrls.
    /// </summary>
    public sealed class BridgeUrl : NORSAVANUrls
    {
        private BridgeUrl()
        {
        }
    }
}

using System;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Development switches, read from the environment settings NORSAVAN_DEVELOPMENT ("1"/"true") and
    /// NORSAVAN_CLOUD_URL (NORSAVANUrls).
    /// </summary>
    public static class Development
    {
        /// <summary>
        /// Shows node types still in development and keeps the plugins of the program folder (no download).
        /// </summary>
        public static bool InDevelopment
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("NORSAVAN_DEVELOPMENT");
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True when the cloud in use runs on this machine.
        /// </summary>
        public static bool LocalCloud => new Uri(NORSAVANUrls.Url).IsLoopback;
    }
}

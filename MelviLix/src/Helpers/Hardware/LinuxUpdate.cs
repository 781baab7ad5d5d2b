using System;
using MelviLix.Helpers.Instance;

namespace MelviLix.Helpers.Hardware
{
    /// <summary>
    /// Progress messages of an update of the Linux system (packages, KNX interface).
    /// </summary>
    public static class LinuxUpdate
    {
        /// <summary>
        /// Writes the message to the console and to the server's system update log when a server runs.
        /// </summary>
        public static void LogMessage(string message)
        {
            Console.WriteLine(message);
            NORSAVANServerInstance.Server?.LogSystemUpdateMessage(message);
        }
    }
}

/*
 * Serializable shapes exchanged with clients. ClientUpdates carries one batch of status, user,
 * action, property and node updates, with server time, UTC offset and prompt flags. WatchNode asks
 * for a node path to be watched, with a recursion flag.
 */
#region
using MelviLix.Client.Actions;
using MelviLix.Helpers;
#endregion

namespace MelviLix.Data
{
    // Node info for client
    [Serializable]
    public class ClientUpdates
    {
        public string? Status { get; set; } // Ok, Error
        public List<PropertyUpdateClass>? UserData { get; set; }
        public List<ActionAndTime>? ActionData { get; set; }
        public List<PropertyUpdateClass>? PropertyUpdates { get; set; }
        /// <summary>
        /// This is a public field, while the other members here are properties.
        /// </summary>
        public int ServerUTCOffset;
        public bool LicenseUpdated { get; set; }
        public List<PropertyUpdateClass>? NodeData { get; set; }
        public double ServerTime { get; set; }
        public bool ShowEmailPrompt { get; set; }
        public bool ShowPasswordWarning { get; set; }
        public ClientUpdates()
        {
        }
    }

    [Serializable]
    public class WatchNode
    {
        public string? Path { get; set; }
        public bool Recursive { get; set; }
    }
}

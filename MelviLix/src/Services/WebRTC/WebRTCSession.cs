/*
 * Extends the session base with per-user data that service methods read through the thread-static
 * session: user name and path, accessible hosts, device details and a list of push subscription
 * host paths. Subscribe and Unsubscribe change that list under a lock on the list itself, and
 * Subscribe ignores duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviLix.Node.Common;

namespace MelviLix.Services.WebRTC
{
    /// <summary>
    /// Only Session static can access available Node methods.
    /// Session static is available when processing the method 
    /// </summary>
    public class WebRTCSession : WebRTCSessionBase
    {
        /// <summary>
        /// Host paths that this session receives pushes for; each path appears at most once.
        /// </summary>
        private readonly List<string> mPushSubscriptions = new List<string>();

        public WebRTCSession(WebRTCServiceBase webRTCService)
            :base(webRTCService)
        {

        }

        public override string ToString()
        {
            return SessionId;
        }

        #region Session Users

        public string Username { get; set; }

        public string UserPath { get; set; }

        #endregion

        #region Access

        /// <summary>
        /// Theme/Area/Page/Panel/Zone list user has Every
        /// </summary>
        public List<NodeHost> ThemeHosts { get; set; }

        /// <summary> 
        /// Actual Host 
        /// </summary>
        public NodeHost ThemeHost2 { get; set; }
        
        #endregion

        public DateTime LastCheck { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// DeviceHost, if Device is registered
        /// </summary>
        public object ClientDevice { get; set; }


        /// <summary>
        /// Returns the live list rather than a copy, so later Subscribe and Unsubscribe calls
        /// change what the caller holds.
        /// </summary>
        public List<string> GetSubscriptions()
        {
            lock (mPushSubscriptions)
            {
                return mPushSubscriptions;
            }
        }
        public void Subscribe(string hostPath)
        {
            lock (mPushSubscriptions)
            {
                if (!mPushSubscriptions.Contains(hostPath))
                    mPushSubscriptions.Add(hostPath);
            }
        }

        public void Unsubscribe(string hostPath)
        {
            lock (mPushSubscriptions)
            {
                // Remove drops only the first match, which is enough because Subscribe never adds
                // duplicates.
                if (mPushSubscriptions.Contains(hostPath))
                    mPushSubscriptions.Remove(hostPath);
            }
        }
    }
}

using System.Collections.Generic;
using SIPSorcery.Net;

namespace MelviLix.Services.WebRTC
{
    /// <summary>
    /// Settings shared by every peer connection the library opens.
    /// </summary>
    public static class WebRTCConfiguration
    {
        /// <summary>
        /// STUN/TURN servers handed to each RTCConfiguration. Empty by default: peers use their
        /// host candidates only; a host that needs a relay adds its servers here before connecting.
        /// </summary>
        public static List<RTCIceServer> IceServers { get; set; } = new List<RTCIceServer>();
    }
}

using System;

namespace MelviLix.Services.WebRTC
{
    /// <summary>
    /// One ICE candidate on its way between two peers through the signalling channel
    /// (server hub or node): the session it belongs to, the client connection it is addressed to,
    /// the candidate text ("candidate:...") and its m-line index.
    /// </summary>
    [Serializable]
    public class IceCandidateData
    {
        public string SessionId { get; set; }
        public string ConnectionId { get; set; }
        public string Candidate { get; set; }
        public ushort Label { get; set; }
    }
}

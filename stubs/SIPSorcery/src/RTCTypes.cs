// STAND-IN for the SIPSorcery.Net WebRTC value types (SIPSorcery is not served on NuGet):
// configuration, certificate, ICE server and candidate, session description, options, the
// connection states, the remote-description result and the data-channel payload kinds. Only the members MelviLix calls.
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SIPSorcery.SIP.App;

namespace SIPSorcery.Net
{
    public class RTCConfiguration
    {
        /// <summary>STUN/TURN servers. The in-process transport reaches its peers directly and needs none.</summary>
        public List<RTCIceServer> iceServers;

        /// <summary>DTLS certificates; the first one's fingerprint is published in the SDP.</summary>
        public List<RTCCertificate> certificates;

        /// <summary>Address the host candidate is gathered on (loopback when null).</summary>
        public IPAddress X_BindAddress;
    }

    public class RTCCertificate
    {
        public X509Certificate2 Certificate;
    }

    /// <summary>A STUN/TURN server entry of <see cref="RTCConfiguration.iceServers"/>.</summary>
    public class RTCIceServer
    {
    }

    /// <summary>A local candidate raised by <see cref="RTCPeerConnection.onicecandidate"/>.</summary>
    public class RTCIceCandidate
    {
        /// <summary>Candidate attribute value without the "candidate:" prefix.</summary>
        public string candidate;
        public ushort sdpMLineIndex;
    }

    /// <summary>A remote candidate handed to <see cref="RTCPeerConnection.addIceCandidate"/>.</summary>
    public class RTCIceCandidateInit
    {
        public string candidate;
        public string sdpMid;
        public ushort sdpMLineIndex;
    }

    public class RTCSessionDescriptionInit
    {
        public SdpType type;
        public string sdp;
    }

    public class RTCOfferOptions
    {
    }

    public class RTCAnswerOptions
    {
    }

    public enum RTCPeerConnectionState
    {
        @new,
        connecting,
        connected,
        disconnected,
        failed,
        closed
    }

    /// <summary>Outcome of applying a remote description.</summary>
    public enum SetDescriptionResultEnum
    {
        OK,
        NoRemoteIceCredentials
    }

    public enum DataChannelPayloadProtocols
    {
        WebRTC_String,
        WebRTC_Binary
    }
}

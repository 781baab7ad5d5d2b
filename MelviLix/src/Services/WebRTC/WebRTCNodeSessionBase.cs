/*
 * Keeps a lock-guarded list of peer sessions keyed by the offer Id and routes every negotiation
 * step to the matching session. GetOfferAsync builds a session, wires its error, candidate and
 * message callbacks, produces the offer and only then registers the session. SetAnswerAsync,
 * OnIceCandidate and CloseSession later look that session up by the Id that travelled with the
 * offer. A session that reports failure is closed and dropped from the list, and SendRaw and
 * SendStr broadcast to every session still listed, while subclasses supply candidate delivery and
 * message handling.
 */
using MelviLix;
using MelviLix.Common;
using MelviLix.Services.WebRTC;
using SIPSorcery.Net;

namespace MelviLix.Services.WebRTC
{
    /// <summary>
    /// Manages WebRTC connections for node-based communications, including session management,
    /// ICE candidate handling, and data transmission between nodes.
    /// </summary>
    /// <remarks>
    /// This class provides a framework for establishing and maintaining WebRTC sessions,
    /// offering functionalities for offer/answer negotiation, ICE candidate processing,
    /// and session lifecycle management. It is designed to be inherited by specific
    /// node implementations that define their own SendIceCandidate behavior.
    /// </remarks>
    [Serializable]
    public abstract class WebRTCNodeSessionBase
    {
        /// <summary>
        /// Guards every read and write of Sessions inside this class: lookups, removals and
        /// broadcasts all take it, but the lock is private, so code outside the class that touches
        /// the public list is not covered.
        /// </summary>
        private readonly object _sessionsLock = new();
        /// <summary>
        /// Created by the first offer, so it is null until then and every member checks for null
        /// before using it; it is left out of JSON serialization.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public List<WebRTCSessionData> Sessions;

        /// <summary>
        /// Sends an ICE candidate to establish WebRTC connectivity between peers.
        /// </summary>
        /// <param name="data">The ICE candidate data containing session information and connection details.</param>
        /// <remarks>
        /// This method must be implemented by derived classes to define how ICE candidates
        /// are transmitted to remote peers in the WebRTC connection establishment process.
        /// </remarks>
        public abstract void SendIceCandidate(IceCandidateData data);

        /// <summary>
        /// Creates a new WebRTC session, generates an SDP offer, and adds the session to the active sessions list.
        /// </summary>
        /// <param name="hostPath">The host path identifier for the WebRTC connection.</param>
        /// <param name="certData">The certificate data containing X509 certificate for SSL/TLS verification.</param>
        /// <returns>A Task containing the WebRTC offer with session information and SDP data.</returns>
        public virtual async Task<WebRTCOffer> GetOfferAsync(string hostPath, CertificateData certData)
        {
            // The fresh GUID becomes the session key: the remote side must echo it as the answer's
            // Id and as each candidate's SessionId, or the lookups below will not find this
            // session.
            var offer = new WebRTCOffer
            {
                Id = Guid.NewGuid().ToString(),
                HostPath = hostPath
            };

            // Overridable factory, so a subclass can return a differently configured session; the
            // handlers below are attached to whatever it returns.
            var session = CreateSessionData();

            // Both handlers are attached before the offer is generated, because local candidates
            // raised during GetOfferAsync are only forwarded if OnSendIceCandidate already has a
            // subscriber.
            session.OnError += OnSessionFailed;
            session.OnSendIceCandidate += SendIceCandidate;
            // Fills offer.SDPOffer and copies offer.Id into session.Id, which every later lookup
            // by Id relies on.
            await session.GetOfferAsync(offer, certData);

            // Messages arriving on the session's data channel are routed to the overridable
            // RTCDataChannelMessage.
            if (session.RequestChannel != null)
                session.RequestChannel.onmessage += RTCDataChannelMessage;

            lock (_sessionsLock)
            {
                // The list is created on first use.
                Sessions ??= [];
                Sessions.Add(session);
            }

            return offer;
        }

        /// <summary>
        /// Synchronously creates a new WebRTC session and generates an SDP offer.
        /// This is a blocking wrapper around GetOfferAsync for non-async contexts.
        /// </summary>
        /// <param name="hostPath">Hostpath identifier for the WebRTC connection</param>
        /// <param name="certData">The certificate data containing X509 certificate for SSL/TLS verification</param>
        /// <returns>WebRTCOffer containing session information and SDP offer</returns>
        public virtual WebRTCOffer GetOffer(string hostPath, CertificateData certData)
             => GetOfferAsync(hostPath, certData).GetAwaiter().GetResult();

        /// <summary>
        /// Creates a new instance of WebRTCSessionData
        /// </summary>
        /// <returns>A new WebRTCSessionData instance</returns>
        protected virtual WebRTCSessionData CreateSessionData()
        {
            return new WebRTCSessionData();
        }

        /// <summary>
        /// Sets the remote session description (SDP answer) for an existing WebRTC session.
        /// </summary>
        /// <param name="par">WebRTC offer containing the SDP answer from the remote peer</param>
        /// <remarks>
        /// This method finds the corresponding session by ID and applies the remote SDP answer,
        /// potentially establishing the WebRTC connection with the remote peer.
        /// </remarks>
        public virtual async Task SetAnswerAsync(WebRTCOffer par)
        {
            // The lookup runs under the lock and the await runs outside it, because C# does not
            // allow await inside a lock block.
            WebRTCSessionData session;
            lock (_sessionsLock)
            {
                session = Sessions?.FirstOrDefault(x => x.Id == par.Id);
            }
            // An unknown or already removed Id is ignored without error.
            if (session != null)
                await session.SetAnswerAsync(par);
        }

        /// <summary>
        /// Synchronously sets the remote session description (SDP answer) for an existing WebRTC session.
        /// This is a blocking wrapper around SetAnswerAsync for non-async contexts.
        /// </summary>
        /// <param name="par">WebRTC offer containing the SDP answer from the remote peer</param>
        public void SetAnswer(WebRTCOffer par)
            => SetAnswerAsync(par).GetAwaiter().GetResult();
        /// <summary>
        /// Handles session failure by closing the session and removing it from the active sessions list.
        /// </summary>
        /// <param name="session">The WebRTC session data that failed</param>
        /// <remarks>
        /// This method is called when a session encounters an error and needs to be cleaned up.
        /// It removes the session from the active sessions collection and closes the underlying connection.
        /// </remarks>
        private void OnSessionFailed(WebRTCSessionData session)
        {
            // Runs when a session reports a failed or closed connection; closing and removing
            // under the lock keeps the broadcasts from iterating the list while it changes.
            lock (_sessionsLock)
            {
                session.Close();
                // Removing a session that CloseSession already removed just returns false, so a
                // double close leaves the list consistent.
                Sessions?.Remove(session);
            }
        }
        /// <summary>
        /// Processes incoming ICE candidate data and forwards it to the appropriate WebRTC session.
        /// </summary>
        /// <param name="data">The ICE candidate data containing session information and candidate details.</param>
        public void OnIceCandidate(IceCandidateData data)
        {
            lock (_sessionsLock)
            {
                // Candidates for an unknown session are dropped here; buffering of early
                // candidates happens inside the session itself.
                var session = Sessions?.FirstOrDefault(x => x.Id == data.SessionId);
                if (session == null)
                    return;
                session?.OnIceCandidate(data);
            }
        }
        /// <summary>
        /// Closes a specific WebRTC session and removes it from the active sessions list.
        /// </summary>
        /// <param name="par">The WebRTC offer containing the session ID to close</param>
        public void CloseSession(WebRTCOffer par)
        {
            lock (_sessionsLock)
            {
                // Unknown Ids return without effect; a found session is disposed first and then
                // unlisted.
                var session = Sessions?.FirstOrDefault(x => x.Id == par.Id);
                if (session == null)
                    return;
                session.Close();
                Sessions?.Remove(session);
            }
        }
        
        /// <summary>
        /// Sends raw data to all active sessions via RTC data channels
        /// </summary>
        /// <param name="rtpPktPayload">The RTP packet payload data to send</param>
        public void SendRaw(byte[] rtpPktPayload)
        {
            lock (_sessionsLock)
            {
                // Before the first offer there is no list and nothing to send.
                if (Sessions == null)
                    return;
                // Every listed session gets the payload; a session without a data channel skips it
                // inside its own SendRaw.
                foreach (var session in Sessions)
                    session.SendRaw(rtpPktPayload);
            }
        }

        /// <summary>
        /// Sends a string message to all active sessions via RTC data channels
        /// </summary>
        /// <param name="message">The string message to send</param>
        public void SendStr(string message)
        {
            lock (_sessionsLock)
            {
                if (Sessions == null)
                    return;
                foreach (var session in Sessions)
                    session.SendStr(message);
            }
        }

        /// <summary>
        /// Default handler ignores all incoming data; GetOfferAsync attaches it to each session's
        /// Request channel, and dc tells an override which channel the bytes came from.
        /// </summary>
        public virtual void RTCDataChannelMessage(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] dataBytes)
        {
        }
    }
}

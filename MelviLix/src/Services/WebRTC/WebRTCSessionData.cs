/*
 * Wraps one SIPSorcery peer connection with a single data channel named Request and drives the
 * offering side of negotiation. GetOfferAsync must run first: it creates the connection, hooks
 * candidate and state events, opens the channel and produces the local offer. Remote candidates
 * that arrive before SetAnswerAsync applies the answer are queued and flushed once the remote
 * description is set. The queue and the _isRemoteDescriptionSet flag share one lock. A failed or
 * closed connection is reported through OnError, and the owner decides what to do with the
 * session.
 */
using System.Net;
using MelviLix.Common;
using SIPSorcery.Net;

namespace MelviLix.Services.WebRTC
{
    /// <summary>
    /// Represents a WebRTC session data containing peer connection information,
    /// session identification, and data channel for communication between peers.
    /// </summary>
    public class WebRTCSessionData
    {
        public delegate void OnErrorDelegate(WebRTCSessionData session);
        public delegate void SendIceCandidateDelegate(IceCandidateData data);

        /// <summary>
        /// Null when the parameterless constructor is used; passed unchanged into the connection
        /// configuration.
        /// </summary>
        private readonly IPAddress? _bindAddress;
        /// <summary>
        /// Doubles as the lock object for both the queue and _isRemoteDescriptionSet, so a
        /// candidate cannot be queued after the flush has already run.
        /// </summary>
        private readonly List<RTCIceCandidateInit> _pendingIceCandidates = new List<RTCIceCandidateInit>();
        /// <summary>
        /// Set to true once in SetAnswerAsync and never reset.
        /// </summary>
        private bool _isRemoteDescriptionSet = false;

        public WebRTCSessionData() { }

        public WebRTCSessionData(IPAddress bindAddress)
        {
            _bindAddress = bindAddress;
        }

        public event SendIceCandidateDelegate? OnSendIceCandidate;
        public event OnErrorDelegate? OnError;
        /// <summary>
        /// Copied from the offer in GetOfferAsync and stamped on every outgoing candidate so the
        /// remote side can address its replies to this session.
        /// </summary>
        public string? Id { get; set; }
        public RTCDataChannel? RequestChannel { get; set; }
        public RTCPeerConnection? RTCPeer;
        /// <summary>
        /// Prepares the WebRTC session by generating an SDP offer and configuring ICE candidates.
        /// </summary>
        /// <param name="par">WebRTC offer parameter containing session configuration.</param>
        /// <param name="certData">Certificate data for secure communications.</param>
        /// <returns>Task representing the asynchronous operation.</returns>
        public async Task GetOfferAsync(WebRTCOfferBase par, CertificateData certData)
        {
            // Id is assigned before any event handler is attached, because the candidate handler
            // reads it.
            Id = par.Id;
            RTCPeer = new RTCPeerConnection(new RTCConfiguration()
            {
                iceServers = WebRTCConfiguration.IceServers,
                X_BindAddress = _bindAddress
            });
            // Each local candidate is forwarded with its m-line index as Label, and its text is
            // prefixed with "candidate:" when the prefix is missing; a value that already starts
            // with it passes unchanged.
            RTCPeer.onicecandidate += (ic) =>
            {
                // Null candidates and empty candidate strings are not forwarded.
                if (ic is not null && !string.IsNullOrEmpty(ic.candidate))
                {
                    // prevent firefox error: 
                    var candidate = ic.candidate.StartsWith("candidate:") ? ic.candidate : $"candidate:{ic.candidate}";
                    OnSendIceCandidate?.Invoke(
                        new IceCandidateData
                        {
                            SessionId = Id,
                            Candidate = candidate,
                            Label = ic.sdpMLineIndex,
                        }
                        );
                }
            };
            // Diagnostics.
            RTCPeer.onconnectionstatechange += (state) =>
            {
                // Both failed and closed raise OnError; the owning node responds by closing the
                // session and removing it from its list.
                if (state == RTCPeerConnectionState.failed || state == RTCPeerConnectionState.closed)
                    OnError?.Invoke(this);
            };
            // The data channel is created before the offer so the generated SDP includes it.
            RequestChannel = await RTCPeer.createDataChannel("Request");

            var offer = RTCPeer.createOffer(new RTCOfferOptions());
            // Setting the local description is what starts local candidate gathering, which feeds
            // the onicecandidate handler above.
            await RTCPeer.setLocalDescription(offer);

            // The offer text is written back into the caller's object rather than returned.
            par.SDPOffer = offer.sdp;
        }

        /// <summary>
        /// Applies the remote peer's SDP answer to complete the WebRTC connection setup.
        /// </summary>
        /// <param name="par">The WebRTC offer containing the SDP answer from the remote peer.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task SetAnswerAsync(WebRTCOfferBase par)
        {
            // Without a peer (GetOfferAsync not yet run), a null argument or an empty answer,
            // nothing happens: the flag stays false and incoming candidates keep queueing.
            if (RTCPeer != null && par != null && !string.IsNullOrEmpty(par.SDPAnswer))
            {
                var answer = SIPSorcery.Net.SDP.ParseSDPDescription(par.SDPAnswer);
                var setResult = RTCPeer.SetRemoteDescription(SIPSorcery.SIP.App.SdpType.answer, answer);
                if (setResult != SetDescriptionResultEnum.OK)
                {
                    OnError?.Invoke(this);
                    return;
                }


                // Add ICE candidates from SDP answer explicitly
                if (answer.Media != null)
                {
                    // Candidates embedded in the answer SDP are added directly, each with sdpMid
                    // "0" and m-line index 0 regardless of which media section held them.
                    foreach (var media in answer.Media)
                    {
                        if (media.IceCandidates != null)
                        {
                            foreach (var candidateLine in media.IceCandidates)
                            {
                                // The same "candidate:" prefix normalization as for local
                                // candidates.
                                var candidate = candidateLine.StartsWith("candidate:")
                                    ? candidateLine
                                    : $"candidate:{candidateLine}";

                                RTCPeer.addIceCandidate(new RTCIceCandidateInit
                                {
                                    candidate = candidate,
                                    sdpMid = "0",
                                    sdpMLineIndex = 0
                                });
                            }
                        }
                    }
                }
                // Setting the flag and flushing under one lock means OnIceCandidate either queues
                // before the flush or adds directly after it, so no candidate is left in between.
                lock (_pendingIceCandidates)
                {
                    _isRemoteDescriptionSet = true;
                    foreach (var candidate in _pendingIceCandidates)
                    {
                        RTCPeer.addIceCandidate(candidate);
                    }
                    _pendingIceCandidates.Clear();
                }

                // The connection is started only after the remote description and all known
                // candidates are in place.
                await RTCPeer.Start();
            }
        }

        /// <summary>
        /// Applies the remote peer's SDP answer and waits for it to complete.
        /// Blocking wrapper around SetAnswerAsync for non-async contexts.
        /// </summary>
        /// <param name="par">The WebRTC offer containing the SDP answer from the remote peer.</param>
        public void SetAnswer(WebRTCOfferBase par)
            => SetAnswerAsync(par).GetAwaiter().GetResult();

        /// <summary>
        /// Closes and disposes the WebRTC peer connection.
        /// </summary>
        public void Close()
        {
            // A no-op if GetOfferAsync never created a peer.
            RTCPeer?.Dispose();
        }

        /// <summary>
        /// Sends raw binary data through the RTC data channel.
        /// </summary>
        /// <param name="data">The binary data to send.</param>
        public void SendRaw(byte[] data)
        {
            // Without a channel the data is silently dropped.
            RequestChannel?.send(data);
        }

        /// <summary>
        /// Processes an ICE candidate received from the remote peer.
        /// </summary>
        /// <param name="data">The ICE candidate data to add to the peer connection.</param>
        public void OnIceCandidate(IceCandidateData data)
        {
            if (data != null && !string.IsNullOrEmpty(data.Candidate))
            {
                // For example, a value without the prefix gets "candidate:" prepended, and one
                // that already has it is kept as is.
                var candidate = data.Candidate.StartsWith("candidate:") ? data.Candidate : $"candidate:{data.Candidate}";
                
                // sdpMid is fixed to "0" while the m-line index comes from the sender's Label.
                var candidateInit = new RTCIceCandidateInit
                {
                    candidate = candidate,
                    sdpMid = "0",
                    sdpMLineIndex = data.Label
                };
                lock (_pendingIceCandidates)
                {
                    // Until the answer has been applied, candidates go to the pending queue that
                    // SetAnswerAsync flushes.
                    if (_isRemoteDescriptionSet && RTCPeer != null)
                    {
                        RTCPeer.addIceCandidate(candidateInit);
                    }
                    else
                    {
                        _pendingIceCandidates.Add(candidateInit);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a string message through the RTC data channel.
        /// </summary>
        /// <param name="data">The string message to send.</param>
        public void SendStr(string data)
        {
            // Uses the same Request channel as SendRaw, sent as a text message.
            RequestChannel?.send(data);
        }
    }
}

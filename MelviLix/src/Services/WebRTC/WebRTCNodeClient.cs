/*
 * Acts as the answering side of a WebRTC connection: it takes an SDP offer and relays traffic on
 * the data channel labelled "Request". InitAsync builds the peer connection and wires its events.
 * It then applies the remote offer, feeds in the candidates embedded in the offer and any queued
 * ones, and creates the answer, publishing it through OnSetSDPAnswer before starting the
 * connection. Local candidates leave through OnSendIceCandidate, while remote ones arrive through
 * OnIceCandidate, which queues them under a lock until the remote description is applied. The
 * _isDisconnected flag, shared by the state handler and Disconnect, limits each connected period
 * to one failure or disconnect notice.
 */
using MelviLix.Common;
using SIPSorcery.Net;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace MelviLix.Services.WebRTC;

public class WebRTCNodeClient
{
    public RTCDataChannel Channel { get; private set; }

    /// <summary>
    /// Read and written only under the lock on _pendingIceCandidates; it decides whether an
    /// incoming remote candidate is added at once or queued.
    /// </summary>
    private bool _isRemoteDescriptionSet = false;
    private readonly List<RTCIceCandidateInit> _pendingIceCandidates = new List<RTCIceCandidateInit>();

    public WebRTCOfferBase Offer { get; }

    public RTCPeerConnection RTCPeer;
    private CertificateData _configCertificateData;

    private readonly IPAddress? _bindAddress;

    // --- Delegates ---
    public delegate void SendIceCandidateDelegate(IceCandidateData data);
    public delegate void SetSDPAnswerDelegate(WebRTCOfferBase offer);

    public delegate void OnErrorDelegate(WebRTCNodeClient client, string error);
    public delegate void OnConnectedDelegate(WebRTCNodeClient client);
    public delegate void OnDisconnectedDelegate(WebRTCNodeClient client);
    public delegate void OnMessageDelegate(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] dataBytes);

    // --- Public Events ---
    public event SendIceCandidateDelegate OnSendIceCandidate;
    public event SetSDPAnswerDelegate OnSetSDPAnswer;
    public event OnErrorDelegate OnError;
    public event OnConnectedDelegate? OnConnected;
    public event OnDisconnectedDelegate? OnDisconnected;
    public event OnMessageDelegate OnRequestChannelMessage;

    public WebRTCNodeClient(WebRTCOfferBase offer, CertificateData certData) : this(offer, certData, null)
    {
    }
    public WebRTCNodeClient(WebRTCOfferBase offer, CertificateData certData, IPAddress? bindAddress)
    {
        Offer = offer;
        _configCertificateData = certData;
        _bindAddress = bindAddress;
    }
    private bool _isDisconnected = false;
    public async Task InitAsync()
    {
        try
        {
            // Returning here leaves RTCPeer null and the remote-description flag false, so later
            // remote candidates keep piling up in the queue.
            if (Offer == null || string.IsNullOrWhiteSpace(Offer.SDPOffer))
            {
                OnError?.Invoke(this, "WebRTC SDP Offer is missing or invalid.");
                return;
            }

            var rtcConfig = new RTCConfiguration
            {
                iceServers = WebRTCConfiguration.IceServers,
                X_BindAddress = _bindAddress
            };

            RTCPeer = new RTCPeerConnection(rtcConfig);

            // --- Event Wiring ---
            RTCPeer.onicecandidate += (ic) =>
            {
                if (ic != null && !string.IsNullOrEmpty(ic.candidate))
                {
                    // Normalises the candidate line, e.g. "1 1 udp ..." becomes "candidate:1 1 udp
                    // ...", while a line that already has the prefix passes through unchanged.
                    string fullCandidate = ic.candidate.StartsWith("candidate:") ? ic.candidate : "candidate:" + ic.candidate;

                    // SessionId ties the candidate to this offer, and Label carries the media line
                    // index cast to ushort.
                    var data = new IceCandidateData
                    {
                        SessionId = Offer.Id,
                        Candidate = fullCandidate,
                        Label = (ushort)ic.sdpMLineIndex 
                    };
                    
                    OnSendIceCandidate?.Invoke(data);
                }
            };

            RTCPeer.ondatachannel += (chan) =>
            {
                // Channels with any other label are ignored, so Channel stays null until a
                // "Request" channel arrives, and SendRaw and SendStr do nothing until then.
                if (chan.label == "Request")
                {
                    Channel = chan;
                    Channel.onmessage += OnMessage;
                    Channel.onerror += (err) => OnError?.Invoke(this, err);
                }
            };

            RTCPeer.onconnectionstatechange += (state) =>
            {
                switch (state)
                {
                    case RTCPeerConnectionState.connected:
                        // Clearing the flag on each connect lets a later failure or drop be
                        // reported again.
                        _isDisconnected = false;
                        OnConnected?.Invoke(this);
                        break;
                    case RTCPeerConnectionState.failed:
                        // A failure is reported through OnError rather than OnDisconnected, and
                        // only once until the next connect.
                        if(!_isDisconnected)
                        {
                            _isDisconnected=true;
                            OnError?.Invoke(this, "Connection failed.");
                        }
                        break;
                    // Disconnect sets the flag before closing, so the closed state it causes
                    // raises no OnDisconnected.
                    case RTCPeerConnectionState.disconnected:
                    case RTCPeerConnectionState.closed:
                        if(!_isDisconnected)
                        {
                            _isDisconnected = true;
                        OnDisconnected?.Invoke(this);
                        }
                        break;
                }
            };
            
            // --- SDP Exchange ---
            var sdp = SIPSorcery.Net.SDP.ParseSDPDescription(Offer.SDPOffer);
            
            // Set Remote Description
            RTCPeer.SetRemoteDescription(SIPSorcery.SIP.App.SdpType.offer, sdp);

            // --- Manual ICE Candidate Injection ---
            // Inject candidates manually to bypass AddIceCandidate's internal state check race conditions.
            // This mimics the behavior of setting them via SDP attribute.
            if (sdp.Media != null)
            {
                // Each candidate from every media section of the offer is added with sdpMid "0"
                // and index 0, whichever section it came from.
                foreach (var media in sdp.Media)
                {
                    if (media.IceCandidates != null)
                    {
                        foreach (var candidateStr in media.IceCandidates)
                        {
                            string fullCandidate = candidateStr.StartsWith("candidate:") ? candidateStr : "candidate:" + candidateStr;
                            var init = new RTCIceCandidateInit 
                            { 
                                candidate = fullCandidate, 
                                sdpMid = "0", 
                                sdpMLineIndex = 0 
                            };
                            
                            RTCPeer.addIceCandidate(init);
                        }
                    }
                }
            }
            
            // Process pending candidates (which we will now queue instead of direct add)
            lock (_pendingIceCandidates)
            {
                // Setting the flag and draining the queue inside the same lock means a candidate
                // from OnIceCandidate is either queued before the drain or added directly after
                // it, so none is skipped.
                _isRemoteDescriptionSet = true;
                foreach (var candidate in _pendingIceCandidates)
                {
                    RTCPeer.addIceCandidate(candidate);
                }
                _pendingIceCandidates.Clear();
            }
            
            // Create Answer
            RTCSessionDescriptionInit answer = RTCPeer.createAnswer(new RTCAnswerOptions());
            
            // Set Local Description - asynchronously
            await RTCPeer.setLocalDescription(answer);

            // Update logic for answer
            Offer.SDPAnswer = answer.sdp;
            // Subscribers receive the same Offer object, now carrying SDPAnswer, only after the
            // local description has been set.
            OnSetSDPAnswer?.Invoke(Offer);
            
            await RTCPeer.Start();
        }
        catch (Exception ex)
        {
            // Every exception in setup ends up here as a message only, and the method never
            // rethrows, so callers learn of failure only through OnError.
            OnError?.Invoke(this, ex.Message);
        }
    }

    /// <summary>
    /// Handed to the "Request" channel's onmessage; it passes each message on unchanged.
    /// </summary>
    private void OnMessage(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] dataBytes)
    {
        OnRequestChannelMessage?.Invoke(dc, protocol, dataBytes);
    }
    

    // Call this method when an ICE candidate is received from the browser
    public void OnIceCandidate(IceCandidateData data)
    {
        if (data != null && !string.IsNullOrEmpty(data.Candidate))
        {
            string fullCandidate = data.Candidate.StartsWith("candidate:") ? data.Candidate : "candidate:" + data.Candidate;
            // The media index comes from the sender's Label, but sdpMid is fixed at "0".
            var init = new RTCIceCandidateInit 
            { 
                candidate = fullCandidate, 
                sdpMid = "0", 
                sdpMLineIndex = data.Label 
            };

            lock (_pendingIceCandidates)
            {
                // Once Disconnect has nulled RTCPeer, candidates are queued here instead of being
                // added.
                if (_isRemoteDescriptionSet && RTCPeer != null)
                {
                    RTCPeer.addIceCandidate(init);
                }
                else
                {
                    _pendingIceCandidates.Add(init);
                }
            }
        }
    }

    public void SendRaw(byte[] data)
    {
        // No-op while no "Request" channel has been received.
        Channel?.send(data, 0, -1);
    }

    public void SendStr(string data)
    {
        Channel?.send(data);
    }
    

    /// <summary>
    /// The flag is set before close so that the resulting state change stays silent, and nulling
    /// RTCPeer makes later calls through the null-conditional skip it.
    /// </summary>
    public void Disconnect()
    {
        _isDisconnected = true;
        RTCPeer?.close();
        RTCPeer = null;
    }
}

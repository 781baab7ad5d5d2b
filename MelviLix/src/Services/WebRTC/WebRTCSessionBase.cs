/*
 * Runs the server side of one client's WebRTC peer connection and routes its data channels to the
 * service. ClientConnect must come first: it builds the peer from the client's SDP offer, passes
 * the answer to the server and wires the ICE, channel and state handlers; OnIceCandidate, Start
 * and Stop then act on that peer. Messages on the Request, Download and Upload channels are JSON
 * requests given to WebService.ProcessRTCRequest, and each result is streamed back on the same
 * channel. A message named "Resume" does not start a request; it releases the sender waiting on
 * the current one. The Status and Push channels carry outbound status text and pushed images, and
 * SetCulture derives the session's formatting culture.
 */
using System;
using System.Text;
using MelviLix.Helpers;
using Instance = MelviLix.Helpers.Instance;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using SIPSorcery.Net;
using SIPSorcery.SIP.App;
using SIPSorcery.Sys;

namespace MelviLix.Services.WebRTC
{
    public abstract class WebRTCSessionBase : IWebRTCSession
    {
        public WebRTCServiceBase WebService;
        
        public Guid UserId;
        public Guid DeviceId;

        public IServer Server => Instance.NORSAVANServerInstance.Server;
        /// <summary>
        /// SessionId and Config read ServerConnect, so they throw NullReferenceException until
        /// ClientConnect has set it.
        /// </summary>
        public string SessionId => ServerConnect.SessionId;
        public bool Config => ServerConnect.Subject == "Config";

        private RTCPeerConnection mRTCPeer;
        private RTCDataChannel mRequestChannel;
        private RTCDataChannel mDownloadChannel;
        private RTCDataChannel mUploadChannel;
        private RTCDataChannel mStatusChannel;
        private RTCDataChannel mPushChannel;

        public ServerConnect ServerConnect;

        protected WebRTCSessionBase(WebRTCServiceBase webRTCService)
        {
            WebService = webRTCService;
        }

        public override string ToString()
        {
            return SessionId;
        }

        #region Session languages, region

        public System.Globalization.CultureInfo Language { get; set; }

        public System.Globalization.CultureInfo Region { get; set; }

        #endregion

        public event OnSessionRemoveDelegate OnSessionFailed;

        public void ClientConnect(ServerConnect par)
        {
            ServerConnect = par;
            UserId = par.UserId;
            DeviceId = par.DeviceId;

            // The peer presents the server's certificate and uses the configured ICE servers.
            mRTCPeer = new RTCPeerConnection(
                new RTCConfiguration
                {
                    certificates = new System.Collections.Generic.List<RTCCertificate>()
                    {
                        new RTCCertificate()
                        {
                            Certificate = Instance.NORSAVANServerInstance.Server.ServerCertificate
                        }
                    },
                    iceServers = WebRTCConfiguration.IceServers
                });
            
            mRTCPeer.onicecandidate += (ic) =>
            {
                // Candidates found before the local description exists are skipped.
                if (mRTCPeer?.localDescription == null)
                    return;
                
                if (!string.IsNullOrEmpty(ic.candidate))
                {
                    Server.Debug("onicecandidate: " + ic.candidate);
                    // The candidate is relayed through the server with a "candidate:" prefix added
                    // to its text, together with the session id, the client connection id and the
                    // m-line index.
                    Server.SendIceCandidate(new IceCandidateData()
                    {
                        SessionId = par.SessionId,
                        ConnectionId = par.ClientConnectionId,
                        Candidate = "candidate:" + ic.candidate,
                        Label = ic.sdpMLineIndex
                    });
                }
            };
            
            // Channels are matched by label only, and any other label is ignored. Status gets no
            // message handler because it is used only for sending.
            mRTCPeer.ondatachannel += (chan) =>
            {
                if (chan.label == "Request")
                {
                    mRequestChannel = chan;
                    mRequestChannel.onmessage += OnRequest;
                }
                if (chan.label == "Download")
                {
                    mDownloadChannel = chan;
                    mDownloadChannel.onmessage += OnDownloadRequest;
                }
                if (chan.label == "Upload")
                {
                    mUploadChannel = chan;
                    mUploadChannel.onmessage += OnUploadRequest;
                }
                if (chan.label == "Status")
                {
                    mStatusChannel = chan;
                }
                if (chan.label == "Push")
                {
                    mPushChannel = chan;
                    mPushChannel.onmessage += OnPush;
                }
            };

            // Only the failed state raises OnSessionFailed; other states raise nothing here.
            mRTCPeer.onconnectionstatechange += (state) =>
            {
                if (state == RTCPeerConnectionState.failed)
                {
                    OnSessionFailed?.Invoke(this);
                }
            };
            // The offer must be applied before createAnswer. The answer SDP is put on par and sent
            // through Server.ClientStart before setLocalDescription.
            mRTCPeer.SetRemoteDescription(SdpType.offer, SDP.ParseSDPDescription(par.SDPOffer));
            var answer = mRTCPeer.createAnswer(new RTCAnswerOptions());
            
            par.SDPAnswer = answer.sdp;

            Server.ClientStart(par);

            mRTCPeer.setLocalDescription(answer);
        }

        public void OnIceCandidate(IceCandidateData data)
        {
            var iceCand = new RTCIceCandidateInit
            {
                candidate = data.Candidate,
                sdpMLineIndex = data.Label
            };
            // Candidates that arrive before ClientConnect or after Stop are ignored because
            // mRTCPeer is null.
            mRTCPeer?.addIceCandidate(iceCand);
        }

        public void Start()
        {
            mRTCPeer?.Start();
        }

        /// <summary>
        /// Clears the peer so that later Start and OnIceCandidate calls do nothing, and a second
        /// Stop does nothing either.
        /// </summary>
        public void Stop()
        {
            if (mRTCPeer != null)
            {
                mRTCPeer.close();
                mRTCPeer.Dispose();
                mRTCPeer = null;
            }
        }

        #region Requests

        /// <summary>
        /// Latest request on the Request channel; a new request replaces it, so a Resume reaches
        /// only the most recent one.
        /// </summary>
        private WebRTCRequest mRequest;
        private void OnRequest(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] data)
        {
            var comm = JSSer.Deserialize<WebRTCRequest>(Encoding.UTF8.GetString(data));
            // "Resume" is flow control from the client that releases SendResult's wait after a
            // full 64 KB chunk.
            if (comm.Name == "Resume" && mRequest != null)
            {
                mRequest.Resume();
                return;
            }
            mRequest = comm;
            Server.Debug($"RTC OnRequest: {mRequest.Name} - Post Len: {mRequest.Post?.Length}");

            // The service method runs synchronously inside the channel's message handler. A null
            // result means no method matched, and no reply is sent.
            var result = WebService.ProcessRTCRequest(this, mRequest);
            if (result == null)
                return;
            Server.Debug($"RTC SendResult: {result.Name} - Data Len: {result.Stream?.Length}");
            // The response object becomes the JSON header and its Stream the binary payload.
            mRequest.SendResult(mRequestChannel, result, result.Stream);
        }

        private WebRTCRequest mDownloadRequest;
        /// <summary>
        /// Follows the same flow as OnRequest, but keeps its own current request so that downloads
        /// are resumed separately from ordinary requests.
        /// </summary>
        private void OnDownloadRequest(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] data)
        {
            var comm = JSSer.Deserialize<WebRTCRequest>(Encoding.UTF8.GetString(data));
            if (comm.Name == "Resume" && mDownloadRequest != null)
            {
                mDownloadRequest.Resume();
                return;
            }
            mDownloadRequest = comm;
            Server.Debug($"RTC OnDownload: {mDownloadRequest.Name} - Post: {mDownloadRequest.Post}");

            var result = WebService.ProcessRTCRequest(this, mDownloadRequest);
            if (result == null)
                return;
            Server.Debug($"RTC SendResult: {result.Name} - Data Len: {result.Stream?.Length}");
            mDownloadRequest.SendResult(mDownloadChannel, result, result.Stream);
        }

        private WebRTCRequest mUploadRequest;
        private void OnUploadRequest(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] data)
        {
            // String messages are request headers or Resume, and any binary message is a chunk of
            // the current upload.
            if (protocol == DataChannelPayloadProtocols.WebRTC_String)
            {
                var comm = JSSer.Deserialize<WebRTCRequest>(Encoding.UTF8.GetString(data));
                if (comm.Name == "Resume" && mUploadRequest != null)
                {
                    mUploadRequest.Resume();
                    return;
                }
                mUploadRequest = comm;
                // With a payload, processing waits until OnDataMessage has collected DataLength
                // bytes, and the method receives UploadedStream as its last argument. A header
                // with DataLength 0 is stored but not processed here.
                if (mUploadRequest.DataLength > 0)
                {
                    mUploadRequest.Init();
                    mUploadRequest.UploadedStreamEnd = () =>
                    {
                        var result = WebService.ProcessRTCRequest(this, mUploadRequest);
                        // The result is null when no method matched, and SendResult then sends
                        // nothing.
                        mUploadRequest.SendResult(mUploadChannel, result, result?.Stream);
                    };
                }
            }
            else
            {
                // Binary chunks that arrive before any header are dropped by the null check.
                mUploadRequest?.OnDataMessage(data);
            }
        }
        #endregion

        public void SendStatus(string jsonData)
        {
            // Does nothing until the client has opened the Status channel.
            mStatusChannel?.send(jsonData);
        }
        
        #region Push

        private void OnPush(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] data)
        {
            var comm = JSSer.Deserialize<WebRTCRequest>(Encoding.UTF8.GetString(data));

            // The Push channel acts only on Resume, which releases the image that is currently
            // being pushed.
            if (comm?.Name == "Resume" && mSendImage != null)
            {
                mSendImage.Resume();
            }
        }

        private PushDataBase mSendImage = null;

        /// <summary>
        /// A new image starts only when none is active or the previous push has completed;
        /// otherwise it is dropped, not queued.
        /// </summary>
        public void SendImage(PushData com, byte[] data)
        {
            if (mSendImage == null || mSendImage.Completed)
            {
                mSendImage = com;
                mSendImage.Push(mPushChannel, com, data);
            }
        }
        #endregion


        public void SetCulture(System.Globalization.CultureInfo lang)
        {
            if (lang != null)
            {
                // An unchanged language name leaves Language and Region as they are.
                if (Language?.Name != lang.Name)
                {
                    Language = lang;
                    // Region starts as the specific culture for the language; for example, "en"
                    // gives en-US.
                    Region = System.Globalization.CultureInfo.CreateSpecificCulture(Language.Name);
                    // When the configuration is an IBuilding with a region, number and date
                    // formats come from that region, while day and month names come from the
                    // language. Each step is tried on its own, so a failure in one still lets the
                    // other run. For example, language fr with building region de-CH gives Swiss
                    // patterns with French month names.
                    if (Instance.NORSAVANServerInstance.Server.Configuration is MelviLix.Node.Common.IBuilding building && building.Region != null)
                    {
                        //Region from custom settings
                        try
                        {
                            // An unknown region name throws CultureNotFoundException, which is
                            // logged, and the defaults from the language remain.
                            var culture = new System.Globalization.CultureInfo(building.Region.Name);
                            Region.NumberFormat = culture.NumberFormat;
                            Region.DateTimeFormat = culture.DateTimeFormat;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("1: " + e);
                        }

                        //Region from Language
                        try
                        {
                            var culture = new System.Globalization.CultureInfo(Language.Name);
                            Region.DateTimeFormat.AbbreviatedDayNames = culture.DateTimeFormat.AbbreviatedDayNames;
                            Region.DateTimeFormat.AbbreviatedMonthGenitiveNames = culture.DateTimeFormat.AbbreviatedMonthGenitiveNames;
                            Region.DateTimeFormat.AbbreviatedMonthNames = culture.DateTimeFormat.AbbreviatedMonthNames;
                            Region.DateTimeFormat.DayNames = culture.DateTimeFormat.DayNames;
                            Region.DateTimeFormat.MonthGenitiveNames = culture.DateTimeFormat.MonthGenitiveNames;
                            Region.DateTimeFormat.MonthNames = culture.DateTimeFormat.MonthNames;
                            Region.DateTimeFormat.ShortestDayNames = culture.DateTimeFormat.ShortestDayNames;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("2: " + e);
                        }
                    }
                }
            }
        }
    }
}

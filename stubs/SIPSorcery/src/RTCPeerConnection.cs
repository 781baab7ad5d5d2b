// STAND-IN for SIPSorcery.Net.RTCPeerConnection (SIPSorcery is not served on NuGet). A plain
// in-process peer connection: every instance registers under its own ICE user fragment, which
// its offer/answer SDP carries (a=ice-ufrag). Two instances connect once each has the other's
// description, both have been started, the ICE passwords match and at least one side knows a
// host candidate of the other (from the SDP or from addIceCandidate). Then their data channels
// are paired by label and messages flow between them inside the process. Only the members
// MelviLix calls are public.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using SIPSorcery.SIP.App;

namespace SIPSorcery.Net
{
    public class RTCPeerConnection : IDisposable
    {
        /// <summary>Time from Start until the connection is given up as failed.</summary>
        internal const int IceTimeoutMilliseconds = 15000;

        /// <summary>Time a connection stays disconnected (remote gone) before it counts as failed.</summary>
        internal const int ConsentTimeoutMilliseconds = 5000;

        /// <summary>Guards the registry and the state of all peer connections and channels.</summary>
        internal static readonly object Sync = new object();

        /// <summary>Peer connections of this process by ICE user fragment.</summary>
        private static readonly Dictionary<string, RTCPeerConnection> Registry = new Dictionary<string, RTCPeerConnection>();

        private static int _nextPort = 50000;

        internal readonly EventQueue Events = new EventQueue();

        private readonly RTCConfiguration _config;
        private readonly string _ufrag;
        private readonly string _pwd;
        private readonly string _sessionId;
        private readonly string _hostCandidate;
        private readonly IPAddress _hostAddress;
        private readonly int _hostPort;
        private readonly string _fingerprint;

        private readonly List<RTCDataChannel> _channels = new List<RTCDataChannel>();
        private readonly HashSet<string> _remoteCandidates = new HashSet<string>();
        private ushort _nextStreamId;

        private RTCPeerConnectionState _state = RTCPeerConnectionState.@new;
        private bool _started;
        private bool _candidatesRaised;
        private string _remoteUfrag;
        private string _remotePwd;
        private RTCPeerConnection _remotePeer;
        private Timer _timer;
        private int _timerGeneration;

        public RTCPeerConnection(RTCConfiguration configuration)
        {
            _config = configuration ?? new RTCConfiguration();
            _ufrag = Guid.NewGuid().ToString("N");
            _pwd = Guid.NewGuid().ToString("N");
            _sessionId = (BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0) >> 2).ToString();
            _hostAddress = _config.X_BindAddress ?? IPAddress.Loopback;
            _hostPort = Interlocked.Increment(ref _nextPort);
            // RFC 5245 host candidate: foundation, component, transport, priority, address, port, type.
            _hostCandidate = $"1 1 udp 2130706431 {_hostAddress} {_hostPort} typ host generation 0";
            _fingerprint = Fingerprint(_config.certificates?.FirstOrDefault()?.Certificate?.RawData);

            lock (Sync)
            {
                Registry[_ufrag] = this;
            }
        }

        public event Action<RTCIceCandidate> onicecandidate;

        public event Action<RTCDataChannel> ondatachannel;

        public event Action<RTCPeerConnectionState> onconnectionstatechange;

        /// <summary>The description passed to <see cref="setLocalDescription"/>; null before.</summary>
        public RTCSessionDescriptionInit localDescription { get; private set; }

        public RTCSessionDescriptionInit createOffer(RTCOfferOptions options)
        {
            return new RTCSessionDescriptionInit { type = SdpType.offer, sdp = BuildSdp("actpass").ToString() };
        }

        public RTCSessionDescriptionInit createAnswer(RTCAnswerOptions options)
        {
            lock (Sync)
            {
                if (_remoteUfrag == null)
                    throw new InvalidOperationException("An answer needs the remote offer: call SetRemoteDescription first.");
            }
            return new RTCSessionDescriptionInit { type = SdpType.answer, sdp = BuildSdp("active").ToString() };
        }

        public Task setLocalDescription(RTCSessionDescriptionInit description)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            bool raise;
            lock (Sync)
            {
                ThrowIfClosed();
                localDescription = description;
                raise = !_candidatesRaised;
                _candidatesRaised = true;
            }

            // Setting the local description starts gathering: the host candidate is trickled.
            if (raise)
            {
                var candidate = new RTCIceCandidate { candidate = _hostCandidate, sdpMLineIndex = 0 };
                Events.Post(() => onicecandidate?.Invoke(candidate));
            }

            TryConnect();
            return Task.CompletedTask;
        }

        public SetDescriptionResultEnum SetRemoteDescription(SdpType type, SDP sessionDescription)
        {
            if (sessionDescription == null)
                throw new ArgumentNullException(nameof(sessionDescription));

            lock (Sync)
            {
                ThrowIfClosed();
                _remoteUfrag = sessionDescription.IceUfrag;
                _remotePwd = sessionDescription.IcePwd;
                foreach (var media in sessionDescription.Media)
                {
                    foreach (var candidate in media.IceCandidates)
                        AddRemoteCandidate(candidate);
                }
            }
            TryConnect();
            return _remoteUfrag == null || _remotePwd == null ? SetDescriptionResultEnum.NoRemoteIceCredentials : SetDescriptionResultEnum.OK;
        }

        public void addIceCandidate(RTCIceCandidateInit candidateInit)
        {
            // A null or blank candidate marks the end of the remote candidates.
            if (candidateInit == null || string.IsNullOrWhiteSpace(candidateInit.candidate))
                return;

            lock (Sync)
            {
                if (_state == RTCPeerConnectionState.closed)
                    return;
                AddRemoteCandidate(candidateInit.candidate);
            }
            TryConnect();
        }

        public Task<RTCDataChannel> createDataChannel(string label)
        {
            lock (Sync)
            {
                ThrowIfClosed();
                var channel = new RTCDataChannel(this, label, _nextStreamId++);
                _channels.Add(channel);
                if (_remotePeer != null)
                    _remotePeer.OpenRemoteChannel(channel);
                return Task.FromResult(channel);
            }
        }

        public Task Start()
        {
            lock (Sync)
            {
                ThrowIfClosed();
                if (_started)
                    return Task.CompletedTask;
                _started = true;
                SetState(RTCPeerConnectionState.connecting);
                StartTimer(IceTimeoutMilliseconds);
            }
            TryConnect();
            return Task.CompletedTask;
        }

        public void close()
        {
            lock (Sync)
            {
                if (_state == RTCPeerConnectionState.closed)
                    return;
                StopTimer();
                var remote = _remotePeer;
                _remotePeer = null;
                foreach (var channel in _channels)
                    channel.Partner = null;
                SetState(RTCPeerConnectionState.closed);
                Registry.Remove(_ufrag);
                remote?.OnRemoteClosed(this);
            }
        }

        public void Dispose()
        {
            close();
        }

        #region In-process transport

        private SDP BuildSdp(string setup)
        {
            var media = new SDPMediaAnnouncement
            {
                MediaType = "application",
                Port = 9,
                Transport = "UDP/DTLS/SCTP",
                MediaFormat = "webrtc-datachannel",
                MediaID = "0",
                IceUfrag = _ufrag,
                IcePwd = _pwd,
                DtlsFingerprint = _fingerprint,
                DtlsSetup = setup
            };
            media.IceCandidates.Add(_hostCandidate);
            var sdp = new SDP { SessionId = _sessionId, IceUfrag = _ufrag, IcePwd = _pwd, DtlsFingerprint = _fingerprint, DtlsSetup = setup };
            sdp.Media.Add(media);
            return sdp;
        }

        private static string Fingerprint(byte[] certificate)
        {
            if (certificate == null)
                return null;
            using (var sha = SHA256.Create())
                return "sha-256 " + BitConverter.ToString(sha.ComputeHash(certificate)).Replace('-', ':');
        }

        /// <summary>Keeps the transport address (address and port) of a remote candidate.</summary>
        private void AddRemoteCandidate(string candidate)
        {
            var text = candidate.Trim();
            if (text.StartsWith("candidate:", StringComparison.Ordinal))
                text = text.Substring("candidate:".Length);
            // foundation component transport priority address port "typ" type ...
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 8 || parts[6] != "typ" || !int.TryParse(parts[5], out var port))
                return;
            _remoteCandidates.Add($"{parts[4]} {port}");
        }

        private bool KnowsCandidateOf(RTCPeerConnection other)
        {
            return _remoteCandidates.Contains($"{other._hostAddress} {other._hostPort}");
        }

        /// <summary>Connects this peer with its remote once both sides are ready (see the file header).</summary>
        private void TryConnect()
        {
            lock (Sync)
            {
                if (_state != RTCPeerConnectionState.connecting || _remoteUfrag == null)
                    return;
                if (!Registry.TryGetValue(_remoteUfrag, out var remote) || remote == this)
                    return;
                if (remote._state != RTCPeerConnectionState.connecting || remote._remoteUfrag != _ufrag)
                    return;
                // ICE credentials: each side must hold the other's password.
                if (_remotePwd != remote._pwd || remote._remotePwd != _pwd)
                    return;
                if (!KnowsCandidateOf(remote) && !remote.KnowsCandidateOf(this))
                    return;

                _remotePeer = remote;
                remote._remotePeer = this;
                StopTimer();
                remote.StopTimer();
                SetState(RTCPeerConnectionState.connected);
                remote.SetState(RTCPeerConnectionState.connected);

                foreach (var channel in _channels.Where(c => c.Partner == null).ToList())
                    remote.OpenRemoteChannel(channel);
                foreach (var channel in remote._channels.Where(c => c.Partner == null).ToList())
                    OpenRemoteChannel(channel);
            }
        }

        /// <summary>Creates this side's end of a channel the remote peer opened and announces it.</summary>
        private void OpenRemoteChannel(RTCDataChannel remoteChannel)
        {
            var channel = new RTCDataChannel(this, remoteChannel.label, remoteChannel.StreamId);
            _channels.Add(channel);
            channel.Partner = remoteChannel;
            remoteChannel.Partner = channel;
            Events.Post(() => ondatachannel?.Invoke(channel));
        }

        private void OnRemoteClosed(RTCPeerConnection remote)
        {
            if (_remotePeer != remote)
                return;
            _remotePeer = null;
            foreach (var channel in _channels)
                channel.Partner = null;
            if (_state == RTCPeerConnectionState.connected)
            {
                SetState(RTCPeerConnectionState.disconnected);
                StartTimer(ConsentTimeoutMilliseconds);
            }
        }

        /// <summary>Changes the state (caller holds <see cref="Sync"/>) and queues the event.</summary>
        private void SetState(RTCPeerConnectionState state)
        {
            if (_state == state)
                return;
            _state = state;
            Events.Post(() => onconnectionstatechange?.Invoke(state));
        }

        private void StartTimer(int milliseconds)
        {
            StopTimer();
            _timer = new Timer(OnTimeout, ++_timerGeneration, milliseconds, Timeout.Infinite);
        }

        private void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>ICE gave up: connecting too long, or the remote stayed away while disconnected.</summary>
        private void OnTimeout(object generation)
        {
            lock (Sync)
            {
                // A timer replaced or stopped after it fired has nothing more to say.
                if ((int)generation != _timerGeneration || _timer == null)
                    return;
                if (_state == RTCPeerConnectionState.connecting || _state == RTCPeerConnectionState.disconnected)
                {
                    StopTimer();
                    SetState(RTCPeerConnectionState.failed);
                }
            }
        }

        private void ThrowIfClosed()
        {
            if (_state == RTCPeerConnectionState.closed)
                throw new ObjectDisposedException(nameof(RTCPeerConnection), "The peer connection is closed.");
        }

        #endregion
    }
}

// STAND-IN for SIPSorcery.Net.RTCDataChannel (SIPSorcery is not served on NuGet). A channel is
// paired with the channel of the same label on the remote in-process peer connection once the
// connection is up; send hands a copy of the message to the remote channel's onmessage, in order,
// on the remote peer's event thread. Only the members MelviLix calls.
using System;
using System.Text;

namespace SIPSorcery.Net
{
    public delegate void OnDataChannelMessageDelegate(RTCDataChannel dc, DataChannelPayloadProtocols protocol, byte[] data);

    public class RTCDataChannel
    {
        private readonly RTCPeerConnection _peer;

        /// <summary>The other end (on the remote peer connection); null until connected and after close.</summary>
        internal RTCDataChannel Partner;

        internal readonly ushort StreamId;

        internal RTCDataChannel(RTCPeerConnection peer, string label, ushort streamId)
        {
            _peer = peer;
            this.label = label;
            StreamId = streamId;
        }

        public string label { get; }

        public event OnDataChannelMessageDelegate onmessage;

        public event Action<string> onerror;

        internal bool IsOpen => Partner != null;

        public void send(string message)
        {
            Send(DataChannelPayloadProtocols.WebRTC_String, Encoding.UTF8.GetBytes(message ?? string.Empty));
        }

        public void send(byte[] data)
        {
            send(data, 0, data?.Length ?? 0);
        }

        /// <summary>Sends <paramref name="length"/> bytes from <paramref name="offset"/>; a negative length sends the rest of the array.</summary>
        public void send(byte[] data, int offset, int length)
        {
            data ??= new byte[0];
            if (length < 0)
                length = data.Length - offset;
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException(nameof(length), "Offset and length must lie within the data.");

            // The caller may reuse its buffer at once: the message travels as a copy.
            var copy = new byte[length];
            Buffer.BlockCopy(data, offset, copy, 0, length);
            Send(DataChannelPayloadProtocols.WebRTC_Binary, copy);
        }

        private void Send(DataChannelPayloadProtocols protocol, byte[] payload)
        {
            RTCDataChannel partner;
            lock (RTCPeerConnection.Sync)
            {
                partner = Partner;
            }

            if (partner == null)
            {
                _peer.Events.Post(() => onerror?.Invoke($"Data channel '{label}' is not open."));
                return;
            }

            partner._peer.Events.Post(() => partner.onmessage?.Invoke(partner, protocol, payload));
        }
    }
}

using System.Collections.Generic;
using MelviLix.Node.Common;

namespace MelviLix.Drivers
{
    public abstract partial class NORSAVANWebSocketClient
    {
        /// <summary>
        /// WebSocket driver of <paramref name="device"/> for the server at <paramref name="uri"/> (ws:// or wss://).
        /// </summary>
        protected NORSAVANWebSocketClient(NodeBaseDevice device, string uri) : base(device)
        {
            mDevice = device;
            mUri = uri;
            _buffer = new List<byte>();
        }
    }
}

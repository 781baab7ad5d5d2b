/*
 * Wraps a UdpClient bound to a local endpoint and sends every queued item as one datagram to a
 * fixed remote address and port. OpenAsync binds the socket, enables broadcast and starts a
 * receive loop that keeps one BeginReceive pending. Each callback ends the receive, logs the
 * datagram, passes non-empty ones with the sender endpoint to OnReceiveAsync and then rearms. Open
 * failures reconnect after 30000 ms and receive failures after 3000 ms, while CloseAsync nulls the
 * client, which stops the loop at the next callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;

namespace MelviLix.Drivers
{
    /// <summary>
    /// Basic UDP implementation that is based on UdpClient. It can send data and supports broadcast.
    /// </summary>
    public abstract class NORSAVANUdpClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private UdpClient mClient;

        private int mLocalPort;

        private readonly AddressFamily mAddressFamily;

        public IPEndPoint LocalEndpoint;

        private readonly string mRemoteAddress;

        private readonly int mRemotePort;

        public abstract Task OnReceiveAsync(byte[] data, int length, IPEndPoint senderAddress);

        protected NORSAVANUdpClient(NodeBaseDevice device, string remoteAddress, int remotePort, int localPort, AddressFamily addressFamily = AddressFamily.InterNetwork) : base(device)
        {
            mDevice = device;
            mAddressFamily = addressFamily;
            mLocalPort = localPort;

            // The wildcard address matches the chosen family, so an IPv6 client binds to IPv6Any
            // and any other family to Any; a local port of 0 lets the OS choose.
            LocalEndpoint = mAddressFamily == AddressFamily.InterNetworkV6 ? new IPEndPoint(IPAddress.IPv6Any, localPort) : new IPEndPoint(IPAddress.Any, localPort);

            mRemoteAddress = remoteAddress;
            mRemotePort = remotePort;
        }

        protected override async Task OpenAsync()
        {
            try
            {
                mClient = new UdpClient(mAddressFamily);
                mClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
                mClient.Client.Bind(LocalEndpoint);
                mClient.EnableBroadcast = true;
                // The bound port is read back so that a requested port of 0 is replaced by the
                // port the OS assigned.
                mLocalPort = ((IPEndPoint) mClient.Client.LocalEndPoint).Port;

                // Receiving is armed before base.OpenAsync and ConnectionEstablished run.
                WaitForData();

                await base.OpenAsync();
                ConnectionEstablished();
            }
            catch (Exception ex)
            {
                // Any failure while creating or binding the socket, such as a port already in use,
                // becomes a reconnect rather than an exception for the caller.
                Reconnect($"{nameof(OpenAsync)}: {ex}", 30000);
            }
        }

        protected override async Task CloseAsync()
        {
            await base.CloseAsync();

            if (mClient != null)
            {
                try
                {
                    mClient.Close();
                }
                catch (Exception)
                {
                    // ignored
                }

                mClient = null;
            }
        }

        protected override async Task WriteItemAsync(QueueItem item, System.Threading.CancellationToken ct)
        {
            // Each item becomes exactly one datagram, addressed by the stored host string and port
            // on every send; nothing here waits for an answer.
            await mClient.SendAsync(item.Data, item.Data.Length, mRemoteAddress, mRemotePort);
        }

        internal async Task ReadAsync()
        {
            IPEndPoint ip = null;
            // Blocks until a datagram arrives; Receive fills in the sender endpoint.
            var data = mClient.Receive(ref ip);
            await OnReceiveAsync(data, data.Length, ip);
        }

        private void WaitForData()
        {
            try
            {
                if(mClient == null) return;
                mClient.BeginReceive(OnDataReceived, null);
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(WaitForData)}: {ex}", 3000);
            }
        }

        /// <summary>
        /// Asynchronous callback method called when data is received UDP socket
        /// </summary>
        /// <param name="asyn">Asynchronous result.</param>
        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                // A cleared client means CloseAsync has run; returning without rearming ends the
                // loop.
                if(mClient == null) return;
                
                IPEndPoint ip = null;
                var receivedBytes = mClient.EndReceive(asyn, ref ip);

                mDevice.WriteDebug(DebugLogSourceType.Read, "Receive", receivedBytes, DebugEncoding);

                // An empty datagram is logged but not dispatched, and the loop is still rearmed.
                if (receivedBytes.Length > 0)
                    OnReceiveAsync(receivedBytes, receivedBytes.Length, ip).GetAwaiter().GetResult();

                WaitForData();
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(OnDataReceived)}: {ex}", 3000);
            }
        }
    }
}

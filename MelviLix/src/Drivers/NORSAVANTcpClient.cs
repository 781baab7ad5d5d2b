/*
 * Connects a TCP client to a fixed address and port and turns the socket into a driver connection
 * with a continuous receive loop. OpenAsync creates the client, stores it in mClient before
 * dialing, and bounds the dial with ConnectTimeout. The stored reference is the identity that
 * CloseAsync clears and that every read callback compares against. Received bytes go to the Parser
 * or, without one, to OnReceiveAsync as a trimmed copy, after which the next read starts. A
 * dropped socket, a zero-byte read or any error calls Reconnect with 3000 ms.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;

namespace MelviLix.Drivers
{
    /// <summary>
    /// Base class for TCP clients.
    /// </summary>
    public abstract class NORSAVANTcpClient : DriverBaseParser
    {
        private TcpClient mClient;

        private readonly string mAddress;

        private readonly int mPort;

        /// <summary>
        /// Gets the read timeout in milliseconds
        /// </summary>
        public virtual int ReceiveTimeout => 5000;

        /// <summary>
        /// Gets the write timeout in milliseconds
        /// </summary>
        public virtual int SendTimeout => 5000;

        /// <summary>
        /// Gets the connect timeout in milliseconds. This covers the TCP handshake
        /// when dialing via <see cref="ConnectSocketAsync"/>.
        /// </summary>
        public virtual int ConnectTimeout => 5000;

        /// <summary>
        /// One 64 KiB buffer for all reads; its length also sets the socket's send and receive
        /// buffer sizes in OpenAsync.
        /// </summary>
        private readonly byte[] mRecBuffer = new byte[1024 * 64];

        protected NORSAVANTcpClient(NodeBaseDevice device, string address, int port) : base(device)
        {
            mPort = port;
            mAddress = address;
        }

        /// <summary>
        /// Connects the TCP socket to the configured remote endpoint.
        /// </summary>
        protected virtual Task ConnectSocketAsync(TcpClient client, CancellationToken ct)
        {
            // Task.Delay(-1, ct) never finishes on its own and only ends, as cancelled, when ct
            // fires; WhenAny picks whichever task completes first and Unwrap surfaces its outcome.
            // A timeout therefore throws OperationCanceledException, while a connect failure
            // rethrows the socket error. The connect attempt itself is not cancelled; OpenAsync
            // disposes the client on timeout.
            return Task.WhenAny(client.ConnectAsync(mAddress, mPort), Task.Delay(-1, ct)).Unwrap();
        }

        protected override async Task OpenAsync()
        {
            var client = new TcpClient
            {
                ReceiveBufferSize = mRecBuffer.Length,
                SendBufferSize = mRecBuffer.Length,
                ReceiveTimeout = ReceiveTimeout,
                SendTimeout = SendTimeout,
                NoDelay = true
            };

            // Stored before dialing so a CloseAsync during the connect can clear it; the reference
            // check after the connect relies on this to notice the change.
            mClient = client;

            try
            {
                // The timeout source is disposed as soon as the dial finishes, so ConnectTimeout
                // bounds only the handshake and not later traffic.
                using (var connectCts = new CancellationTokenSource(ConnectTimeout))
                {
                    await ConnectSocketAsync(client, connectCts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // The field is cleared only if it still points at this client, so a newer client
                // stored by another open is left untouched.
                if (ReferenceEquals(client, mClient))
                {
                    mClient = null;
                }
                client.Dispose();
                throw new TimeoutException($"Connection to {mAddress}:{mPort} timed out after {ConnectTimeout} ms.");
            }

            // The client was replaced or detached while connecting: complete without opening.
            if (!ReferenceEquals(client, mClient)) return;

            await base.OpenAsync();
            WaitForData();
            ConnectionEstablished();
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

        protected override async Task WriteItemAsync(QueueItem item, CancellationToken ct)
        {
            var stream = mClient.GetStream();
            await stream.WriteAsync(item.Data, 0, item.Data.Length, ct);
        }

        private void WaitForData()
        {
            try
            {
                if (mClient == null) return;

                var stream = mClient.GetStream();
                // The client is passed as the async state so the callback can tell whether the
                // completed read belongs to the current client.
                stream.BeginRead(mRecBuffer, 0, mRecBuffer.Length, OnDataReceivedAsync, mClient);
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(WaitForData)}: {ex}", 3000);
            }
        }

        /// <summary>
        /// As an async void method its completion and errors cannot be observed by callers, so
        /// every failure is caught here and routed to Reconnect.
        /// </summary>
        private async void OnDataReceivedAsync(IAsyncResult asyn)
        {
            try
            {
                if (mClient == null || asyn.AsyncState != mClient) return; // a read of a client closed since
                
                if (!mClient.Client.Connected)
                {
                    Reconnect("Connection Dropped", 3000);
                    return;
                }

                var stream = mClient.GetStream();
                var bytesBuffered = stream.EndRead(asyn);

                // A read of zero bytes means the peer closed its side, handled below as a graceful
                // shutdown with a reconnect.
                if (bytesBuffered > 0)
                {
                    if (Parser != null)
                    {
                        // The parser is awaited before WaitForData, so the shared buffer is not
                        // refilled while it is still being parsed.
                        await Parser.ParseAsync(this, mRecBuffer, bytesBuffered);
                    }
                    else
                    {
                        // Copy once to provide server-side parsing with a tight-sized array
                        var receivedBytes = new byte[bytesBuffered];
                        Array.Copy(mRecBuffer, receivedBytes, bytesBuffered);
                        await OnReceiveAsync(receivedBytes);
                    }
                    WaitForData();
                }
                else
                {
                    Reconnect("Graceful Shutdown",3000);
                }
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(OnDataReceivedAsync)}: {ex}", 3000);
            }
        }
    }
}

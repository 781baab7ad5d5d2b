/*
 * Keeps a ClientWebSocket connection to mUri and delivers each complete received message to
 * OnReceiveAsync. OpenAsync only starts ConnectInternalAsync and returns, so the connection is
 * made later in the background. There a fresh AbortSource and socket are created, the handshake is
 * bounded by ConnectTimeout, and on success ReceiveAsync starts before ConnectionEstablished;
 * every failure path calls Reconnect instead of throwing. The _webSocket field is the identity all
 * parts share: CloseAsync clears it first, and writes and the receive loop re-read it. The loop
 * reconnects only if the socket it began with is still current.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using System.Collections.Generic;
using System.Linq;

namespace MelviLix.Drivers
{
    public abstract partial class NORSAVANWebSocketClient : DriverBase
    {
        private NodeBaseDevice mDevice;
        private string mUri;

        private ClientWebSocket _webSocket;
        private Task _connection;

        /// <summary>
        /// Collects the fragments of one message across receives; cleared after each complete
        /// message is delivered.
        /// </summary>
        private readonly List<byte> _buffer;

        /// <summary>
        /// Called when a complete message has been received.
        /// </summary>
        /// <param name="data">the received data</param>
        public abstract Task OnReceiveAsync(byte[] data);

        /// <summary>
        /// Fixed to Text, so every outgoing item is sent as a text frame.
        /// </summary>
        public WebSocketMessageType WebSocketMessageType => WebSocketMessageType.Text;

        /// <summary>
        /// Gets the connect timeout in milliseconds. A remote that drops the upgrade SYN
        /// would otherwise hang the connect forever.
        /// </summary>
        public virtual int ConnectTimeout => 5000;

        public override DebugType DebugEncoding => DebugType.ASCII;

        protected override Task OpenAsync()
        {
            // Fire-and-forget connect, but observe any fault so a DNS/connect
            // failure cannot become an unobserved-task exception.
            _ = ConnectInternalAsync();
            return Task.CompletedTask;
        }

        private async Task ConnectInternalAsync()
        {
            try
            {
                // A socket left from an earlier attempt is disposed first, so a reconnect never
                // keeps two sockets alive.
                if (_webSocket != null)
                {
                    try
                    {
                        _webSocket.Dispose();
                    }
                    catch
                    {
                        // ignored
                    }

                    _webSocket = null;
                }

                AbortSource = new CancellationTokenSource();
                _webSocket = new ClientWebSocket();

                // Dropped upgrade SYN: cancel after timeout instead of hanging forever.
                using var connectCts =
                    CancellationTokenSource.CreateLinkedTokenSource(AbortSource.Token);
                // The linked source fires either when AbortSource is cancelled or after
                // ConnectTimeout milliseconds, whichever comes first.
                connectCts.CancelAfter(ConnectTimeout);

                _connection = _webSocket.ConnectAsync(new Uri(mUri), connectCts.Token);

                // The outer await yields whichever task finished first and the inner await takes
                // its outcome, so a timeout or abort throws OperationCanceledException even while
                // the handshake is still running, and a connect failure rethrows its exception.
                await await Task.WhenAny(_connection, Task.Delay(-1, connectCts.Token)); // Mono's handshake ignores the token

                // Success needs both a non-faulted connect and an Open state; anything else
                // schedules a retry after 30000 ms.
                if (!_connection.IsFaulted && _webSocket.State == WebSocketState.Open)
                {
                    // The receive loop starts without being awaited so this method can finish the
                    // open; it runs for the life of the socket.
                    _ = ReceiveAsync();
                    await base.OpenAsync();
                    ConnectionEstablished();
                }
                else
                    Reconnect("Remote host not reachable.", 30000);
            }
            catch (OperationCanceledException)
            {
                // The two cancellation causes are told apart through AbortSource: if it was
                // cancelled the attempt was aborted, otherwise the linked timer expired.
                if (AbortSource?.IsCancellationRequested == true)
                    Reconnect("Connection cancelled.", 30000);
                else
                    Reconnect("Connection timed out.", 30000);
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(OpenAsync)}: {ex}", 30000);
            }
        }

        protected override async Task CloseAsync()
        {
            await base.CloseAsync();

            var webSocket = _webSocket;
            if (webSocket != null)
            {
                // The field is cleared before closing, so the receive loop's reference check sees
                // a different socket and schedules no reconnect for this close.
                _webSocket = null;
                try
                {
                    // An open socket gets a close frame within a 2 second limit; any other state
                    // is aborted, and the socket is disposed in every case.
                    if (webSocket.State == WebSocketState.Open)
                    {
                        using var closeCts =
                            new CancellationTokenSource(TimeSpan.FromSeconds(2));

                        await webSocket.CloseOutputAsync(WebSocketCloseStatus.Empty,
                            string.Empty, closeCts.Token);
                    }
                    else
                        webSocket.Abort();
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    webSocket.Dispose();
                }
            }
        }

        protected override async Task WriteItemAsync(QueueItem item, CancellationToken ct)
        {
            var webSocket = _webSocket;
            // Items are sent only while the socket is open; otherwise the write completes without
            // sending. The AbortSource token is used in place of ct whenever one exists.
            if (item is QueueItem queueItem && webSocket is { State: WebSocketState.Open })
            {
                await webSocket.SendAsync(new ArraySegment<byte>(queueItem.Data), WebSocketMessageType,
                    true, AbortSource?.Token ?? ct);
            }
        }

        private async Task ReceiveAsync()
        {
            // Receives go through a 10000-byte chunk, so a 25000-byte message takes at least three
            // receives of 10000, 10000 and 5000 bytes, all appended to _buffer before a single
            // OnReceiveAsync call.
            var tmpBuffer = new byte[10000];
            // The socket at start is kept so the final check can tell whether the field has since
            // been cleared or replaced.
            var socket = _webSocket;

            try
            {
                while (true)
                {
                    // The field and AbortSource are re-read on each pass, so a close or a new
                    // connect ends this loop at its next iteration.
                    var webSocket = _webSocket;
                    if (webSocket is not { State: WebSocketState.Open }) break;
                    if (AbortSource is not {IsCancellationRequested: false}) break;
                    
                    var result = await webSocket.ReceiveAsync(
                        new ArraySegment<byte>(tmpBuffer), AbortSource.Token);
                    // A close frame ends the loop and leads to the reconnect check below.
                    if (result.MessageType == WebSocketMessageType.Close) break;

                    _buffer.AddRange(tmpBuffer.ToList().GetRange(0, result.Count));

                    if (result.EndOfMessage)
                    {
                        mDevice.WriteDebug(DebugLogSourceType.Read, "Receive", _buffer.ToArray(), DebugEncoding);

                        // The message is handed over as a new array before the buffer is cleared,
                        // so the handler may keep that array.
                        await OnReceiveAsync(_buffer.ToArray());
                        _buffer.Clear();
                    }

                    await _connection;
                }
            }
            catch (Exception ex)
            {
                // Receive errors, including cancellation through AbortSource, are only written to
                // the console and end the loop.
                Console.WriteLine(ex);
            }
            // Reconnect happens only when no disconnect is in progress and the field still holds
            // the socket this loop started with; after CloseAsync or a newer connect it does not.
            if (!Disconnecting && ReferenceEquals(_webSocket, socket)) Reconnect("Connection Dropped", 3000); // the server closed or the link broke
        }
    }
}

// STAND-IN for the controller: answers the LAN discovery of ServerDiscoveryClient in the
// ServerDiscoveryCommon format. A request (REQUESTIDENTIFIER in its first four bytes) arrives as a
// broadcast on the UDP port (11314, fixed in the client); the answer goes to the sender's address
// on UDP 11315 (where the client listens): RESPONSEIDENTIFIER + ObjectToByteArray("user\tlocation").
// Only requests sent from this machine's loopback address are answered.
using System.Net;
using System.Net.Sockets;
using MelviLix.Client.Helpers;

namespace NORSAVANController;

public sealed class DiscoveryResponder : IDisposable
{
    public const int RequestPort = 11314;
    public const int ResponsePort = 11315;

    private readonly UdpClient _socket;
    private readonly Func<string> _location;
    private readonly Func<string> _user;

    public DiscoveryResponder(int port, Func<string> location, Func<string> user)
    {
        _location = location;
        _user = user;
        _socket = new UdpClient(AddressFamily.InterNetwork);
        // Several stand-ins (or a test beside a running one) may share the port; each gets the broadcast.
        _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        _socket.Client.Bind(new IPEndPoint(IPAddress.Any, port));
        Port = ((IPEndPoint)_socket.Client.LocalEndPoint).Port;
        Task.Run(ReceiveLoopAsync);
    }

    public int Port { get; }

    private async Task ReceiveLoopAsync()
    {
        while (true)
        {
            UdpReceiveResult received;
            try
            {
                received = await _socket.ReceiveAsync().ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                if (_socket.Client == null)
                    return;
                continue;
            }

            if (received.Buffer.Length < 4
                || ServerDiscoveryCommon.ReadIntFromByteArray(received.Buffer, 0) != ServerDiscoveryCommon.REQUESTIDENTIFIER
                || !IPAddress.IsLoopback(received.RemoteEndPoint.Address))
                continue;

            try
            {
                byte[] text = ServerDiscoveryCommon.ObjectToByteArray(_user() + "\t" + _location());
                var answer = new byte[4 + text.Length];
                ServerDiscoveryCommon.WriteIntToByteArray(answer, 0, ServerDiscoveryCommon.RESPONSEIDENTIFIER);
                Array.Copy(text, 0, answer, 4, text.Length);
                await _socket.SendAsync(answer, answer.Length, new IPEndPoint(received.RemoteEndPoint.Address, ResponsePort)).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // The asker is gone; the next request is answered anew.
            }
        }
    }

    public void Dispose() => _socket.Close();
}

/*
 * Sends a search datagram to a fixed remote endpoint from every up IPv4 interface and passes each
 * reply to the subclass. Connect binds one UdpClient to a port the OS picks. It starts the receive
 * loop before sending, so early replies are not missed. Then, for each local address, it selects
 * that address as the multicast interface and sends the packet from GetSearchPacket.
 * OnDataReceived re-arms itself after each datagram. Disconnect closes the client and sets it to
 * null, which ends the loop.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MelviLix.Drivers.Discovery;

public abstract class DiscoveryUDP : DiscoveryDriver
{
    public abstract string RemoteAddress { get; }
    public abstract int RemotePort { get; }
    public abstract byte[] SearchPacket { get; }
    /// <summary>
    /// Set in Connect to the port the OS assigned on bind; replies to the search arrive on this
    /// port.
    /// </summary>
    public int ListeningPort;

    private UdpClient mUdpClient;

    private IPEndPoint mRemoteEndPoint;

    public abstract void OnResponse(byte[] data, IPEndPoint senderEndpoint);

    /// <summary>
    /// The default ignores the interface address; override it to build a different packet per
    /// interface.
    /// </summary>
    public virtual byte[] GetSearchPacket(IPAddress localIp)
    {
        return SearchPacket;
    }
    public override void Connect()
    {
        mRemoteEndPoint = new IPEndPoint(IPAddress.Parse(RemoteAddress), RemotePort);

        var localIPs = NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.OperationalStatus == OperationalStatus.Up)
            .SelectMany(i => i.GetIPProperties().UnicastAddresses)
            .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(a => a.Address)
            .ToList();

        if (localIPs.Count == 0)
        {
            // With no up IPv4 interface, the search is still sent once, using the loopback
            // address.
            localIPs.Add(IPAddress.Loopback);
        }

        mUdpClient = new UdpClient();
        mUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        // Port 0 lets the OS choose a free port.
        mUdpClient.Client.Bind(new IPEndPoint(IPAddress.Any, 0));

        ListeningPort = ((IPEndPoint)mUdpClient.Client.LocalEndPoint).Port;

        mUdpClient.BeginReceive(OnDataReceived, null);

        foreach (var ip in localIPs)
        {
            try
            {
                // Errors are ignored for each address separately, so one failing interface does
                // not stop sending on the others.
                mUdpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ip.GetAddressBytes());
            }
            catch
            {
            }

            try
            {
                var packet = GetSearchPacket(ip);
                mUdpClient.Send(packet, packet.Length, mRemoteEndPoint);
            }
            catch (Exception)
            {
            }
        }
    }

    public override void Disconnect()
    {
        try
        {
            mUdpClient?.Close();
        }
        catch (Exception)
        {
        }

        mUdpClient = null;
    }

    private void OnDataReceived(IAsyncResult ar)
    {
        try
        {
            // Disconnect sets the field to null, so a callback completing afterwards stops here.
            // EndReceive on a closed socket throws, and the outer catch swallows it, which also
            // ends the loop.
            if (mUdpClient == null) return;

            IPEndPoint remoteEndPoint = null;
            var receivedData = mUdpClient.EndReceive(ar, ref remoteEndPoint);

            if (receivedData.Length > 0)
            {
                try
                {
                    // Subclass errors are caught here so the receive is still re-armed below.
                    OnResponse(receivedData, remoteEndPoint);
                }
                catch (Exception)
                {
                }
            }

            mUdpClient.BeginReceive(OnDataReceived, null);
        }
        catch (Exception)
        {
        }
    }

}

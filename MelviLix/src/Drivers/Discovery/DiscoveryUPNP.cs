using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace MelviLix.Drivers.Discovery;

/// <summary>
/// Uses Simple Service Discovery Protocol (SSDP) to discovery UPNP devices on the network
/// </summary>
public abstract class DiscoveryUPNP : DiscoveryUDP
{
    public override string RemoteAddress => "239.255.255.250";
    public override int RemotePort => 1900;

    public override byte[] SearchPacket => Encoding.ASCII.GetBytes(SearchString);

    public abstract string SearchString { get; }
    public abstract void OnReceive(string data, IPEndPoint senderEndpoint);

    public override void OnResponse(byte[] data, IPEndPoint senderEndpoint)
    {
        OnReceive(Encoding.ASCII.GetString(data), senderEndpoint);
    }

}

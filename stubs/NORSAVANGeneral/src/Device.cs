// STAND-IN for the NORSAVANGeneral plugin: a plain device users add under Devices, so the library's
// NodeBaseDevice (settings Enabled, Demo Mode, Discovery; value Connected; its connect and demo-mode
// lifecycle on the controller) has a node type. Its driver is the library's TCP client to Address:Port;
// received data is not read. Discovery (a UPnP search; a found address becomes Address) is supported
// while the device is not in demo mode, which has no equipment to find.
using System.Net;
using System.Runtime.Serialization;
using MelviLix.Drivers;
using MelviLix.Drivers.Common;
using MelviLix.Drivers.Discovery;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "TCP device", Icon = "Device", Movable = true, Info = "A device the controller connects to over TCP.",
    Parents = "NORSAVANGeneral.Devices, NORSAVANGeneral; NORSAVANGeneral.DevicesFolder, NORSAVANGeneral")]
public class TcpDevice : NodeBaseDevice
{
    private string _address = "127.0.0.1";
    private int _port = 23;
    private TcpDeviceDriver _driver;

    public TcpDevice() { }
    public TcpDevice(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    public override IDriver Driver => _driver;

    [NodeSetting(DisplayName = "Address", Description = "Host name or IP address of the device.")]
    public string Address
    {
        get => _address;
        set
        {
            _address = value;
            OnPropertyChanged(nameof(Address));
        }
    }

    [NodeSetting(DisplayName = "Port", Description = "TCP port of the device.")]
    public int Port
    {
        get => _port;
        set
        {
            _port = value;
            OnPropertyChanged(nameof(Port));
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        _driver = new TcpDeviceDriver(this, Address, Port);
        if (!DemoMode)
            InitDiscovery(new UpnpDiscovery());
    }

    public override void DiscoveryComplete(DiscoveryData data) => Host.SetSetting(nameof(Address), data.Address);

    private class TcpDeviceDriver : NORSAVANTcpClient
    {
        public TcpDeviceDriver(NodeBaseDevice device, string address, int port) : base(device, address, port) { }

        public override Task StartAsync() => Task.CompletedTask;

        public override Task StopAsync() => Task.CompletedTask;

        public override Task OnReceiveAsync(byte[] data) => Task.CompletedTask;
    }

    private class UpnpDiscovery : DiscoveryUPNP
    {
        public override string SearchString => "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 2\r\nST: ssdp:all\r\n\r\n";

        public override void OnReceive(string data, IPEndPoint senderEndpoint) => Driver.OnDiscovery(new DiscoveryData { Address = senderEndpoint.Address.ToString() });
    }
}

/*
 * Network adapter access: read and change adapter settings by interface name, enable or disable
 * interfaces, and scan, join or leave Wi-Fi networks. SetSettingsAsync takes the IP version
 * alongside the settings and is the only asynchronous member. NetworkHelperConstants holds a fixed
 * sentinel string.
 */
using MelviLix.Attributes;
using MelviLix.Services.Network;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelviLix.Interfaces
{
    public interface INetworkHelper
    {
        NetworkAdapterSettings GetDefaultAdapter();

        List<NetworkInterface> GetInterfaces();
        bool IsEnabled(string interfaceName);
        void EnableInterface(string interfaceName);
        void DisableInterface(string interfaceName);
        NetworkAdapterSettings GetSettings(string interfaceName);
        Task SetSettingsAsync(NetworkAdapterSettings ns, int ipVersion);

        List<NetworkInterface> GetWifiInterfaces();
        List<string> Scan(string interfaceName);
        void Connect(string interfaceName, string ssid, string password);
        void Disconnect(string interfaceName);
        string GetWifiNetwork(string interfaceName);
    }

    public static class NetworkHelperConstants
    {
        public const string LocationServicesBlocked = "__LOCATION_SERVICES_BLOCKED__";
    }
}

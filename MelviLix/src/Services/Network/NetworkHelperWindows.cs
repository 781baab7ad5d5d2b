using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Text;

namespace MelviLix.Services.Network
{
    /// <summary>
    /// Network settings on Windows: adapters are read through System.Net.NetworkInformation,
    /// changes and Wi-Fi go through netsh.
    /// </summary>
    public static class NetworkHelperWindows
    {
        public static NetworkAdapterSettings GetDefaultAdapter()
        {
            var nic = PhysicalAdapters()
                          .Where(n => n.OperationalStatus == OperationalStatus.Up)
                          .FirstOrDefault(n => n.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork))
                      ?? PhysicalAdapters().FirstOrDefault(n => n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                      ?? PhysicalAdapters().FirstOrDefault();
            return nic == null ? null : GetSettings(nic.Name);
        }

        public static List<NetworkInterface> GetInterfaces()
        {
            return PhysicalAdapters().Select(n => new NetworkInterface
            {
                Name = n.Name,
                Type = n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 ? NetworkInterfaceType.WiFi : NetworkInterfaceType.Ethernet,
                Index = (uint)(n.Supports(NetworkInterfaceComponent.IPv4) ? n.GetIPProperties().GetIPv4Properties()?.Index ?? 0 : 0)
            }).ToList();
        }

        /// <summary>True when the adapter's admin state is enabled.</summary>
        public static bool IsEnabled(string interfaceName)
        {
            var output = Run("netsh", $"interface show interface name={Quote(interfaceName)}", false);
            foreach (var line in output.Split('\n'))
            {
                var parts = line.Split(new[] { ':' }, 2);
                if (parts.Length == 2 && parts[0].Trim().Equals("Administrative state", StringComparison.OrdinalIgnoreCase))
                    return parts[1].Trim().Equals("Enabled", StringComparison.OrdinalIgnoreCase);
            }
            return PhysicalAdapters().Any(n => n.Name == interfaceName && n.OperationalStatus == OperationalStatus.Up);
        }

        public static void EnableInterface(string interfaceName)
        {
            Run("netsh", $"interface set interface name={Quote(interfaceName)} admin=enabled", true);
        }

        public static void DisableInterface(string interfaceName)
        {
            Run("netsh", $"interface set interface name={Quote(interfaceName)} admin=disabled", true);
        }

        public static NetworkAdapterSettings GetSettings(string interfaceName)
        {
            var nic = PhysicalAdapters().FirstOrDefault(n => n.Name == interfaceName);
            if (nic == null)
                return null;

            var props = nic.GetIPProperties();
            var mac = nic.GetPhysicalAddress().GetAddressBytes();
            var settings = new NetworkAdapterSettings
            {
                Name = nic.Name,
                MAC = string.Join(":", mac.Select(b => b.ToString("X2"))),
                DHCPEnabled = nic.Supports(NetworkInterfaceComponent.IPv4) && (props.GetIPv4Properties()?.IsDhcpEnabled ?? false),
                IPv6KernelDisabled = !nic.Supports(NetworkInterfaceComponent.IPv6)
            };

            var ipv4 = props.UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
            if (ipv4 != null)
            {
                settings.ServerIP = ipv4.Address.ToString();
                settings.Subnet = ipv4.IPv4Mask?.ToString();
            }
            var ipv6 = props.UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetworkV6 && !u.Address.IsIPv6LinkLocal);
            if (ipv6 != null)
            {
                settings.IPv6ServerIP = ipv6.Address.ToString();
                settings.IPv6PrefixLength = ipv6.PrefixLength;
                settings.IPv6Static = ipv6.PrefixOrigin == PrefixOrigin.Manual;
                settings.IPv6DHCP = ipv6.PrefixOrigin == PrefixOrigin.Dhcp;
                settings.IPv6AcceptRA = ipv6.PrefixOrigin == PrefixOrigin.RouterAdvertisement || ipv6.SuffixOrigin == SuffixOrigin.LinkLayerAddress || ipv6.SuffixOrigin == SuffixOrigin.Random;
            }
            settings.Gateway = props.GatewayAddresses.Select(g => g.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString();
            settings.IPv6Gateway = props.GatewayAddresses.Select(g => g.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6)?.ToString();
            var dns4 = props.DnsAddresses.Where(d => d.AddressFamily == AddressFamily.InterNetwork).ToList();
            var dns6 = props.DnsAddresses.Where(d => d.AddressFamily == AddressFamily.InterNetworkV6).ToList();
            settings.PrimaryDNS = dns4.ElementAtOrDefault(0)?.ToString();
            settings.SecondaryDNS = dns4.ElementAtOrDefault(1)?.ToString();
            settings.IPv6PrimaryDNS = dns6.ElementAtOrDefault(0)?.ToString();
            settings.IPv6SecondaryDNS = dns6.ElementAtOrDefault(1)?.ToString();
            settings.IPv4LinkLocal = true;
            return settings;
        }

        public static void SetSettings(NetworkAdapterSettings ns)
        {
            if (ns == null || string.IsNullOrEmpty(ns.Name))
                throw new ArgumentException("The adapter settings name no interface.", nameof(ns));
            var name = Quote(ns.Name);

            if (ns.DHCPEnabled)
            {
                Run("netsh", $"interface ipv4 set address name={name} source=dhcp", true);
                Run("netsh", $"interface ipv4 set dnsservers name={name} source=dhcp", true);
            }
            else
            {
                var gateway = string.IsNullOrWhiteSpace(ns.Gateway) ? "" : $" gateway={ns.Gateway.Trim()}";
                Run("netsh", $"interface ipv4 set address name={name} source=static address={ns.ServerIP} mask={ns.Subnet}{gateway}", true);
                SetDns("ipv4", name, ns.PrimaryDNS, ns.SecondaryDNS);
            }

            if (ns.IPv6Static && !string.IsNullOrWhiteSpace(ns.IPv6ServerIP))
            {
                var prefix = ns.IPv6PrefixLength > 0 ? ns.IPv6PrefixLength : 64;
                Run("netsh", $"interface ipv6 add address interface={name} address={ns.IPv6ServerIP.Trim()}/{prefix}", false);
                if (!string.IsNullOrWhiteSpace(ns.IPv6Gateway))
                    Run("netsh", $"interface ipv6 add route ::/0 interface={name} nexthop={ns.IPv6Gateway.Trim()}", false);
                SetDns("ipv6", name, ns.IPv6PrimaryDNS, ns.IPv6SecondaryDNS);
            }
            Run("netsh", $"interface ipv6 set interface interface={name} routerdiscovery={(ns.IPv6AcceptRA ? "enabled" : "disabled")}", false);
        }

        public static List<NetworkInterface> GetWifiInterfaces()
        {
            return GetInterfaces().Where(i => i.Type == NetworkInterfaceType.WiFi).ToList();
        }

        public static List<string> Scan(string interfaceName)
        {
            var output = Run("netsh", $"wlan show networks interface={Quote(interfaceName)}", true);
            var list = new List<string>();
            foreach (var line in output.Split('\n'))
            {
                var parts = line.Split(new[] { ':' }, 2);
                var key = parts[0].Trim();
                if (parts.Length == 2 && key.StartsWith("SSID", StringComparison.OrdinalIgnoreCase))
                {
                    var ssid = parts[1].Trim();
                    if (ssid.Length > 0 && !list.Contains(ssid))
                        list.Add(ssid);
                }
            }
            return list;
        }

        /// <summary>Adds a WLAN profile for the network and connects to it.</summary>
        public static void Connect(string interfaceName, string ssid, string password)
        {
            if (string.IsNullOrEmpty(ssid))
                throw new ArgumentException("No network name given.", nameof(ssid));

            var security = string.IsNullOrEmpty(password)
                ? "<authEncryption><authentication>open</authentication><encryption>none</encryption><useOneX>false</useOneX></authEncryption>"
                : "<authEncryption><authentication>WPA2PSK</authentication><encryption>AES</encryption><useOneX>false</useOneX></authEncryption>"
                  + $"<sharedKey><keyType>passPhrase</keyType><protected>false</protected><keyMaterial>{SecurityElement.Escape(password)}</keyMaterial></sharedKey>";
            var profile = "<?xml version=\"1.0\"?>"
                          + "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">"
                          + $"<name>{SecurityElement.Escape(ssid)}</name>"
                          + $"<SSIDConfig><SSID><name>{SecurityElement.Escape(ssid)}</name></SSID></SSIDConfig>"
                          + "<connectionType>ESS</connectionType><connectionMode>auto</connectionMode>"
                          + $"<MSM><security>{security}</security></MSM>"
                          + "</WLANProfile>";

            var file = Path.Combine(Path.GetTempPath(), $"wlan-{Guid.NewGuid():N}.xml");
            try
            {
                File.WriteAllText(file, profile, Encoding.UTF8);
                Run("netsh", $"wlan add profile filename={Quote(file)} interface={Quote(interfaceName)} user=all", true);
            }
            finally
            {
                File.Delete(file);
            }
            Run("netsh", $"wlan connect name={Quote(ssid)} ssid={Quote(ssid)} interface={Quote(interfaceName)}", true);
        }

        public static void Disconnect(string interfaceName)
        {
            Run("netsh", $"wlan disconnect interface={Quote(interfaceName)}", true);
        }

        /// <summary>SSID the interface is connected to, or null.</summary>
        public static string GetWifiNetwork(string interfaceName)
        {
            var output = Run("netsh", "wlan show interfaces", false);
            string current = null;
            foreach (var line in output.Split('\n'))
            {
                var parts = line.Split(new[] { ':' }, 2);
                if (parts.Length != 2)
                    continue;
                var key = parts[0].Trim();
                var value = parts[1].Trim();
                if (key.Equals("Name", StringComparison.OrdinalIgnoreCase))
                    current = value;
                else if (key.Equals("SSID", StringComparison.OrdinalIgnoreCase) && current == interfaceName)
                    return value.Length > 0 ? value : null;
            }
            return null;
        }

        private static IEnumerable<System.Net.NetworkInformation.NetworkInterface> PhysicalAdapters()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet
                            || n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211
                            || n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.GigabitEthernet);
        }

        private static void SetDns(string family, string name, string primary, string secondary)
        {
            if (string.IsNullOrWhiteSpace(primary))
            {
                Run("netsh", $"interface {family} set dnsservers name={name} source=static address=none", true);
                return;
            }
            Run("netsh", $"interface {family} set dnsservers name={name} source=static address={primary.Trim()} validate=no", true);
            if (!string.IsNullOrWhiteSpace(secondary))
                Run("netsh", $"interface {family} add dnsservers name={name} address={secondary.Trim()} index=2 validate=no", true);
        }

        private static string Quote(string argument)
        {
            return "\"" + (argument ?? "").Replace("\"", "") + "\"";
        }

        /// <summary>Runs a tool and returns its output; with <paramref name="check"/>, a failing exit throws with its text.</summary>
        private static string Run(string file, string arguments, bool check)
        {
            var info = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (check && process.ExitCode != 0)
                    throw new InvalidOperationException($"{file} {arguments}: {(output + error.Result).Trim()}");
                return output;
            }
        }
    }
}

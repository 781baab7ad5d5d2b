using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MelviLix.Services.Network
{
    /// <summary>
    /// Network settings on Linux: links are read from /sys/class/net and switched with iproute2,
    /// addressing is kept in a systemd-networkd unit per interface, Wi-Fi runs through the
    /// wpa_supplicant@&lt;interface&gt; service and iw.
    /// </summary>
    public static class NetworkHelperLinux
    {
        private const string SysNet = "/sys/class/net";
        private const string NetworkdDir = "/etc/systemd/network";
        private const string WpaDir = "/etc/wpa_supplicant";

        public static NetworkAdapterSettings GetDefaultAdapter()
        {
            var name = GetDefaultRouteInterface()
                       ?? GetInterfaces().Where(i => i.Type == NetworkInterfaceType.Ethernet).Select(i => i.Name).FirstOrDefault()
                       ?? GetInterfaces().Select(i => i.Name).FirstOrDefault();
            return name == null ? null : GetSettings(name);
        }

        /// <summary>Physical interfaces (those backed by a device), Wi-Fi told apart by its wireless directory.</summary>
        public static List<NetworkInterface> GetInterfaces()
        {
            var list = new List<NetworkInterface>();
            if (!Directory.Exists(SysNet))
                return list;

            foreach (var dir in Directory.GetDirectories(SysNet).OrderBy(d => d))
            {
                var name = Path.GetFileName(dir);
                if (name == "lo" || !Directory.Exists(Path.Combine(dir, "device")))
                    continue;

                var wifi = Directory.Exists(Path.Combine(dir, "wireless")) || Directory.Exists(Path.Combine(dir, "phy80211"));
                uint.TryParse(ReadSys(name, "ifindex"), out var index);
                list.Add(new NetworkInterface
                {
                    Name = name,
                    Type = wifi ? NetworkInterfaceType.WiFi : NetworkInterfaceType.Ethernet,
                    Index = index
                });
            }
            return list;
        }

        /// <summary>True when the link is administratively up (IFF_UP).</summary>
        public static bool IsEnabled(string interfaceName)
        {
            var flags = ReadSys(interfaceName, "flags");
            if (flags == null)
                return false;
            var value = Convert.ToInt32(flags.Trim(), 16);
            return (value & 0x1) != 0;
        }

        public static void EnableInterface(string interfaceName)
        {
            Run("ip", $"link set dev {Quote(interfaceName)} up", true);
        }

        public static void DisableInterface(string interfaceName)
        {
            Run("ip", $"link set dev {Quote(interfaceName)} down", true);
        }

        /// <summary>
        /// The configured addressing from the interface's networkd unit; where it sets no static
        /// value, the addresses the interface holds now.
        /// </summary>
        public static NetworkAdapterSettings GetSettings(string interfaceName)
        {
            if (!Directory.Exists(Path.Combine(SysNet, interfaceName)))
                return null;

            var settings = new NetworkAdapterSettings
            {
                Name = interfaceName,
                MAC = ReadSys(interfaceName, "address")?.Trim().ToUpperInvariant(),
                DHCPEnabled = true,
                IPv6KernelDisabled = ReadFile($"/proc/sys/net/ipv6/conf/{interfaceName}/disable_ipv6")?.Trim() == "1"
            };

            var unit = ReadUnit(interfaceName);
            if (unit != null)
            {
                var dhcp = unit.Get("Network", "DHCP")?.ToLowerInvariant() ?? "no";
                settings.DHCPEnabled = dhcp == "yes" || dhcp == "ipv4" || dhcp == "true";
                settings.IPv6DHCP = dhcp == "yes" || dhcp == "ipv6" || dhcp == "true";
                var linkLocal = unit.Get("Network", "LinkLocalAddressing")?.ToLowerInvariant();
                settings.IPv4LinkLocal = linkLocal == null || linkLocal == "yes" || linkLocal == "ipv4";
                settings.IPv6AcceptRA = unit.Get("Network", "IPv6AcceptRA")?.ToLowerInvariant() != "no";

                foreach (var address in unit.GetAll("Network", "Address").Concat(unit.GetAll("Address", "Address")))
                {
                    var (ip, prefix) = SplitCidr(address);
                    if (ip == null)
                        continue;
                    if (ip.AddressFamily == AddressFamily.InterNetwork && settings.ServerIP == null)
                    {
                        settings.ServerIP = ip.ToString();
                        settings.Subnet = PrefixToMask(prefix);
                    }
                    else if (ip.AddressFamily == AddressFamily.InterNetworkV6 && settings.IPv6ServerIP == null)
                    {
                        settings.IPv6Static = true;
                        settings.IPv6ServerIP = ip.ToString();
                        settings.IPv6PrefixLength = prefix;
                    }
                }
                foreach (var gateway in unit.GetAll("Network", "Gateway").Concat(unit.GetAll("Route", "Gateway")))
                {
                    if (!IPAddress.TryParse(gateway, out var ip))
                        continue;
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                        settings.Gateway ??= ip.ToString();
                    else
                        settings.IPv6Gateway ??= ip.ToString();
                }
                var dns = unit.GetAll("Network", "DNS").SelectMany(d => d.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(d => IPAddress.TryParse(d, out var ip) ? ip : null).Where(ip => ip != null).ToList();
                var dns4 = dns.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToList();
                var dns6 = dns.Where(ip => ip.AddressFamily == AddressFamily.InterNetworkV6).ToList();
                settings.PrimaryDNS = dns4.ElementAtOrDefault(0)?.ToString();
                settings.SecondaryDNS = dns4.ElementAtOrDefault(1)?.ToString();
                settings.IPv6PrimaryDNS = dns6.ElementAtOrDefault(0)?.ToString();
                settings.IPv6SecondaryDNS = dns6.ElementAtOrDefault(1)?.ToString();
            }

            FillCurrentAddresses(settings);
            return settings;
        }

        /// <summary>
        /// Writes the interface's networkd unit from <paramref name="ns"/> and has networkd apply it.
        /// </summary>
        public static void SetSettings(NetworkAdapterSettings ns)
        {
            if (ns == null || string.IsNullOrEmpty(ns.Name))
                throw new ArgumentException("The adapter settings name no interface.", nameof(ns));

            var sb = new StringBuilder();
            sb.AppendLine("[Match]");
            sb.AppendLine($"Name={ns.Name}");
            sb.AppendLine();
            sb.AppendLine("[Network]");
            var dhcp = ns.DHCPEnabled && ns.IPv6DHCP ? "yes" : ns.DHCPEnabled ? "ipv4" : ns.IPv6DHCP ? "ipv6" : "no";
            sb.AppendLine($"DHCP={dhcp}");
            sb.AppendLine($"LinkLocalAddressing={(ns.IPv4LinkLocal ? "yes" : "ipv6")}");
            sb.AppendLine($"IPv6AcceptRA={(ns.IPv6AcceptRA ? "yes" : "no")}");
            if (!ns.DHCPEnabled)
            {
                if (!IPAddress.TryParse(ns.ServerIP, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork)
                    throw new ArgumentException($"Invalid IPv4 address '{ns.ServerIP}'.", nameof(ns));
                sb.AppendLine($"Address={ip}/{MaskToPrefix(ns.Subnet)}");
                if (!string.IsNullOrWhiteSpace(ns.Gateway))
                    sb.AppendLine($"Gateway={ns.Gateway.Trim()}");
                foreach (var dns in new[] { ns.PrimaryDNS, ns.SecondaryDNS }.Where(d => !string.IsNullOrWhiteSpace(d)))
                    sb.AppendLine($"DNS={dns.Trim()}");
            }
            if (ns.IPv6Static && !string.IsNullOrWhiteSpace(ns.IPv6ServerIP))
            {
                sb.AppendLine($"Address={ns.IPv6ServerIP.Trim()}/{(ns.IPv6PrefixLength > 0 ? ns.IPv6PrefixLength : 64)}");
                if (!string.IsNullOrWhiteSpace(ns.IPv6Gateway))
                    sb.AppendLine($"Gateway={ns.IPv6Gateway.Trim()}");
                foreach (var dns in new[] { ns.IPv6PrimaryDNS, ns.IPv6SecondaryDNS }.Where(d => !string.IsNullOrWhiteSpace(d)))
                    sb.AppendLine($"DNS={dns.Trim()}");
            }

            Directory.CreateDirectory(NetworkdDir);
            File.WriteAllText(UnitPath(ns.Name), sb.ToString());
            Run("networkctl", "reload", true);
            Run("networkctl", $"reconfigure {Quote(ns.Name)}", true);
        }

        public static List<NetworkInterface> GetWifiInterfaces()
        {
            return GetInterfaces().Where(i => i.Type == NetworkInterfaceType.WiFi).ToList();
        }

        /// <summary>SSIDs the interface sees, strongest first, each once.</summary>
        public static List<string> Scan(string interfaceName)
        {
            var output = Run("iw", $"dev {Quote(interfaceName)} scan", true);
            var networks = new List<(string Ssid, double Signal)>();
            double signal = double.MinValue;
            foreach (var raw in output.Split('\n'))
            {
                var line = raw.Trim();
                if (line.StartsWith("BSS ", StringComparison.Ordinal))
                    signal = double.MinValue;
                else if (line.StartsWith("signal:", StringComparison.Ordinal))
                    double.TryParse(line.Substring(7).Trim().Split(' ')[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out signal);
                else if (line.StartsWith("SSID:", StringComparison.Ordinal))
                {
                    var ssid = line.Substring(5).Trim();
                    if (ssid.Length > 0)
                        networks.Add((ssid, signal));
                }
            }
            return networks.OrderByDescending(n => n.Signal).Select(n => n.Ssid).Distinct().ToList();
        }

        /// <summary>Stores the network for wpa_supplicant@interface and (re)starts it.</summary>
        public static void Connect(string interfaceName, string ssid, string password)
        {
            if (string.IsNullOrEmpty(ssid))
                throw new ArgumentException("No network name given.", nameof(ssid));

            var sb = new StringBuilder();
            sb.AppendLine("ctrl_interface=/run/wpa_supplicant");
            sb.AppendLine("update_config=1");
            sb.AppendLine();
            sb.AppendLine("network={");
            sb.AppendLine($"    ssid={QuoteConf(ssid)}");
            if (string.IsNullOrEmpty(password))
                sb.AppendLine("    key_mgmt=NONE");
            else
                sb.AppendLine($"    psk={QuoteConf(password)}");
            sb.AppendLine("}");

            Directory.CreateDirectory(WpaDir);
            var path = Path.Combine(WpaDir, $"wpa_supplicant-{interfaceName}.conf");
            File.WriteAllText(path, sb.ToString());
            Run("chmod", $"600 {Quote(path)}", false);
            Run("systemctl", $"enable wpa_supplicant@{interfaceName}.service", false);
            Run("systemctl", $"restart wpa_supplicant@{interfaceName}.service", true);
        }

        public static void Disconnect(string interfaceName)
        {
            Run("systemctl", $"disable --now wpa_supplicant@{interfaceName}.service", true);
        }

        /// <summary>SSID the interface is associated with, or null.</summary>
        public static string GetWifiNetwork(string interfaceName)
        {
            var output = Run("iw", $"dev {Quote(interfaceName)} link", false);
            foreach (var raw in output.Split('\n'))
            {
                var line = raw.Trim();
                if (line.StartsWith("SSID:", StringComparison.Ordinal))
                    return line.Substring(5).Trim();
            }
            return null;
        }

        #region Helpers

        private static string UnitPath(string interfaceName)
        {
            return Path.Combine(NetworkdDir, $"20-{interfaceName}.network");
        }

        /// <summary>The networkd unit that matches the interface: ours, else the first whose [Match] Name= names it.</summary>
        private static UnitFile ReadUnit(string interfaceName)
        {
            if (File.Exists(UnitPath(interfaceName)))
                return UnitFile.Load(UnitPath(interfaceName));
            if (!Directory.Exists(NetworkdDir))
                return null;
            foreach (var file in Directory.GetFiles(NetworkdDir, "*.network").OrderBy(f => f))
            {
                var unit = UnitFile.Load(file);
                var names = unit.GetAll("Match", "Name").SelectMany(n => n.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                if (names.Any(n => n == interfaceName || (n.EndsWith("*") && interfaceName.StartsWith(n.TrimEnd('*'), StringComparison.Ordinal))))
                    return unit;
            }
            return null;
        }

        private static void FillCurrentAddresses(NetworkAdapterSettings settings)
        {
            var nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == settings.Name);
            if (nic == null)
                return;
            var props = nic.GetIPProperties();
            foreach (var unicast in props.UnicastAddresses)
            {
                if (unicast.Address.AddressFamily == AddressFamily.InterNetwork && settings.ServerIP == null)
                {
                    settings.ServerIP = unicast.Address.ToString();
                    settings.Subnet = unicast.IPv4Mask?.ToString();
                }
                else if (unicast.Address.AddressFamily == AddressFamily.InterNetworkV6 && !unicast.Address.IsIPv6LinkLocal && settings.IPv6ServerIP == null)
                {
                    settings.IPv6ServerIP = unicast.Address.ToString();
                    settings.IPv6PrefixLength = 64;
                }
            }
            settings.Gateway ??= GetDefaultGateway(settings.Name);
            var dns = props.DnsAddresses.ToList();
            settings.PrimaryDNS ??= dns.Where(d => d.AddressFamily == AddressFamily.InterNetwork).ElementAtOrDefault(0)?.ToString();
            settings.SecondaryDNS ??= dns.Where(d => d.AddressFamily == AddressFamily.InterNetwork).ElementAtOrDefault(1)?.ToString();
        }

        /// <summary>Interface of the IPv4 default route (/proc/net/route).</summary>
        private static string GetDefaultRouteInterface()
        {
            return ReadRoutes().Where(r => r.Destination == 0).Select(r => r.Interface).FirstOrDefault();
        }

        private static string GetDefaultGateway(string interfaceName)
        {
            var route = ReadRoutes().FirstOrDefault(r => r.Destination == 0 && r.Interface == interfaceName && r.Gateway != 0);
            return route.Interface == null ? null : new IPAddress(route.Gateway).ToString();
        }

        private static IEnumerable<(string Interface, uint Destination, uint Gateway)> ReadRoutes()
        {
            var text = ReadFile("/proc/net/route");
            if (text == null)
                yield break;
            foreach (var line in text.Split('\n').Skip(1))
            {
                var parts = line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3)
                    continue;
                // Values are written in host byte order, as IPAddress(long) expects on little-endian machines.
                yield return (parts[0], Convert.ToUInt32(parts[1], 16), Convert.ToUInt32(parts[2], 16));
            }
        }

        private static (IPAddress, int) SplitCidr(string text)
        {
            var parts = text.Trim().Split('/');
            if (!IPAddress.TryParse(parts[0], out var ip))
                return (null, 0);
            var prefix = parts.Length > 1 && int.TryParse(parts[1], out var p) ? p : (ip.AddressFamily == AddressFamily.InterNetwork ? 24 : 64);
            return (ip, prefix);
        }

        private static string PrefixToMask(int prefix)
        {
            var mask = prefix <= 0 ? 0u : uint.MaxValue << (32 - Math.Min(prefix, 32));
            return new IPAddress(new[] { (byte)(mask >> 24), (byte)(mask >> 16), (byte)(mask >> 8), (byte)mask }).ToString();
        }

        private static int MaskToPrefix(string mask)
        {
            if (!IPAddress.TryParse(mask, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork)
                throw new ArgumentException($"Invalid subnet mask '{mask}'.");
            var bytes = ip.GetAddressBytes();
            var value = ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
            var prefix = 0;
            while (prefix < 32 && (value & (0x80000000u >> prefix)) != 0)
                prefix++;
            if (prefix < 32 && (value << prefix) != 0)
                throw new ArgumentException($"Invalid subnet mask '{mask}'.");
            return prefix;
        }

        private static string ReadSys(string interfaceName, string attribute)
        {
            return ReadFile(Path.Combine(SysNet, interfaceName, attribute));
        }

        private static string ReadFile(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static string Quote(string argument)
        {
            return "\"" + (argument ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string QuoteConf(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>Runs a tool and returns its output; with <paramref name="check"/>, a failing exit throws with its error text.</summary>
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
                    throw new InvalidOperationException($"{file} {arguments}: {error.Result.Trim()}");
                return output;
            }
        }

        /// <summary>A systemd unit file: sections of key=value lines, keys may repeat.</summary>
        private sealed class UnitFile
        {
            private readonly List<(string Section, string Key, string Value)> mEntries = new List<(string, string, string)>();

            public static UnitFile Load(string path)
            {
                var unit = new UnitFile();
                var section = "";
                foreach (var raw in File.ReadAllLines(path))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line[0] == '#' || line[0] == ';')
                        continue;
                    if (line[0] == '[' && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                        continue;
                    }
                    var eq = line.IndexOf('=');
                    if (eq > 0)
                        unit.mEntries.Add((section, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
                }
                return unit;
            }

            public string Get(string section, string key)
            {
                return GetAll(section, key).LastOrDefault();
            }

            public IEnumerable<string> GetAll(string section, string key)
            {
                return mEntries.Where(e => e.Section == section && e.Key == key).Select(e => e.Value);
            }
        }

        #endregion
    }
}

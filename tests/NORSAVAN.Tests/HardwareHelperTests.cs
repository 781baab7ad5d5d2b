using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Helpers;
using MelviLix.Helpers.FFMpeg;
using MelviLix.Helpers.Hardware;
using MelviLix.Services.Network;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// Runs code on a thread of its own whose mount namespace (Linux, as root) lays temporary folders
/// over fixed system paths: an overlay keeps the path's files and takes writes into the folder, a
/// bind shows the folder alone. Child processes of that thread see the same view; the rest of the
/// machine sees nothing of it, and it ends with the thread.
/// </summary>
public static class PrivateMounts
{
    [DllImport("libc", SetLastError = true)] private static extern int unshare(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int mount(string source, string target, string fstype, UIntPtr flags, string data);
    private const int CLONE_NEWNS = 0x20000, CLONE_NEWNET = 0x40000000;
    private const uint MS_BIND = 0x1000, MS_REC = 0x4000, MS_PRIVATE = 0x40000;

    public static void Run(Action body, params (string Target, string Folder, bool Overlay)[] layers) => OnOwnThread(() =>
    {
        Check(unshare(CLONE_NEWNS), "unshare");
        Check(mount(null, "/", null, (UIntPtr)(MS_REC | MS_PRIVATE), null), "make / private");
        foreach (var (target, folder, overlay) in layers)
        {
            if (overlay)
            {
                var work = folder.TrimEnd('/') + ".work";
                Directory.CreateDirectory(work);
                Check(mount("overlay", target, "overlay", UIntPtr.Zero, $"lowerdir={target},upperdir={folder},workdir={work}"), "overlay " + target);
            }
            else
                Check(mount(folder, target, null, (UIntPtr)MS_BIND, null), "bind " + target);
        }
        body();
    });

    /// <summary>
    /// Runs code on a thread in a network namespace of its own that has only the loopback device,
    /// up, with the limited broadcast (255.255.255.255) routed to it: broadcasts stay on this machine.
    /// </summary>
    public static void RunInOwnNetwork(Action body) => OnOwnThread(() =>
    {
        Check(unshare(CLONE_NEWNET), "unshare");
        foreach (var args in new[] { "link set lo up", "route add broadcast 255.255.255.255 dev lo table local" })
            using (var ip = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false }))
            {
                ip.WaitForExit();
                Assert.Equal(0, ip.ExitCode);
            }
        body();
    });

    private static void OnOwnThread(Action body)
    {
        Exception failure = null;
        var thread = new Thread(() =>
        {
            try { body(); }
            catch (Exception ex) { failure = ex; }
        });
        thread.Start();
        Assert.True(thread.Join(20000), "private-mount thread hung");
        if (failure != null) throw new Exception("on the isolated thread: " + failure.Message, failure);
    }

    private static void Check(int result, string what)
    {
        if (result != 0) throw new IOException($"{what} failed, errno {Marshal.GetLastWin32Error()}");
    }
}

/// <summary>A temporary folder, removed at the end.</summary>
public sealed class TempFolder : IDisposable
{
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "norsavan-hw-" + Guid.NewGuid().ToString("N"));
    public TempFolder() { Directory.CreateDirectory(Path); }
    public string Sub(string name) { var p = System.IO.Path.Combine(Path, name); Directory.CreateDirectory(p); return p; }
    public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { } }
}

/// <summary>
/// Test double of the host's sysfs GPIO chip (/sys/class/gpio): Sync() does what the kernel does
/// on a write to export/unexport (the pin's folder with direction and value appears or goes).
/// </summary>
public sealed class GpioChipDouble
{
    public readonly string Root;
    public GpioChipDouble(string classFolder)
    {
        Root = Directory.CreateDirectory(Path.Combine(classFolder, "gpio")).FullName;
        File.WriteAllText(Path.Combine(Root, "export"), "");
        File.WriteAllText(Path.Combine(Root, "unexport"), "");
    }

    public void Sync()
    {
        foreach (var pin in Take("export"))
        {
            var dir = Directory.CreateDirectory(Path.Combine(Root, "gpio" + pin)).FullName;
            File.WriteAllText(Path.Combine(dir, "direction"), "out\n");
            File.WriteAllText(Path.Combine(dir, "value"), "1\n");
        }
        foreach (var pin in Take("unexport"))
            Directory.Delete(Path.Combine(Root, "gpio" + pin), true);
    }

    public string Pin(string pin, string attribute) => File.ReadAllText(Path.Combine(Root, "gpio" + pin, attribute)).Trim();
    public void SetValue(string pin, int level) => File.WriteAllText(Path.Combine(Root, "gpio" + pin, "value"), level + "\n");

    private string[] Take(string file)
    {
        var path = Path.Combine(Root, file);
        var pins = File.ReadAllLines(path).Select(l => l.Trim().Trim('"')).Where(l => l.Length > 0).ToArray();
        File.WriteAllText(path, "");
        return pins;
    }
}

[Collection("ServerInstance")]
public class HardwareHelperTests
{
    private static string HostTools([CallerFilePath] string here = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "HostTools"));

    /// <summary>An overlay folder for /usr/bin holding the stand-ins of the host's tools.</summary>
    private static string ToolsLayer(TempFolder temp)
    {
        var bin = temp.Sub("usr-bin");
        foreach (var tool in Directory.GetFiles(HostTools()))
            File.Copy(tool, Path.Combine(bin, Path.GetFileName(tool)));
        using (var chmod = Process.Start("chmod", "+x " + string.Join(" ", Directory.GetFiles(bin).Select(f => "'" + f + "'"))))
            chmod.WaitForExit();
        return bin;
    }

    private static string Calls(string bin) => File.Exists(Path.Combine(bin, "calls.log")) ? File.ReadAllText(Path.Combine(bin, "calls.log")) : "";

    [Fact]
    public async Task FFMpeg_OutputStreamDeliversFrames_BadArgumentsEndWithFfmpegsMessage_LimitRespected()
    {
        using var temp = new TempFolder();
        var ffmpeg = new FFMpeg();
        var output = new MemoryStream();
        var status = new ConcurrentQueue<string>();
        var ended = new ManualResetEventSlim();
        ffmpeg.ProcessFrame += (data, length) => { lock (output) output.Write(data, 0, length); };
        ffmpeg.ProcessStatus += status.Enqueue;
        ffmpeg.Connected += up => { if (!up) ended.Set(); };

        await Task.Run(() => ffmpeg.StartOutputStreamMono("-f lavfi -i testsrc=size=32x24:rate=5 -frames:v 2 -f image2pipe -vcodec mjpeg", temp.Path, "cam"));
        Assert.True(ended.Wait(10000), "ffmpeg did not end");
        int Markers(byte b) { lock (output) { var a = output.ToArray(); return Enumerable.Range(0, a.Length - 1).Count(i => a[i] == 0xFF && a[i + 1] == b); } }
        Assert.True(SpinWait.SpinUntil(() => Markers(0xD9) >= 2, 3000), "two JPEG frames expected");
        Assert.Equal(2, Markers(0xD8));
        Assert.Contains(status, l => l.StartsWith("frame="));
        ffmpeg.Stop();
        Assert.Equal(0, FFMpegLimit.Streamers);

        // an unknown input format: no frames, ffmpeg's own message arrives as status
        var bad = new FFMpeg();
        var badStatus = new ConcurrentQueue<string>();
        var badEnded = new ManualResetEventSlim();
        var frames = 0;
        bad.ProcessFrame += (_, _) => Interlocked.Increment(ref frames);
        bad.ProcessStatus += badStatus.Enqueue;
        bad.Connected += up => { if (!up) badEnded.Set(); };
        await Task.Run(() => bad.StartOutputStreamMono("-f nosuchformat -i x -f mjpeg", temp.Path, "cam"));
        Assert.True(badEnded.Wait(10000));
        Assert.Contains(badStatus, l => l.Contains("Unknown input format: 'nosuchformat'"));
        Assert.Equal(0, frames);
        bad.Stop();

        // no stream beyond the limit
        var limit = FFMpegLimit.Limit;
        try
        {
            FFMpegLimit.Limit = 0;
            var refused = new FFMpeg();
            var started = false;
            refused.Connected += _ => started = true;
            refused.StartOutputStreamMono("-f lavfi -i testsrc -f mjpeg", temp.Path, "cam");
            Assert.False(started);
            Assert.Equal(0, FFMpegLimit.Streamers);
        }
        finally { FFMpegLimit.Limit = limit; }
    }

    [Fact]
    public void SystemEventLog_OnMonoWritesSourceAndMessageToTheConsole()
    {
        var previous = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { SystemEventLog.WriteEntry("NORSAVAN", "Licence refreshed", EventLogEntryType.Information); }
        finally { Console.SetOut(previous); }
        Assert.Equal("NORSAVAN: Licence refreshed" + Environment.NewLine, captured.ToString());
    }

    [Fact]
    public void Jigsaw_ReadsAndWritesKnxdConf_RestartsKnxd_MissingFileGivesEmptySettings()
    {
        using var temp = new TempFolder();
        var etc = temp.Sub("etc");
        var bin = ToolsLayer(temp);
        File.WriteAllText(Path.Combine(etc, "knxd.conf"),
            "# knxd options\nKNXD_OPTS=\"-n 'Jigsaw KNX' -e 1.1.128 -E 1.1.129:8 -D -T -S -b tpuarts:/dev/ttyKNX1\"\nSTART_KNXD=YES\n");

        JigsawKNXSettings read = null;
        PrivateMounts.Run(() =>
        {
            Assert.True(JigsawHelper.IsJigsawKNX());
            read = JigsawHelper.GetJigsawKNXSettings();
            JigsawHelper.SetJigsawKNXSettings(new JigsawKNXSettings { PhysicalName = "Hall", PhysicalAddress = "1.2.10" });
        }, ("/etc", etc, true), ("/usr/bin", bin, true));

        Assert.Equal(("Jigsaw KNX", "1.1.128"), (read.PhysicalName, read.PhysicalAddress));
        Assert.Equal(new[] { "# knxd options", "KNXD_OPTS=\"-n 'Hall' -e 1.2.10 -E 1.2.11:8 -D -T -S -b tpuarts:/dev/ttyKNX1\"", "START_KNXD=YES" },
            File.ReadAllLines(Path.Combine(etc, "knxd.conf")));
        Assert.Equal("systemctl restart knxd.service\n", Calls(bin));
        Assert.False(File.Exists("/etc/knxd.conf") && File.ReadAllText("/etc/knxd.conf").Contains("Hall"));

        // a host without knxd: not a Jigsaw, empty settings
        var bare = temp.Sub("etc-bare");
        PrivateMounts.Run(() =>
        {
            Assert.False(JigsawHelper.IsJigsawKNX());
            read = JigsawHelper.GetJigsawKNXSettings();
        }, ("/etc", bare, true));
        Assert.Equal(("", ""), (read.PhysicalName, read.PhysicalAddress));
    }

    [Fact]
    public void InputReader_ExportsPinReadsActiveLowAndReleases_UnsafeNameTouchesNothing()
    {
        using var temp = new TempFolder();
        var sysClass = temp.Sub("sys-class");
        var chip = new GpioChipDouble(sysClass);
        var bin = ToolsLayer(temp);
        bool pressed = false, released = true, unsafeRead = true;

        PrivateMounts.Run(() =>
        {
            var input = new InputReader();
            input.Allocate("17");
            chip.Sync();
            input.SetPinInput();
            input.SetPinPullup();
            Assert.Equal(("in", "up"), (chip.Pin("17", "direction"), chip.Pin("17", "pull")));
            released = input.Read();            // value 1: not pressed
            chip.SetValue("17", 0);
            pressed = input.Read();             // value 0: pressed (active low)
            input.Release();
            chip.Sync();

            var bad = new InputReader();
            bad.Allocate("17;reboot");
            unsafeRead = bad.Read();
        }, ("/sys/class", sysClass, false), ("/usr/bin", bin, true));

        Assert.True(pressed);
        Assert.False(released);
        Assert.False(unsafeRead);
        Assert.False(Directory.Exists(Path.Combine(chip.Root, "gpio17")));
        Assert.Equal("", File.ReadAllText(Path.Combine(chip.Root, "export")));
        Assert.Equal("gpio -g mode 17 up\n", Calls(bin));
    }

    /// <summary>A stand-in /sys/class/net: a wired and a Wi-Fi interface backed by a device, and lo.</summary>
    private static string NetClass(TempFolder temp)
    {
        var net = temp.Sub("sys-class-net");
        void Link(string name, string mac, string flags, int index, bool device, bool wifi)
        {
            var dir = Directory.CreateDirectory(Path.Combine(net, name)).FullName;
            if (device) Directory.CreateDirectory(Path.Combine(dir, "device"));
            if (wifi) Directory.CreateDirectory(Path.Combine(dir, "wireless"));
            File.WriteAllText(Path.Combine(dir, "address"), mac + "\n");
            File.WriteAllText(Path.Combine(dir, "flags"), flags + "\n");
            File.WriteAllText(Path.Combine(dir, "ifindex"), index + "\n");
        }
        Link("lo", "00:00:00:00:00:00", "0x9", 1, false, false);
        Link("enp9s0", "02:00:00:aa:bb:cc", "0x1003", 7, true, false);
        Link("wlp2s0", "02:00:00:dd:ee:ff", "0x1002", 8, true, true);
        return net;
    }

    [Fact]
    public void NetworkHelper_ListsInterfaces_StoresStaticAddressing_ScansAndJoinsWifi_RefusesBadAddress()
    {
        using var temp = new TempFolder();
        var etc = temp.Sub("etc");
        var bin = ToolsLayer(temp);
        var net = NetClass(temp);
        File.WriteAllText(Path.Combine(bin, "iw.scan"),
            "BSS 02:11:22:33:44:01(on wlp2s0)\n\tsignal: -71.00 dBm\n\tSSID: Garage\n" +
            "BSS 02:11:22:33:44:02(on wlp2s0)\n\tsignal: -40.00 dBm\n\tSSID: Home\n" +
            "BSS 02:11:22:33:44:03(on wlp2s0)\n\tsignal: -80.00 dBm\n\tSSID: Home\n" +
            "BSS 02:11:22:33:44:04(on wlp2s0)\n\tsignal: -60.00 dBm\n\tSSID: \n");

        NetworkAdapterSettings before = null, after = null;
        System.Collections.Generic.List<MelviLix.Services.Network.NetworkInterface> interfaces = null;
        System.Collections.Generic.List<string> networks = null;
        string joined = null;
        Exception badAddress = null;
        PrivateMounts.Run(() =>
        {
            interfaces = NetworkHelper.GetInterfaces();
            Assert.True(NetworkHelper.IsEnabled("enp9s0"));
            Assert.False(NetworkHelper.IsEnabled("wlp2s0"));
            before = NetworkHelper.GetSettings("enp9s0");
            NetworkHelper.SetSettings(new NetworkAdapterSettings
            {
                Name = "enp9s0", DHCPEnabled = false, ServerIP = "192.168.5.20", Subnet = "255.255.255.0",
                Gateway = "192.168.5.1", PrimaryDNS = "192.168.5.1", SecondaryDNS = "9.9.9.9", IPv4LinkLocal = false,
            });
            after = NetworkHelper.GetSettings("enp9s0");
            badAddress = Record.Exception(() => NetworkHelper.SetSettings(new NetworkAdapterSettings { Name = "enp9s0", ServerIP = "300.1.2.3", Subnet = "255.255.255.0" }));
            Assert.Null(NetworkHelper.GetSettings("nosuch0"));

            Assert.Equal("wlp2s0", Assert.Single(NetworkHelper.GetWifiInterfaces()).Name);
            networks = NetworkHelper.Scan("wlp2s0");
            NetworkHelper.Connect("wlp2s0", "Home", "pa\"ss");
            File.WriteAllText(Path.Combine(bin, "iw.link"), "Connected to 02:11:22:33:44:02 (on wlp2s0)\n\tSSID: Home\n\tfreq: 2437\n");
            joined = NetworkHelper.GetWifiNetwork("wlp2s0");
        }, ("/etc", etc, true), ("/usr/bin", bin, true), ("/sys/class/net", net, false));

        Assert.Equal(new[] { ("enp9s0", NetworkInterfaceType.Ethernet, 7u), ("wlp2s0", NetworkInterfaceType.WiFi, 8u) },
            interfaces.Select(i => (i.Name, i.Type, i.Index)));
        Assert.Equal(("02:00:00:AA:BB:CC", true), (before.MAC, before.DHCPEnabled));
        Assert.Equal((false, "192.168.5.20", "255.255.255.0", "192.168.5.1", "192.168.5.1", "9.9.9.9", false),
            (after.DHCPEnabled, after.ServerIP, after.Subnet, after.Gateway, after.PrimaryDNS, after.SecondaryDNS, after.IPv4LinkLocal));
        Assert.Contains("Address=192.168.5.20/24", File.ReadAllText(Path.Combine(etc, "systemd", "network", "20-enp9s0.network")));
        Assert.Equal("Invalid IPv4 address '300.1.2.3'." + Environment.NewLine + "Parameter name: ns", Assert.IsType<ArgumentException>(badAddress).Message);

        Assert.Equal(new[] { "Home", "Garage" }, networks);
        var wpa = File.ReadAllText(Path.Combine(etc, "wpa_supplicant", "wpa_supplicant-wlp2s0.conf"));
        Assert.Contains("ssid=\"Home\"", wpa);
        Assert.Contains("psk=\"pa\\\"ss\"", wpa);
        Assert.Equal("Home", joined);
        Assert.Equal(new[]
        {
            "networkctl reload", "networkctl reconfigure enp9s0", "iw dev wlp2s0 scan",
            "systemctl enable wpa_supplicant@wlp2s0.service", "systemctl restart wpa_supplicant@wlp2s0.service", "iw dev wlp2s0 link",
        }, Calls(bin).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }
}

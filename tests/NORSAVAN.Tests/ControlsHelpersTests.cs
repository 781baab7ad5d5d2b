using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrideRia.Data;
using BrideRia.Data.Users;
using BrideRia.Data.Weather;
using MelviLix.Client.Actions;
using MelviLix.Client.Data;
using MelviLix.Client.Helpers;
using MelviLix.Common;
using MelviLix.Config.Controls;
using MelviLix.Config.Log;
using MelviLix.Drivers.Helpers;
using MelviLix.Helpers;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Network;
using MelviLix.Helpers.Serialization;
using UICommon.Controls;
using UICommon.Helpers;
using Xunit;
using Drawing = System.Drawing;

namespace NORSAVAN.Tests;

public enum ChSample { [Description("Very happy")] Happy, SoSo, HTTPError, X }

public class ChCounter : ICounterStatisticData
{
    public double MinValue { get; set; }
    public double MaxValue { get; set; }
    public double AverageValue { get; set; }
    public string ObjectName { get; set; }
    public string PropertyName { get; set; }
    public string Units { get; set; }
    public int? DecimalPlaces { get; set; }
    public double SumValue { get; set; }
    public double TotalValue { get; set; }
}

public class ChReading
{
    public string Name { get; set; }
    public int Size { get; set; }
}

public class ChRow
{
    public int Id;
    public string Text;
}

public class ControlsHelpersTests
{
    private static T BinaryRoundTrip<T>(T value)
    {
        var formatter = new BinaryFormatter();
        using var stream = new MemoryStream();
        formatter.Serialize(stream, value);
        stream.Position = 0;
        return (T)formatter.Deserialize(stream);
    }

    // The owner-drawn controls paint under Mono/Xvfb, and a CMButton, upright or wide, does not starve the others.
    [Fact]
    public void OwnerDrawnControlsPaintOnAForm()
    {
        int buttonPaints = 0, paintsSoFar = 0, plainPaints = 0, profilePaints = 0, dateWidth = 0, frameCentre = 0;
        var drawnRows = new HashSet<int>();
        Exception error = null;
        // The form runs on its own thread: a control that repaints endlessly keeps Application.DoEvents
        // from returning, and the join below then fails instead of hanging the test run.
        var ui = new Thread(() =>
        {
            try
            {
                using var form = new Form { Size = new Drawing.Size(700, 400), StartPosition = FormStartPosition.Manual, Location = new Drawing.Point(0, 0) };
                var button = new CMButton { Text = "Connect", Location = new Drawing.Point(10, 40), Size = new Drawing.Size(140, 60), ImageSvg = "Connect" };
                var wide = new CMButton { Text = "Add", Location = new Drawing.Point(10, 300), Size = new Drawing.Size(300, 40), ImageSvg = "Add" };
                var frame = new CMFrame { Location = new Drawing.Point(160, 40), Size = new Drawing.Size(150, 60), BackgroundColor = Drawing.Color.LightYellow };
                var list = new IndexedListBox { Location = new Drawing.Point(320, 40), Size = new Drawing.Size(150, 80) };
                list.Items.AddRange(new object[] { "alpha", "beta", "gamma" });
                var profiles = new ProfileListBox { Location = new Drawing.Point(10, 130), Size = new Drawing.Size(300, 120) };
                profiles.Items = new List<ConnectionProfile> { new(true) { Name = "Home", UserName = "admin" }, new(true) { Name = "Office", UserName = "bob" } };
                var wizard = new TabControlWizard { Location = new Drawing.Point(320, 130), Size = new Drawing.Size(300, 120) };
                wizard.TabPages.Add("Step 1");
                var strip = new ToolStrip { Dock = DockStyle.Top };
                var date = new ToolStripDateTimePicker();
                strip.Items.AddRange(new ToolStripItem[] { new ToolStripButtonSvg { Text = "Add", ImageSvg = "Add" }, date });
                var plain = new Panel { Location = new Drawing.Point(10, 260), Size = new Drawing.Size(100, 30) };
                form.Controls.AddRange(new Control[] { button, wide, frame, list, profiles, wizard, plain, strip });
                button.Paint += (s, e) => buttonPaints++;
                wide.Paint += (s, e) => buttonPaints++;
                plain.Paint += (s, e) => plainPaints++;
                profiles.Controls[0].Paint += (s, e) => profilePaints++;
                list.DrawItem += (s, e) => drawnRows.Add(e.Index);

                form.Show();
                var clock = Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 3000 && (plainPaints == 0 || profilePaints == 0 || drawnRows.Count < 3))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                paintsSoFar = buttonPaints;
                form.Refresh();
                for (var settle = Stopwatch.StartNew(); settle.ElapsedMilliseconds < 500;) { Application.DoEvents(); Thread.Sleep(10); }
                dateWidth = date.Width;
                using var frameImage = new Drawing.Bitmap(frame.Width, frame.Height);
                frame.DrawToBitmap(frameImage, new Drawing.Rectangle(0, 0, frame.Width, frame.Height));
                frameCentre = frameImage.GetPixel(frame.Width / 2, frame.Height / 2).ToArgb();
                form.Close();
            }
            catch (Exception e)
            {
                error = e;
            }
        }) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();

        Assert.True(ui.Join(TimeSpan.FromSeconds(20)), $"the form never settled: CMButton painted {buttonPaints} times");
        Assert.Null(error);
        Assert.True(plainPaints > 0 && profilePaints > 0, $"plain panel {plainPaints}, profile rows {profilePaints}");
        Assert.Equal(new[] { 0, 1, 2 }, drawnRows.OrderBy(i => i));
        Assert.InRange(buttonPaints, 1, paintsSoFar + 5); // painted, and again only for the refresh
        Assert.Equal(Drawing.Color.LightYellow.ToArgb(), frameCentre);
        Assert.True(dateWidth >= 180, "date picker width " + dateWidth);
    }

    [Fact]
    public void ProfileRowDoubleClickConnectsOnce()
    {
        var list = new ProfileListBox();
        list.Items = new List<ConnectionProfile> { new(false) };
        int connects = 0;
        list.Connect += _ => connects++;
        Control row = list.Controls[0];
        typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(row, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(row, new object[] { EventArgs.Empty });
        Assert.Equal(1, connects);
    }

    [Fact]
    public void NamespaceTreeView_SelectsTheFirstNodeOfAType()
    {
        TreeNode Node(string text, string type, params TreeNode[] children) =>
            new TreeNode(text, children) { Tag = new MelviLix.NameSpace.NodeTypeInfo(typeof(object)) { Type = type } };
        using var tree = new NamespaceTreeView();
        tree.Nodes.Add(Node("Building", "Building", Node("A", "A", Node("first", "T")), Node("B", "B", Node("second", "T"))));
        tree.SelectNodeWithType("T");
        Assert.Equal("first", tree.SelectedNode?.Text);
    }

    [Fact]
    public void TextHelpersFollowTheirRules()
    {
        Assert.Equal(new[] { true, false, false, true, true, false, false },
            new[] { ("2.1.0", "2.0.9"), ("2.0.9", "2.1.0"), ("2.0.0", "2.0.0"), ("10.0.0", "9.9.9"), ("2.0.1", "2.0.0"), ("2.x.0", "1.0.0"), (null, "1.0.0") }
                .Select(v => VersionComparer.VersionNewer(v.Item1, v.Item2)));

        Assert.True(NetworkAddressValidation.IsValidIPv4("192.168.1.10"));
        Assert.False(NetworkAddressValidation.IsValidIPv4("::1"));
        Assert.True(NetworkAddressValidation.IsValidIPv6("fe80::1"));
        Assert.Equal(new[] { true, true, true, false, false, false },
            new[] { "255.255.255.0", "255.255.254.0", "0.0.0.0", "255.255.0.255", "255.255.255", "256.0.0.0" }.Select(NetworkAddressValidation.IsValidSubnetMask));
        Assert.False(NetworkAddressValidation.IsValidIPv6PrefixLength(129));

        Assert.Equal(new[] { "Backup", "Backup", "Export", "LegacyExport", "LegacyBackup", "Zip", "Unknown" },
            new[] { "a.ccbackup", "b.NORSAVANARCHIVE", "c.norsavanExport", "d.norsavan", "e.norsavanBackup", "f.zip", "g" }.Select(p => ConfigurationFileExtensions.GetKind(p).ToString()));

        Assert.Equal("http://bob:pw@10.0.0.2/x", CredentialsIntoString.BuildString("http://%u:%p@%ip/x", "bob", "pw", "10.0.0.2"));
        Assert.Equal("http://bob:%p@10.0.0.2/x", CredentialsIntoString.BuildString("http://%u:%p@%ip/x", "bob", "", "10.0.0.2"));

        Assert.Equal(new[] { "Very happy", "So So", "HTTP Error", "X", "9" },
            new[] { ChSample.Happy, ChSample.SoSo, ChSample.HTTPError, ChSample.X, (ChSample)9 }.Select(v => EnumHelper.GetEnumDescription(v)));
    }

    [Fact]
    public void DataHelpersSyncSerializeAndSummarise()
    {
        var kept = new ChRow { Id = 1, Text = "a" };
        var target = new List<ChRow> { kept, new() { Id = 2, Text = "b" }, new() { Id = 3, Text = "c" } };
        var source = new List<ChRow> { new() { Id = 3, Text = "c" }, new() { Id = 1, Text = "A" }, new() { Id = 4, Text = "d" } };
        ListHelper.SyncByKey(source, target, r => r.Id, true, (from, to) => to.Text = from.Text);
        Assert.Equal(new[] { "3c", "1A", "4d" }, target.Select(r => r.Id + r.Text));
        Assert.Same(kept, target[1]);

        var speak = (SpeakText)JSSer.Deserialize(JSSer.Serialize(new SpeakText { Text = "Hello" }), typeof(SpeakText));
        Assert.Equal(("Hello", "SpeakText"), (speak.Text, speak.ActionName));
        Assert.Null(JSSer.Deserialize("{broken", typeof(SpeakText)));

        string xml = XMLConverter.SerializeObjectToXML(new ChReading { Name = "meter", Size = 2 });
        Assert.Equal(("meter", 2), Pair(new XMLConverter(null).DeserializeXMLToObject<ChReading>(xml)));
        Assert.Equal(("q", 5), Pair(new XMLConverter(null).DeserializeXMLToObject<ChRow2>("<Row><Name>q</Name><Size>5</Size></Row>", "Row")));
        Assert.Null(new XMLConverter(null).DeserializeXMLToObject<ChReading>(""));

        var counter = new StatisticsData(new ChCounter { MinValue = 1.234, MaxValue = 5.678, AverageValue = 3.456, SumValue = 10, TotalValue = 20.55, DecimalPlaces = 1 });
        Assert.Equal(new[] { "Min", "Max", "Avg", "Count", "Total" }, counter.GetStatValuesNames());
        Assert.Equal(new[] { 1.2, 5.7, 3.5, 10, 20.6 }, counter.GetStatValues());
        Assert.Equal(2, new StatisticsData(new ChCounter { MinValue = 1 }).DecimalPlaces);
    }

    private static (string, int) Pair(ChReading r) => (r.Name, r.Size);

    [Fact]
    public async Task EnvironmentHelpersWaitForFilesFindScreensAndReadCertificates()
    {
        string file = Path.GetTempFileName();
        try
        {
            var locked = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            _ = Task.Delay(300).ContinueWith(_ => locked.Dispose());
            Assert.True(await WaitFile.WaitForFile(file));
        }
        finally
        {
            File.Delete(file);
        }

        Drawing.Rectangle bounds = Screen.AllScreens[0].Bounds;
        var inside = new Drawing.Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        Assert.True(PointOnScreen.ThisPointIsOnOneOfTheConnectedScreens(inside));
        Assert.NotNull(PointOnScreen.GetScreenFromPoint(inside));
        Assert.False(PointOnScreen.ThisPointIsOnOneOfTheConnectedScreens(new Drawing.Point(-100000, -100000)));

        var data = new CertificateData(MakeCertificate());
        Assert.Equal("CN=controller", data.Certificate.SubjectDN.ToString());
        Assert.True(data.PrivateKey.IsPrivate);
        Assert.Throws<ArgumentNullException>(() => new CertificateData(null));
    }

    private static X509Certificate2 MakeCertificate()
    {
        var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
        keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
        var pair = keys.GenerateKeyPair();
        var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=controller");
        var generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
        generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
        generator.SetIssuerDN(name);
        generator.SetSubjectDN(name);
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
        generator.SetPublicKey(pair.Public);
        var certificate = generator.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
        var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("key", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate) });
        using var pfx = new MemoryStream();
        store.Save(pfx, "pw".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
    }

    // Client action data and cloud data round-trip with the serializer they are made for.
    [Fact]
    public void ClientActionsRoundTripThroughBinaryAndClientJson()
    {
        var program = BinaryRoundTrip(new RunProgram2 { WinEnable = true, WinProgramName = "calc", AndroidEnable = AndroidProgStartEnable.URL, AndroidUrl = "http://x/" });
        Assert.Equal("Android URL: http://x/, Windows: calc ", program.ToString());
        Assert.Equal(("door.wav", "PlaySound"), (BinaryRoundTrip(new PlaySound { Sound = "door.wav" }).Sound, BinaryRoundTrip(new PlaySound()).ActionName));
        Assert.Equal(new[] { "Themes\\Main", "hi", "Shutdown", "SleepMode" },
            new[] { BinaryRoundTrip(new ShowPanel { PanelPath = "Themes\\Main" }).ToString(), BinaryRoundTrip(new SpeakText { Text = "hi" }).ToString(), BinaryRoundTrip(new Shutdown()).ActionName, BinaryRoundTrip(new SleepMode()).ActionName });

        var viaClient = JSSer.Deserialize<RunProgram2>(JSSer.Serialize(new RunProgram2 { BrowserEnable = true, BrowserUrl = "http://b/" }));
        Assert.Equal("Browser URL: http://b/", viaClient.ToString());
    }

    [Fact]
    public void CloudDataRoundTripsThroughItsSerializers()
    {
        var forecast = BinaryRoundTrip(new WeatherForecast { Code = 3, Condition = "Rain", DayOfWeek = "Mon", High = 12.5, Low = 4 });
        Assert.Equal(("Rain", "Mon", 12.5, 4.0), (forecast.Condition, forecast.DayOfWeek, forecast.High, forecast.Low));

        var peer = new WireGuardPeerSettingsResponse { InterfaceAddress = "10.200.200.2/32", ServerPublicKey = "key", Endpoint = "localhost:51820", AllowedIps = "10.200.200.0/24" };
        var peerBack = JsonSerializer.Deserialize<WireGuardPeerSettingsResponse>(JsonSerializer.Serialize(peer));
        Assert.Equal(peer, peerBack);
        Assert.Equal(25, JsonSerializer.Deserialize<WireGuardPeerSettingsResponse>("{\"InterfaceAddress\":\"a\",\"ServerPublicKey\":\"b\",\"Endpoint\":\"c\",\"AllowedIps\":\"d\"}").PersistentKeepalive);
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<WireGuardPeerSettingsResponse>("{\"Endpoint\":\"c\"}"));

        var users = new CloudUsers { ControllerID = 5, Owner = new ControllerUserInfo { Username = "owner", UserType = UserType.Administrator }, Users = new List<ControllerUserInfo> { new() { Username = "guest", UserType = UserType.Guest } } };
        var usersBack = Newtonsoft.Json.JsonConvert.DeserializeObject<CloudUsers>(Newtonsoft.Json.JsonConvert.SerializeObject(users));
        Assert.Equal((5, "owner", UserType.Guest), (usersBack.ControllerID, usersBack.Owner.Username, usersBack.Users.Single().UserType));
    }
}

/// <summary>Read from documents whose root element is named by the caller ("Row").</summary>
public class ChRow2 : ChReading { }

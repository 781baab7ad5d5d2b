using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.Object;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using Xunit;

namespace NORSAVAN.Tests;

public enum CoreLevel { Off, Low, High }

[Serializable]
public class CorePart : SimpleObject
{
    [SettingInfo] public string A { get; set; }
    [SettingInfo] public int B { get; set; }
}

[Serializable]
public class CorePartPlus : CorePart
{
    [SettingInfo] public string C { get; set; }
}

[Serializable]
public class CoreBase : GenericObject
{
    public CoreBase() { }
    protected CoreBase(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [SettingInfo] public string First { get; set; }
}

[Serializable]
public class CoreSample : CoreBase
{
    public CoreSample() { }
    protected CoreSample(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [SettingInfo] public CoreLevel Level { get; set; }
    [SettingInfo] public double Factor { get; set; }
    [SettingInfo] public TimeSpan Period { get; set; }
    [SettingInfo] public Version Ver { get; set; }
    [SettingInfo] public TimeSpan? Wait { get; set; }
    [SettingInfo(ClientOnly = true)] public string Window { get; set; }
    [SettingInfo(OldSerName = "Older;Oldest")] public string Current { get; set; }
    [SettingInfo] public object Any { get; set; }
    [SettingInfo] public GenericObject Inner { get; set; }
    [SettingInfo] public CorePart Part { get; set; }
    [SettingInfo] public CultureInfo Culture { get; set; }
    [SettingInfo(Translate = true)] public string Title { get; set; }
    public string NotASetting { get; set; }
    protected override object ConvertSetting(string name, object item) => name == nameof(Factor) && item is double d && d < 0 ? 0.0 : item;
}

[Serializable]
public class CoreRoom : NodeBase
{
    public CoreRoom() { }
    protected CoreRoom(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [SettingInfo] public string Label { get; set; }
    [SettingInfo] public TimeSpan Delay { get; set; }
}

/// <summary>Records what the code reports to the controller (IServer) it is given.</summary>
public class CoreServerLog : RealProxy
{
    public readonly List<string> Calls = new();
    public CoreServerLog() : base(typeof(IServer)) { }
    public IServer Server => (IServer)GetTransparentProxy();

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        Calls.Add(call.MethodName + ":" + string.Join("|", call.InArgs.Select(a => a?.ToString())));
        var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
        return new ReturnMessage(type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
    }
}

public class CoreSerializationTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "core-ser-" + Guid.NewGuid().ToString("N"));

    public CoreSerializationTests() => Directory.CreateDirectory(_dir);

    public void Dispose() => Directory.Delete(_dir, true);

    private static NodeHost MakeTree()
    {
        var root = new NodeHost { Name = "", NodeObject = new CoreRoom { Label = "root" } };
        var folder = root.AddSubnode("F", new CoreRoom { Label = "f" });
        folder.AddSubnode("A", new CoreRoom { Label = "a", Delay = TimeSpan.FromSeconds(5) });
        folder.AddSubnode("B", new CoreRoom { Label = "b" });
        return root;
    }

    private static string Show(NodeHost root) => string.Join(" ", root.Select(n => n.Path + "=" + (n.NodeObject as CoreRoom)?.Label));

    // A configuration tree through the JSON serializer, as text, stream and base64.
    [Fact]
    public void NodeTreeRoundTripsThroughJsonStreamAndBase64()
    {
        var root = MakeTree();

        var fromText = NorsavanSerializer.Deserialize<NodeHost>(NorsavanSerializer.Serialize(root));
        var fromStream = NorsavanSerializer.DeserializeStreamAsync<NodeHost>(NorsavanSerializer.SerializeToStreamAsync(root, CancellationToken.None).Result).Result;
        var fromBase64 = NorsavanSerializer.DeserializeFromBase64<NodeHost>(NorsavanSerializer.SerializeToBase64(root));

        Assert.Equal("=root F=f F\\A=a F\\B=b", Show(fromText));
        Assert.Equal(Show(root), Show(fromStream));
        Assert.Equal(Show(root), Show(fromBase64));
        Assert.Equal(TimeSpan.FromSeconds(5), ((CoreRoom)fromText.GetNode("F\\A", true).NodeObject).Delay);
        Assert.Same(fromText.GetNode("F", true), fromText.GetNode("F\\B", true).Parent);
    }

    [Fact]
    public void SettingsWhoseJsonIsAStringButNotConvertibleComeBack()
    {
        var sample = new CoreSample { Period = TimeSpan.FromMinutes(90), Ver = new Version(1, 2, 3), Wait = TimeSpan.FromSeconds(3), Culture = new CultureInfo("de-AT") };

        var back = NorsavanSerializer.Deserialize<CoreSample>(NorsavanSerializer.Serialize(sample));

        Assert.Equal(TimeSpan.FromMinutes(90), back.Period);
        Assert.Equal(new Version(1, 2, 3), back.Ver);
        Assert.Equal(TimeSpan.FromSeconds(3), back.Wait);
        Assert.Equal("de-AT", back.Culture.Name);
    }

    [Fact]
    public void DbContextLeavesOutClientOnlySettings()
    {
        var sample = new CoreSample { First = "shared", Window = "10,10,200,100" };

        var forClient = NorsavanSerializer.Serialize(sample);
        var forDb = NorsavanSerializer.Serialize(sample, NORSAVANSerializerContextEnum.Db);

        Assert.Equal("10,10,200,100", NorsavanSerializer.Deserialize<CoreSample>(forClient).Window);
        Assert.DoesNotContain("Window", forDb);
        Assert.Equal("shared", NorsavanSerializer.Deserialize<CoreSample>(forDb, NORSAVANSerializerContextEnum.Db).First);
    }

    [Fact]
    public void ABooleanListReadsBackWhole()
    {
        var reader = new System.Text.Json.Utf8JsonReader(System.Text.Encoding.UTF8.GetBytes("[true,false,true]"));
        reader.Read();
        Assert.Equal(new List<bool> { true, false, true }, (List<bool>)NorsavanSerializer.ReadValue(typeof(List<bool>), ref reader, NorsavanSerializer.DefaultOptions));
    }

    [Fact]
    public void PolymorphicSettingsKeepTheirTypesAndAnUnknownTypeReadsAsNull()
    {
        var sample = new CoreSample { Any = 5L, Inner = new CoreSample { First = "inner" }, Part = new CorePart { A = "p", B = 7 } };

        var back = NorsavanSerializer.Deserialize<CoreSample>(NorsavanSerializer.Serialize(sample));
        var unknown = NorsavanSerializer.Deserialize<CoreSample>("{\"Inner\":{\"$type\":\"Gone.Type, Gone\"},\"First\":\"kept\"}");

        Assert.IsType<long>(back.Any);
        Assert.Equal("inner", Assert.IsType<CoreSample>(back.Inner).First);
        Assert.Equal(7, back.Part.B);
        Assert.Null(unknown.Inner);
        Assert.Equal("kept", unknown.First);

        var listOptions = new System.Text.Json.JsonSerializerOptions(NorsavanSerializer.DefaultOptions) { Converters = { new SimpleObjectListConverter<CorePart>() } };
        var parts = System.Text.Json.JsonSerializer.Deserialize<List<CorePart>>(System.Text.Json.JsonSerializer.Serialize(new List<CorePart> { new CorePart { B = 1 }, new CorePartPlus { B = 2, C = "c" } }, listOptions), listOptions);
        Assert.Equal(new[] { 1, 2 }, parts.Select(p => p.B));
        Assert.Equal("c", Assert.IsType<CorePartPlus>(parts[1]).C);
    }

    [Fact]
    public void TranslatedSettingsAreWrittenInBracketsAndReadWithout()
    {
        var json = NorsavanSerializer.Serialize(new CoreSample { Title = "Living room" });

        Assert.Contains("\"Title\":\"[[Living room]]\"", json);
        Assert.Equal("Living room", NorsavanSerializer.Deserialize<CoreSample>(json).Title);
    }

    [Fact]
    public void OldSettingNamesAndEnumNamesAreReadAndConvertSettingApplies()
    {
        var back = NorsavanSerializer.Deserialize<CoreSample>("{\"Oldest\":\"legacy\",\"Factor\":-2.5,\"Level\":\"High\",\"NoSuchSetting\":1}");

        Assert.Equal("legacy", back.Current);
        Assert.Equal(0.0, back.Factor);
        Assert.Equal(CoreLevel.High, back.Level);
    }

    [Fact]
    public void WriteFileAndReadFromFileAndAMissingFileGivesANewObject()
    {
        var file = Path.Combine(_dir, "sample.json");
        NorsavanSerializer.WriteFile(file, new CoreSample { First = "on disk", Period = TimeSpan.FromHours(1) });

        var back = NorsavanSerializer.ReadFromFile<CoreSample>(file);
        var missing = NorsavanSerializer.ReadFromFile<CoreSample>(Path.Combine(_dir, "none.json"));

        Assert.Equal("on disk", back.First);
        Assert.Equal(TimeSpan.FromHours(1), back.Period);
        Assert.Null(missing.First);
        Assert.Throws<System.Text.Json.JsonException>(() => NorsavanSerializer.Deserialize<CoreSample>("{\"First\":"));
    }
    // Encrypted save and load of a configuration file.
    [Fact]
    public void ReliableSaveEncryptsAndLoadFallsBackToTheTmpFile()
    {
        var log = new CoreServerLog();
        var file = Path.Combine(_dir, "config.json");

        Assert.True(ReliableSerialization.Save(log.Server, new CoreSample { First = "secret", Period = TimeSpan.FromMinutes(5) }, file, "pw"));
        Assert.DoesNotContain("secret", File.ReadAllText(file));
        Assert.False(File.Exists(file + ".tmp"));
        Assert.Equal(TimeSpan.FromMinutes(5), ReliableSerialization.LoadJsonAsync<CoreSample>(log.Server, file, "pw").Result.Period);

        File.Move(file, file + ".tmp");
        Assert.Equal("secret", ReliableSerialization.LoadJsonAsync<CoreSample>(log.Server, file, "pw").Result.First);
        Assert.Empty(log.Calls);
    }

    [Fact]
    public void WrongPasswordOrMissingFolderIsLoggedAndGivesNothing()
    {
        var log = new CoreServerLog();
        var file = Path.Combine(_dir, "config.json");
        ReliableSerialization.Save(log.Server, new CoreSample { First = "secret" }, file, "pw");

        Assert.Null(ReliableSerialization.LoadJsonAsync<CoreSample>(log.Server, file, "wrong").Result);
        Assert.Null(ReliableSerialization.LoadJsonAsync<CoreSample>(log.Server, Path.Combine(_dir, "none.json"), "pw").Result);
        Assert.False(ReliableSerialization.Save(log.Server, new CoreSample(), Path.Combine(_dir, "no", "x.json"), "pw"));

        Assert.Equal(2, log.Calls.Count);
        Assert.StartsWith("LogDeviceMessage:Error|MelviLix|Server|Error loading file " + file, log.Calls[0]);
        Assert.Contains("Error saving file", log.Calls[1]);
    }

    /// <summary>Writes types under the names older versions gave them.</summary>
    private class OldTypeNames : SerializationBinder
    {
        private readonly Dictionary<Type, string> _names;
        public OldTypeNames(Dictionary<Type, string> names) => _names = names;

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = null;
            if (_names.TryGetValue(serializedType, out var old))
            {
                typeName = old.Split(',')[0];
                assemblyName = old.Split(',')[1].Trim() + ", Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public override Type BindToType(string assemblyName, string typeName) => null;
    }

    private static void WriteLegacy(string file, object graph, Dictionary<Type, string> names)
    {
        using (var stream = File.Create(file))
        {
            new BinaryFormatter { Binder = new OldTypeNames(names) }.Serialize(stream, graph);
        }
    }

    // A legacy binary building file with renamed types.
    [Fact]
    public void LegacyBinaryBuildingLoadsUnderTheNewTypeNames()
    {
        var log = new CoreServerLog();
        var root = MakeTree();
        root.GetNode("F\\B", true).Name = "A"; // old files may hold siblings of one name
        var file = Path.Combine(_dir, "Building.bin");
        WriteLegacy(file, root, new() { [typeof(NodeHost)] = "MelviLix.Data.NodeHost, MelviLix" });
        var licenceFile = Path.Combine(_dir, "License.bin");
        WriteLegacy(licenceFile, new BrideRia.Data.License2 { ID = 7 }, new() { [typeof(BrideRia.Data.License2)] = "MelviLix.Data.License2, MelviLix" });

        var loaded = ConfigurationConverterHelper.LoadFromFile(log.Server, file, false);
        NodeHost fromStream;
        using (var stream = File.OpenRead(file))
        {
            fromStream = ConfigurationConverterHelper.LoadFromStreamBin(stream, false);
        }

        Assert.Contains("MelviLix.Data.NodeHost", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file)));
        Assert.Equal(new[] { "", "F", "F\\A", "F\\A (1)" }, loaded.Select(n => n.Path));
        Assert.All(loaded, n => Assert.IsType<CoreRoom>(n.NodeObject));
        Assert.Equal(4, fromStream.Count());
        Assert.Equal(7, ((BrideRia.Data.License2)ReliableSerialization.LoadBin(log.Server, licenceFile, new BinaryFormatter { Binder = new TypeNameConverter() })).ID);
        Assert.Empty(log.Calls);
    }

    [Fact]
    public void LegacyNodeOfAMissingPluginIsDroppedAndTheTreeStillInitialises()
    {
        var log = new CoreServerLog();
        var root = MakeTree();
        var file = Path.Combine(_dir, "Building.bin");
        WriteLegacy(file, root, new() { [typeof(CoreRoom)] = "GonePlugin.Thing, GonePlugin" });

        var loaded = ConfigurationConverterHelper.LoadFromFile(log.Server, file, false);
        loaded.Init(null);

        Assert.Equal(new[] { "", "F", "F\\A", "F\\B" }, loaded.Select(n => n.Path));
        Assert.All(loaded, n => Assert.Null(n.NodeObject));
    }

    [Fact]
    public void LegacyCultureInfoComesBackThroughTheSurrogates()
    {
        var sample = new CoreSample { First = "c", Culture = new CultureInfo("de-AT") };
        var reader = new BinaryFormatter { Binder = new TypeNameConverter(), SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector };
        var plain = new MemoryStream();
        new BinaryFormatter().Serialize(plain, sample);
        var viaSelector = new MemoryStream();
        new BinaryFormatter { SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector }.Serialize(viaSelector, sample);
        plain.Position = viaSelector.Position = 0;

        Assert.Equal("de-AT", ((CoreSample)reader.Deserialize(plain)).Culture.Name);
        Assert.Equal("de-AT", ((CoreSample)reader.Deserialize(viaSelector)).Culture.Name);
    }

    [Fact]
    public void AFileThatIsNoBuildingIsLoggedAndGivesNull()
    {
        var log = new CoreServerLog();
        var file = Path.Combine(_dir, "Building.bin");
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

        Assert.Null(ConfigurationConverterHelper.LoadFromFile(log.Server, file, false));
        Assert.Null(ConfigurationConverterHelper.LoadFromFile(log.Server, Path.Combine(_dir, "none.bin"), false));
        Assert.StartsWith("LogDeviceMessage:Error|MelviLix|Server|Error loading file " + file, Assert.Single(log.Calls));
    }

    // Settings found by reflection, bound by SettingData, copied by a binary clone.
    [Fact]
    public void SettingsAreFoundBaseFirstBoundBySettingDataAndCloned()
    {
        var settings = Reflector.GetSettings(typeof(CoreSample));
        var sample = new CoreSample();
        var level = new SettingData(settings.Single(s => s.Name == nameof(CoreSample.Level)), sample);
        var first = new SettingData(settings.Single(s => s.Name == nameof(CoreSample.First)), sample);

        level.SetValue("high");
        first.SetValue("one");
        sample.Window = "client only";
        var clone = (CoreSample)sample.Clone();

        Assert.Equal(nameof(CoreSample.First), settings[0].Name);
        Assert.DoesNotContain(settings, s => s.Name == nameof(CoreSample.NotASetting));
        Assert.Equal(CoreLevel.High, sample.Level);
        Assert.Equal(CoreLevel.High, level.Value);
        Assert.Equal("one", sample.First);
        Assert.NotSame(sample, clone);
        Assert.Equal(CoreLevel.High, clone.Level);
        Assert.Equal("one", clone.First);
        Assert.Null(clone.Window);
        Assert.Same(typeof(CoreSample), Reflector.ResolveTypeString(Reflector.GetTypeString(typeof(CoreSample))));
    }

    [Fact]
    public void SettingDataKeepsShowingTheObjectsValueWhenAWriteFails()
    {
        var sample = new CoreSample { Factor = 1.5 };
        var factor = new SettingData(Reflector.GetSettings(typeof(CoreSample)).Single(s => s.Name == nameof(CoreSample.Factor)), sample);

        factor.SetValue("not a number");
        factor.SetValue(null);

        Assert.Equal(1.5, sample.Factor);
        Assert.Equal(1.5, factor.Value);
    }

    /// <summary>An object as an older version wrote it: settings as plain entries.</summary>
    [Serializable]
    private class OldSample : ISerializable
    {
        public Dictionary<string, object> Entries = new();
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (var entry in Entries) info.AddValue(entry.Key, entry.Value);
        }
    }

    [Fact]
    public void BinaryEntriesUnderAnyOldNameAreConvertedIntoSettings()
    {
        var old = new OldSample();
        old.Entries["Oldest"] = "legacy";
        old.Entries["Level"] = 2;
        old.Entries["Factor"] = -3.0;
        old.Entries["Period"] = "00:01:00";
        var stream = new MemoryStream();
        new BinaryFormatter { Binder = new OldTypeNames(new() { [typeof(OldSample)] = typeof(CoreSample).FullName + ", " + typeof(CoreSample).Assembly.GetName().Name }) }.Serialize(stream, old);
        stream.Position = 0;

        var back = (CoreSample)new BinaryFormatter().Deserialize(stream);

        Assert.Equal("legacy", back.Current);
        Assert.Equal(CoreLevel.High, back.Level);
        Assert.Equal(0.0, back.Factor);
        Assert.Equal(TimeSpan.FromMinutes(1), back.Period);
    }
}

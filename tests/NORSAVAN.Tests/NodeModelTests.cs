using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Threading.Tasks;
using MelviLix.Dtos;
using MelviLix.Helpers;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Translations;
using MelviLix.Interfaces;
using MelviLix.Log.Data;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Node.Settings;
using MelviLix.References;
using Xunit;
using DColor = MelviLix.Drawing.Color;
using DPoint = MelviLix.Drawing.Point;
using DSize = MelviLix.Drawing.Size;

namespace NORSAVAN.Tests;

// Node types of this test assembly; TestCatalogue scans them as NamespaceBrowser scans a plugin.
[Serializable]
[NodeInfo(DisplayName = "Folder", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests", Catergory = "General")]
public class NmFolder : NodeBase { }

[Serializable]
[NodeInfo(DisplayName = "Lamp", Info = "Dimmable lamp", Catergory = "Devices", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests",
    Controls = "NORSAVAN.Tests.NmPanel, NORSAVAN.Tests")]
public class NmLamp : NodeBase
{
    private string _secret;
    private double _level;
    private int _raw;

    [NodeSetting(DisplayName = "Group address", Description = "Bus address")] public string Address { get; set; } = "1/1/1";
    [NodeSetting(PasswordField = true)] public string Secret { get => _secret; set { _secret = value; OnPropertyChanged(nameof(Secret)); } }
    [NodeSetting] public CallFunction Blink { get; set; } = new CallFunction("Blink", nameof(Toggle));
    [NodeValue(Unit = "%")] public double Level { get => _level; set { _level = value; OnPropertyChanged(nameof(Level)); } }
    [NodeValue(ReadOnly = true)] public int Hours { get; set; }
    [NodeValue(Hidden = true, IncludeInMonitorLog = false)] public int Raw { get => _raw; set { _raw = value; OnPropertyChanged(nameof(Raw)); } }
    public bool On { get; set; }
    [NodeFunction(DisplayName = "Toggle it", Description = "Switches the lamp")] public bool Toggle() => On = !On;
    [NodeFunction(Hidden = true)] public int Add(int a, int b) => a + b;
}

[Serializable]
[NodeInfo(DisplayName = "Old lamp", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests", IsObsolete = true)]
public class NmOldLamp : NodeBase { }

[Serializable]
[NodeInfo(DisplayName = "Probe", Parents = "NORSAVAN.Tests.NmLamp, NORSAVAN.Tests; NORSAVAN.Tests.NmFolder, NORSAVAN.Tests", InDevelopment = true)]
public class NmProbe : NodeBase { }

[Serializable]
[NodeInfo(DisplayName = "Switch", Catergory = "Devices", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests")]
public class NmSwitch : NodeBase
{
    [NodeSetting] public ValueReference Target { get; set; } = new ValueReference();
    [NodeSetting] public FunctionReference Action { get; set; } = new FunctionReference();
    [NodeSetting] public NodeReference Partner { get; set; } = new NodeReference();
    [NodeSetting] public ObjectReference Item { get; set; } = new ObjectReference();
}

[Serializable]
[NodeInfo(DisplayName = "Panel", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests")]
public class NmPanel : NodeBase
{
    [NodeSetting] public DColor Back { get; set; } = new DColor();
    [NodeSetting] public DPoint Pos { get; set; }
    [NodeSetting] public DSize Dim { get; set; }
    [NodeSetting] public ImageReference Picture { get; set; } = new ImageReference();
}

[Serializable]
[NodeInfo(DisplayName = "Swatch", Parents = "NORSAVAN.Tests.NmFolder, NORSAVAN.Tests")]
public class NmSwatch : NodeBase
{
    [NodeSetting] public DColor Color { get; set; } = DColor.FromArgb(255, 1, 2, 3);
}

/// <summary>
/// The node type catalogue for tests. NamespaceBrowser.LoadNamespacesConfig cannot run inside xunit's
/// AppDomain (there is no entry assembly, so DependencyContext.Default is null, and every assembly is
/// shadow-copied to a folder of its own). Load runs the steps the load method runs, with this test
/// assembly as the plugin: LoadPlugin on it, Languages from the NORSAVANTranslations assembly, and
/// LoadTranslations from that assembly. Call it before creating node objects (they read the catalogue).
/// </summary>
public static class TestCatalogue
{
    private static readonly object Gate = new();
    private static bool _loaded;

    public static void Load()
    {
        lock (Gate)
        {
            if (_loaded) return;
            const BindingFlags privateStatic = BindingFlags.NonPublic | BindingFlags.Static;
            Assembly tests = typeof(TestCatalogue).Assembly;
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", privateStatic).Invoke(null, new object[] { tests, new PluginInfo(tests), tests.Location });
            if (NamespaceBrowser.Languages == null)
            {
                Assembly translations = Assembly.Load("NORSAVANTranslations");
                typeof(NamespaceBrowser).GetProperty(nameof(NamespaceBrowser.Languages)).GetSetMethod(true)
                    .Invoke(null, new object[] { AvailableLanguages.GetAvailableLanguages(translations) });
                typeof(NamespaceBrowser).GetMethod("LoadTranslations", privateStatic).Invoke(null, new object[] { translations });
            }
            _loaded = true;
        }
    }

    public static string TypeOf<T>() => typeof(T).FullName + ", NORSAVAN.Tests";
}

/// <summary>Records every call the code makes on the controller (IServer); Configuration answers the given tree.</summary>
public sealed class RecordingServer : RealProxy, IDisposable
{
    public readonly List<(string Method, object[] Args)> Calls = new();
    public NodeHost Configuration;
    private readonly IServer _previous = NORSAVANServerInstance.Server;

    public RecordingServer() : base(typeof(IServer)) => NORSAVANServerInstance.Server = (IServer)GetTransparentProxy();

    public IEnumerable<MonitorLog> MonitorLogs => Calls.Where(c => c.Method == "LogMessage").Select(c => c.Args[0]).OfType<MonitorLog>();

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        lock (Calls) Calls.Add((call.MethodName, call.Args));
        var type = ((MethodInfo)call.MethodBase).ReturnType;
        object result = call.MethodName == "get_Configuration" ? Configuration
            : typeof(Task).IsAssignableFrom(type) ? Task.CompletedTask
            : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
    }

    public void Dispose() => NORSAVANServerInstance.Server = _previous;
}

public class NodeModelTests
{
    public NodeModelTests() => TestCatalogue.Load();

    internal static NodeHost Add(NodeHost parent, string name, NodeBase node)
    {
        var host = new NodeHost { Name = name, NodeObject = node };
        parent.AddChild(host);
        return host;
    }

    // The catalogue describes a scanned node type, and a new node object gets its data from it.
    [Fact]
    public void CatalogueDescribesNodeTypeAndBuildsItsData()
    {
        var info = NamespaceBrowser.GetNodeTypeInfo(TestCatalogue.TypeOf<NmLamp>());

        Assert.Equal(("Lamp", "Devices", "Dimmable lamp"), (info.DisplayName, info.Category, info.Info));
        Assert.Equal(new[] { TestCatalogue.TypeOf<NmFolder>() }, info.NodeParents);
        Assert.Equal(new[] { "Address", "Secret", "Blink" }, info.NodeSettings.Select(s => s.Name));
        Assert.Equal(("Group address", true), (info.NodeSettings[0].DisplayName, info.NodeSettings[1].PasswordField));
        Assert.Equal("NORSAVANTheme.Controls.Double, NORSAVANTheme", info.NodeValues.Single(v => v.Name == "Level").Controls);
        Assert.Equal(new[] { "Toggle()", "Add(a, b)" }, info.NodeFunctions.Select(f => f.ToString()));
        Assert.Null(NamespaceBrowser.GetNodeTypeInfo(TestCatalogue.TypeOf<NmOldLamp>()));

        var lamp = new NmLamp();
        Assert.Same(info, lamp.TypeData);
        Assert.Equal("1/1/1", lamp.GetSettingData("Address").Value);
        Assert.Equal(new[] { "Level", "Hours", "Raw" }, lamp.NodeValues.Select(v => v.Name));
        Assert.Equal("Toggle it", lamp.GetFunctionData("Toggle").DisplayName);
        Assert.True(lamp.GetFunctionData("Toggle").FunctionTaskRun);
    }

    [Fact]
    public void CatalogueQueriesFollowParentsFirstParentFlagsAndTaskRules()
    {
        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        NodeHost lamp = Add(root, "Lamp", new NmLamp());
        string lampType = TestCatalogue.TypeOf<NmLamp>();

        var children = NamespaceBrowser.GetAvailableSubObjects(root).Select(t => t.Type).ToList();
        Assert.Contains(lampType, children);
        Assert.Contains(TestCatalogue.TypeOf<NmProbe>(), children);
        var firstParent = NamespaceBrowser.GetAvailableSubObjectsWithFirstType(TestCatalogue.TypeOf<NmFolder>()).Select(t => t.Type).ToList();
        Assert.Contains(lampType, firstParent);
        Assert.DoesNotContain(TestCatalogue.TypeOf<NmFolder>(), firstParent); // names itself first
        Assert.DoesNotContain(TestCatalogue.TypeOf<NmProbe>(), firstParent); // first parent is the lamp
        Assert.True(NamespaceBrowser.CheckObjectCompatibility(lamp, root));
        Assert.False(NamespaceBrowser.CheckObjectCompatibility(root, lamp));

        Assert.True(NamespaceBrowser.ObjectSupportsControls(lampType));
        Assert.True(NamespaceBrowser.ObjectSupportsControlType(lampType, TestCatalogue.TypeOf<NmPanel>()));
        Assert.False(NamespaceBrowser.ObjectSupportsControls(TestCatalogue.TypeOf<NmFolder>()));

        var info = lamp.NodeTypeInfo;
        Assert.Equal(new[] { "Level", "Hours" }, info.GetTaskReadableProperties(null).Select(v => v.Name));
        Assert.Equal(new[] { "Level" }, info.GetTaskWritableProperties(new List<string> { "System.Double, mscorlib", "System.Int32, mscorlib" }).Select(v => v.Name));
        Assert.Empty(info.GetTaskReadableAndWritableProperties(new List<string> { "System.Int32, mscorlib" }));
        Assert.Equal(new[] { "Toggle" }, info.GetTaskFunctions().Select(f => f.Name));
    }

    // Settings, values and functions of a node by name.
    [Fact]
    public void SettingsValuesAndFunctionsByName()
    {
        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        NodeHost host = Add(root, "Lamp", new NmLamp());
        var lamp = (NmLamp)host.NodeObject;

        Assert.Equal("2/2/2", host.SetSetting("Address", "2/2/2"));
        Assert.Equal("2/2/2", lamp.Address);
        Assert.Equal(42.0, host.SetValue("Level", 42));
        Assert.Equal(42.0, host.GetValue("Level"));
        Assert.Equal(5, host.CallFunction("Add", new object[] { 2, 3 }));
        Assert.Equal(true, host.CallFunction("Toggle", new object[0]));
        Assert.Equal(new[] { "a", "b" }, host.GetFunctionParameters("Add").Select(p => p.Name));

        Assert.Null(host.SetSetting("Nothing", "x"));
        Assert.Null(host.SetValue("Nothing", 1));
        Assert.Null(host.CallFunction("Nothing", null));
    }

    [Fact]
    public void RefusedSettingKeepsItsValueAndCopiedFunctionDataKeepsItsDescription()
    {
        NodeHost host = Add(new NodeHost { Name = "" }, "Lamp", new NmLamp());

        Assert.Equal("1/1/1", host.SetSetting("Address", 5)); // an int does not fit the string setting
        Assert.Equal("1/1/1", host.GetSetting("Address"));
        Assert.Equal(0.0, host.SetValue("Level", "3")); // a string does not fit the double value

        var copy = (NodeFunctionData)ByteArrayUtil.GetObjectClone(host.NodeObject.GetFunctionData("Add"));
        Assert.Equal(("Add", true), (copy.DisplayName, copy.Hidden));
        Assert.Equal(new[] { "System.Int32, mscorlib", "System.Int32, mscorlib" }, copy.Parameters.Select(p => p.Type));
    }

    // A user's edit sets the hash of a new password; a reset needs the old hash.
    [Fact]
    public void UserListEditSetsThePasswordHash_AResetNeedsTheOldOne()
    {
        var users = new MelviLix.Data.UserList();
        users.AddUser(new MelviLix.Data.AdminUser());
        users.EditUser(0, "admin", "secret", MelviLix.Data.UserType.Administrator, "");
        byte[] hash = users.UserArray[0].PasswordHash;

        Assert.NotNull(hash);
        Assert.False(users.ResetPassword("admin", new byte[] { 1 }, new byte[] { 2 }));
        Assert.True(users.ResetPassword("admin", hash, new byte[] { 2 }));
        Assert.Equal(new byte[] { 2 }, users.UserArray[0].PasswordHash);
    }

    // References resolve, count their usages and follow renames and removals.
    [Fact]
    public void ReferencesResolveCountUsagesAndFollowRenameAndRemoval()
    {
        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        NodeHost folder = Add(root, "F", new NmFolder());
        NodeHost lampHost = Add(folder, "Lamp", new NmLamp());
        var sw = new NmSwitch();
        sw.Target.ObjectName = sw.Action.ObjectName = sw.Partner.ObjectName = "F\\Lamp";
        sw.Target.PropertyName = "Level";
        sw.Action.FunctionName = "Toggle";
        Add(root, "Switch", sw);
        var broken = new NmSwitch();
        broken.Partner.ObjectName = "F\\Missing";
        Add(root, "Broken", broken);
        root.Init(null);

        Assert.False(sw.Target.Error);
        Assert.Equal("Level", sw.Target.ValueData.Name);
        Assert.Equal(true, sw.Action.ExecuteFunction(null));
        Assert.Equal(3, lampHost.GetReferencesInfo().Where(u => u.SourcePath == "Switch").Sum(u => u.Count));
        Assert.True(broken.Partner.Error);
        Assert.Equal(1, root.GetErrorNotificationCount());

        Assert.True(folder.Rename("G"));
        Assert.Equal(new[] { "G\\Lamp.Level", "G\\Lamp.Toggle", "G\\Lamp" }, new object[] { sw.Target, sw.Action, sw.Partner }.Select(r => r.ToString()));

        Assert.True(lampHost.Remove());
        Assert.True(sw.Target.Error && sw.Action.Error && sw.Partner.Error);
        Assert.Equal(4, root.GetErrorNotificationCount());
        Assert.Null(sw.Action.ExecuteFunction(null));
    }

    [Fact]
    public void ObjectReferenceMembersSurviveJsonAndEditorNamesResolve()
    {
        var sw = new NmSwitch { Item = new ObjectReference("F\\Lamp") { PropertyName = "Level", FunctionName = "Toggle", PropertyTypeName = "System.Double" } };
        NodeHost host = Add(new NodeHost { Name = "" }, "Switch", sw);

        var back = (NmSwitch)NorsavanSerializer.Deserialize<NodeHost>(NorsavanSerializer.Serialize(host)).NodeObject;

        Assert.Equal(("F\\Lamp", "Level", "Toggle", "System.Double"), (back.Item.ObjectName, back.Item.PropertyName, back.Item.FunctionName, back.Item.PropertyTypeName));
        var blink = NamespaceBrowser.GetNodeTypeInfo(TestCatalogue.TypeOf<NmLamp>()).NodeSettings.Single(s => s.Name == "Blink");
        Assert.IsType<CallFunctionEditor>(blink.GetEditor());
    }

    [Fact]
    public void DrawingTypesConvertTextAndJsonAndColourAndImageReferencesResolve()
    {
        TypeConverter colour = TypeDescriptor.GetConverter(typeof(DColor));
        Assert.Equal("255; 10; 20; 30", colour.ConvertToString(colour.ConvertFrom("255;10; 20;30")));
        Assert.True(((DColor)colour.ConvertFrom("Accent")).SystemColor);
        Assert.True(((DColor)colour.ConvertFrom("")).IsEmpty);
        Assert.Equal("3; 4", TypeDescriptor.GetConverter(typeof(DPoint)).ConvertFrom("3;4").ToString());
        Assert.Equal("5; 6", TypeDescriptor.GetConverter(typeof(DSize)).ConvertFrom(" 5; 6").ToString());

        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        NodeHost general = Add(root, "General", new NmFolder());
        Add(Add(Add(general, "Files", new NmFolder()), "Images", new NmFolder()), "logo.png", new NmFolder());
        NodeHost accent = Add(Add(Add(general, "Templates", new NmFolder()), "Colors", new NmFolder()), "Accent", new NmSwatch());
        var panel = new NmPanel
        {
            Back = new DColor("Accent"), Pos = new DPoint(3, 4), Dim = new DSize(50, 60),
            Picture = (ImageReference)TypeDescriptor.GetConverter(typeof(ImageReference)).ConvertFrom("logo.png"),
        };
        NodeHost panelHost = Add(root, "Panel", panel);
        root.Init(null);

        Assert.False(panel.Picture.Error);
        Assert.Equal("General\\Files\\Images\\logo.png", panel.Picture.ReferencedHost.Path);
        Assert.Equal("255; 1; 2; 3", $"{panel.Back.A}; {panel.Back.R}; {panel.Back.G}; {panel.Back.B}");
        Assert.True(accent.Rename("Highlight"));
        Assert.Equal("Highlight", panel.Back.ToString());

        var back = (NmPanel)NorsavanSerializer.Deserialize<NodeHost>(NorsavanSerializer.Serialize(panelHost)).NodeObject;
        Assert.Equal(("Highlight", true, "3; 4", "50; 60"), (back.Back.ObjectName, back.Back.SystemColor, back.Pos.ToString(), back.Dim.ToString()));
        Assert.Equal("logo.png", back.Picture.ObjectName);
    }

    // The node tree from database records and the rules for node names.
    [Fact]
    public void TreeFromDatabaseRecordsOrdersChildrenAndKeepsUnknownTypes()
    {
        JsonElement Json(NodeBase node) => JsonDocument.Parse(NorsavanSerializer.Serialize(node, NORSAVANSerializerContextEnum.Db)).RootElement;
        string unknown = "{\"$type\":\"Gone.Widget, Gone\",\"Size\":3}";
        var records = new List<NodeItemDto>
        {
            new() { Id = 7, ParentId = 99, Name = "Orphan", NodeObjectSerialized = Json(new NmFolder()) },
            new() { Id = 3, ParentId = 1, Name = "B", Index = 1, NodeObjectSerialized = Json(new NmFolder()) },
            new() { Id = 4, ParentId = 3, Name = "Lamp", NodeObjectSerialized = Json(new NmLamp { Address = "9/9/9" }) },
            new() { Id = 1, ParentId = null, Name = "", NodeObjectSerialized = Json(new NmFolder()) },
            new() { Id = 2, ParentId = 1, Name = "A", Index = 0, NodeObjectSerialized = JsonDocument.Parse(unknown).RootElement },
            null,
        };

        NodeHost root = ConfigurationHelper.BuildNodeTreeFromDtoList(records);

        Assert.Equal(1, root.Id);
        Assert.Equal(new[] { "", "A", "B", "B\\Lamp" }, root.Select(n => n.Path));
        Assert.Equal("9/9/9", ((NmLamp)root.GetNode("B\\Lamp", true).NodeObject).Address);
        var placeholder = Assert.IsAssignableFrom<IUnresolvedNode>(root.GetNode("A", true).NodeObject);
        Assert.Equal(3, JsonDocument.Parse(placeholder.UnresolvedNodeObject).RootElement.GetProperty("Size").GetInt32());
        Assert.Null(ConfigurationHelper.BuildNodeTreeFromDtoList(null));
    }

    [Fact]
    public void NodeNamesMustBeUniqueAndFreeOfPathCharacters()
    {
        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        Add(root, "Lamp", new NmLamp());
        Add(root, "Lamp (1)", new NmLamp());

        Assert.Equal("Lamp (2)", ConfigurationValidators.GetUniqueName(root, "Lamp"));
        Assert.Equal("Hall", ConfigurationValidators.GetUniqueName(root, "Hall"));
        Assert.True(ConfigurationValidators.CheckIfObjectAlreadyExists(root, "Lamp"));
        Assert.Equal(new[] { true, true, true, true, false, false },
            new[] { "", " ", "a\\b", "a~b", "Hall 1", "a/b" }.Select(ConfigurationValidators.CheckIfObjectContainsIllegalChars));
        Assert.Null(root.AddSubnode("Lamp", new NmLamp()));
        Assert.Null(root.AddSubnode("x~y", new NmLamp()));
        Assert.Equal("Hall", root.AddSubnode("Hall", new NmFolder()).Path);
    }
}

/// <summary>Settings, values and functions of a node on a controller: the tests set NORSAVANServerInstance.Server, so they run in the ServerInstance collection.</summary>
[Collection("ServerInstance")]
public class NodeModelServerTests
{
    public NodeModelServerTests() => TestCatalogue.Load();

    [Fact]
    public void ValueChangeOnControllerReachesUsagesAndMonitorLog()
    {
        bool logging = MonitorLog.LoggingEnabled;
        MonitorLog.LoggingEnabled = true;
        try
        {
            using var server = new RecordingServer();
            var root = new NodeHost { Name = "", Id = 1, NodeObject = new NmFolder() };
            var lamp = new NmLamp();
            NodeModelTests.Add(root, "Lamp", lamp).Id = 2;
            var sw = new NmSwitch();
            sw.Target.ObjectName = "Lamp";
            sw.Target.PropertyName = "Level";
            NodeModelTests.Add(root, "Switch", sw).Id = 3;
            root.Init(null);
            foreach (NodeHost node in root) node.NodeObject.HostStartAsync().GetAwaiter().GetResult();
            var seen = new List<string>();
            sw.Target.PropertyChanged += (path, name, value) => seen.Add($"{path}.{name}={value}");
            server.Calls.Clear();

            lamp.Level = 33;
            lamp.Secret = "hunter2";
            lamp.Raw = 7;

            Assert.Equal(new[] { "Lamp.Level=33" }, seen);
            Assert.Contains(server.Calls, c => c.Method == "SaveValue" && (string)c.Args[1] == "Level");
            Assert.Equal(new[] { "Value Lamp Level 33", "Setting Lamp Secret ***" },
                server.MonitorLogs.Select(m => $"{m.SourceType} {m.Path} {m.Name} {m.Value}"));
            Assert.Equal(33.0, sw.Target.Value);
        }
        finally
        {
            MonitorLog.LoggingEnabled = logging;
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MelviLix.Config.SettingsAdapters;
using MelviLix.Helpers.Namespace;
using MelviLix.Node.Common;
using MelviLix.References;
using NORSAVANConfig.Editors;
using NORSAVANConfig.Editors.Helpers;
using Xunit;
using CMColor = MelviLix.Drawing.Color;

namespace NORSAVAN.Tests;

/// <summary>
/// The editors: the [Editor] names of the library resolve to the program's NORSAVANConfig.Editors,
/// and editing through them changes the setting.
/// </summary>
public class EditorsTests
{
    public EditorsTests()
    {
        TestCatalogue.Load();
        var plugin = typeof(NORSAVANGeneral.Building).Assembly;
        if (NamespaceBrowser.LoadedAssemblies.TryAdd("NORSAVANGeneral", plugin))
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { plugin, new PluginInfo(plugin), plugin.Location });
    }

    private sealed class EditorService : IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
    {
        public Action<Control> OnDropDown = c => { };
        public Func<Form, DialogResult> OnDialog = f => DialogResult.Cancel;
        public object Instance { get; set; }
        public PropertyDescriptor PropertyDescriptor { get; set; }
        public IContainer Container => null;
        public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        public void CloseDropDown() { }
        public void DropDownControl(Control control) => OnDropDown(control);
        public DialogResult ShowDialog(Form dialog) => OnDialog(dialog);
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
    }

    // A colour setting in the settings grid gets CMColorEditor through its type's [Editor] name;
    // picking a named colour of the colours folder sets the setting to a reference to that colour.
    [Fact]
    public void ColourSettingIsEditedThroughCMColorEditor()
    {
        var root = new NodeHost { Name = "", NodeObject = new NORSAVANGeneral.Building() };
        NodeHost templates = NodeModelTests.Add(NodeModelTests.Add(root, "General", new NORSAVANGeneral.General()), "Templates", new NORSAVANGeneral.Templates());
        NodeHost colours = NodeModelTests.Add(templates, "Colors", new NORSAVANGeneral.Templates());
        NodeModelTests.Add(colours, "Red", new NORSAVANGeneral.Template.SystemColor { Color = CMColor.FromArgb(255, 0, 0) });
        NodeHost accent = NodeModelTests.Add(root, "Accent", new NORSAVANGeneral.Template.SystemColor());

        var adapter = new SettingsInfoGridAdapter(accent, accent.NodeObject.NodeSettings, null);
        PropertyDescriptor property = TypeDescriptor.GetProperties(adapter)["Color"];
        var editor = Assert.IsType<CMColorEditor>(property.GetEditor(typeof(UITypeEditor)));
        var service = new EditorService { Instance = adapter, PropertyDescriptor = property };
        service.OnDropDown = c =>
        {
            var list = (ListBox)c;
            Assert.Equal(new[] { CMColorEditor.Custom, "Red" }, list.Items.Cast<object>().Select(i => (i as CMColor)?.ObjectName ?? i));
            list.SelectedIndex = 1;
        };

        property.SetValue(adapter, editor.EditValue(service, service, property.GetValue(adapter)));

        var colour = Assert.IsType<CMColor>(accent.GetSetting("Color"));
        Assert.Equal(("Red", true, 255, 0), (colour.ObjectName, colour.SystemColor, colour.R, colour.G));
    }
    // A task's function reference: the editor named on FunctionReference lists the functions the
    // picked node offers to tasks; a node without a function keeps the value, "None" empties it.
    [Fact]
    public void FunctionReferenceIsPickedFromTheNodesTaskFunctions()
    {
        var root = new NodeHost { Name = "", NodeObject = new NmFolder() };
        NodeHost lamp = NodeModelTests.Add(root, "Lamp", new NmLamp());
        var editor = (UITypeEditor)Activator.CreateInstance(typeof(FunctionReference).GetCustomAttribute<MelviLix.Object.Attributes.EditorAttribute>().Type);
        Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
        var service = new EditorService { Instance = new SettingsInfoGridAdapter(lamp, lamp.NodeObject.NodeSettings, null) };
        var old = new FunctionReference();
        string[] listed = null;
        service.OnDialog = f =>
        {
            var picker = (NodePickerForm)f;
            picker.Tree.SelectPath(lamp.Path);
            listed = picker.Members.Items.Cast<string>().ToArray();
            picker.Members.SelectedItem = "Toggle";
            return DialogResult.OK;
        };

        var picked = Assert.IsType<FunctionReference>(editor.EditValue(service, service, old));
        Assert.Equal(new[] { "Toggle" }, listed);
        Assert.Equal(("Lamp", "Toggle"), (picked.ObjectName, picked.FunctionName));

        service.OnDialog = f => { ((NodePickerForm)f).Tree.SelectPath(lamp.Path); return DialogResult.OK; };
        Assert.Same(old, editor.EditValue(service, service, old));
        service.OnDialog = f => DialogResult.No;
        Assert.True(((FunctionReference)editor.EditValue(service, service, picked)).Empty);
    }
    private sealed class OneFound : MelviLix.Drivers.Discovery.DiscoveryDriver
    {
        public override int WaitTime => 100;
        public override void Connect() => Driver.OnDiscovery(new MelviLix.Drivers.Discovery.DiscoveryData { Address = "10.0.0.9" });
        public override void Disconnect() { }
    }

    public class PickingDevice : TestDevice
    {
        public MelviLix.Drivers.Discovery.DiscoveryData Picked;
        public override void DiscoveryComplete(MelviLix.Drivers.Discovery.DiscoveryData data) => Picked = data;
    }

    // A device's Discovery setting: the editor starts the discovery, lists what was found and hands
    // the device picked to the node; Cancel hands nothing.
    [Fact]
    public void DiscoveryEditorHandsThePickedDeviceToTheNode()
    {
        using var server = new ServerDouble();
        var device = new PickingDevice();
        device.Hosted();
        device.InitDiscovery(new OneFound());
        var editor = (UITypeEditor)Activator.CreateInstance(typeof(MelviLix.Drivers.Discovery.DiscoverySetting).GetCustomAttribute<MelviLix.Object.Attributes.EditorAttribute>().Type);
        var service = new EditorService { Instance = new SettingsInfoGridAdapter(device.Host, device.NodeSettings, null), OnDialog = f => DialogResult.Cancel };
        string[] listed = null;

        service.OnDialog = f =>
        {
            var list = f.Controls.OfType<ListView>().Single();
            listed = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            f.Show();
            list.Items[0].Selected = true;
            f.Hide();
            return DialogResult.OK;
        };
        Assert.Same(device.DeviceDiscovery, editor.EditValue(service, service, device.DeviceDiscovery));

        Assert.Equal(new[] { "10.0.0.9" }, listed);
        Assert.Equal("10.0.0.9", device.Picked?.Address);
        device.Picked = null;
        service.OnDialog = f => DialogResult.Cancel;
        editor.EditValue(service, service, device.DeviceDiscovery);
        Assert.Null(device.Picked);
    }
}

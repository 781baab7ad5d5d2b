using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelviLix.Client.Data;
using MelviLix.Helpers.Namespace;
using MelviLix.Node.Common;
using NORSAVANConfig;
using NORSAVANController;
using UICommon.Helpers;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// The configuration view of the running program against the controller stand-in:
/// each edit made through the program's panels must reach the controller's tree.
/// </summary>
[Collection("CloudUrl")]
public sealed class ConfigViewTests : IDisposable
{
    private readonly string _configHome = Path.Combine(Path.GetTempPath(), "norsavan-view-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly ControllerHost _controller = new();
    private readonly ProgramRun _program;

    public ConfigViewTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        TestCatalogue.Load();
        var plugin = typeof(NORSAVANGeneral.Building).Assembly;
        if (NamespaceBrowser.LoadedAssemblies.TryAdd("NORSAVANGeneral", plugin))
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { plugin, new PluginInfo(plugin), plugin.Location });
        _controller.Start(0, -1, Path.Combine(_configHome, "controller"), "secret", "T-1");
        var profile = new ConnectionProfile(true) { Name = "Lab", LocalAddress = _controller.Url, UserName = "admin", Password = "secret" };
        var settings = new ConnectionPanelSettings { CurrentProfile = profile };
        settings.ProfileList.Add(profile);
        new ConnectionPanelSettingsStore(Path.Combine(_configHome, "RenriLia", "NORSAVAN4")).Save(settings);

        _program = new ProgramRun();
        _program.On(f => ProgramRun.Connect(f, "Lab"));
        _program.Until(f => f.NodeTreeView != null);
    }

    public void Dispose()
    {
        _program.Dispose();
        _controller.Stop();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        for (var attempt = 0; Directory.Exists(_configHome); attempt++)
        {
            try { Directory.Delete(_configHome, true); }
            catch (IOException) when (attempt < 10) { Thread.Sleep(200); }
        }
    }

    private NodeHost ControllerNode(string path) => _controller.Server.Configuration.GetNode(path, true);

    [Fact]
    public void AddRenameMoveDelete_ReachTheController()
    {
        var added = _program.On(f =>
        {
            var devices = f.Configuration.Nodes.Single(n => n.Name == "Devices");
            f.NodeTreeView.AddSubnode(devices, "Floor 1", new NORSAVANGeneral.DevicesFolder(), null);
            f.NodeTreeView.AddSubnode(devices, "Floor 2", new NORSAVANGeneral.DevicesFolder(), null);
            // A second node of the same name is refused by the controller: nothing changes.
            f.NodeTreeView.AddSubnode(devices, "Floor 2", new NORSAVANGeneral.DevicesFolder(), null);
            f.Configuration.GetNode("Devices\\Floor 1", true).Rename("Ground floor");
            f.NodeTreeView.SelectPath("Devices\\Floor 2");
            f.NodeTreeView.MoveNodeToTop();
            return string.Join(",", devices.Nodes.Select(n => n.Name));
        });

        Assert.Equal("Floor 2,Ground floor", added);
        var devicesOnController = ControllerNode("Devices");
        Assert.Equal(new[] { "Floor 2", "Ground floor" }, devicesOnController.Nodes.Select(n => n.Name).ToArray());

        Assert.Equal("Ground floor", _program.On(f =>
        {
            f.NodeTreeView.SelectPath("Devices\\Floor 2");
            // The tree's menu item Delete, clicked right of its name (where its shortcut is shown).
            var menu = f.NodeTreeView.ContextMenuStrip;
            menu.Show(f.NodeTreeView, 0, 0);
            var delete = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Delete");
            menu.GetItemAt(menu.Width - 20, delete.Bounds.Top + delete.Height / 2)?.PerformClick();
            menu.Close();
            return string.Join(",", f.Configuration.Nodes.Single(n => n.Name == "Devices").Nodes.Select(n => n.Name));
        }));
        Assert.Equal(new[] { "Ground floor" }, devicesOnController.Nodes.Select(n => n.Name).ToArray());

        // The root, selected after a node that moves, has no place to move to.
        Assert.False(_program.On(f =>
        {
            f.NodeTreeView.SelectPath("Devices\\Ground floor");
            f.NodeTreeView.SelectedNode = f.NodeTreeView.Nodes[0];
            return f.NodeTreeView.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Move Up").Enabled;
        }));
    }

    [Fact]
    public void TheMenusDeleteKey_OnTheTree_DeletesTheSelectedNodeOnTheController()
    {
        _program.On(f =>
        {
            var devices = f.Configuration.GetNode("Devices", true);
            f.NodeTreeView.AddSubnode(devices, "Hall", new NORSAVANGeneral.DevicesFolder(), null);
            f.NodeTreeView.AddSubnode(devices, "Stairs", new NORSAVANGeneral.DevicesFolder(), null);
            f.NodeTreeView.SelectPath("Devices\\Hall");
            // The Delete key down (WM_KEYDOWN) as the message loop hands it to the focused tree.
            var key = Message.Create(f.NodeTreeView.Handle, 0x100, (IntPtr)Keys.Delete, IntPtr.Zero);
            return f.NodeTreeView.PreProcessMessage(ref key);
        });

        Assert.Equal(new[] { "Stairs" }, ControllerNode("Devices").Nodes.Select(n => n.Name).ToArray());
    }

    [Fact]
    public void DeletingAReferencedNode_WarnsOfItsUsage_AndLeavesTheReferenceInError()
    {
        _program.On(f =>
        {
            f.NodeTreeView.AddSubnode(f.Configuration.GetNode("Tasks", true), "Link", new NORSAVANGeneral.ReferenceTask(), null);
            f.ShowSettings(f.Configuration.GetNode("Tasks\\Link", true));
            // The value the grid's reference editor gives for Tasks\Setpoint.Value.
            var row = ProgramRun.Find<PropertyGrid>(f.Split.Panel2).SelectedGridItem;
            while (row.Parent != null) row = row.Parent;
            row.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(r => r.Label == "Value").PropertyDescriptor
                .SetValue(null, new MelviLix.References.ValueReference { ObjectName = "Tasks\\Setpoint", PropertyName = "Value" });
            f.NodeTreeView.SelectPath("Tasks\\Setpoint");
            f.BeginInvoke(new Action(f.NodeTreeView.DeleteNode));
            return "";
        });
        _program.Until(f => Application.OpenForms.OfType<MelviLix.Config.Forms.AdvancedMessageBox>().Any());
        var usages = _program.On(f =>
        {
            var box = Application.OpenForms.OfType<MelviLix.Config.Forms.AdvancedMessageBox>().Single();
            ProgramRun.Click(ProgramRun.Find<Button>(box, "btnYes"));
            return ProgramRun.Find<TextBox>(box, "textBoxDetails").Text.Trim();
        });
        _program.Until(f => f.Configuration.GetNode("Tasks\\Setpoint", true) == null);

        Assert.Equal("Tasks\\Link (1 usage)", usages);
        Assert.Equal("1:[Error]Tasks\\Setpoint.Value", _program.On(f =>
        {
            f.NodeTreeView.SelectPath("Tasks\\Link");
            var link = (NodeHost)f.NodeTreeView.SelectedNode.Tag;
            return link.GetErrorNotificationCount() + ":" + link.GetSetting("Value");
        }));
        Assert.Single(ControllerNode("Tasks\\Link").ReferencesInError);
    }

    [Fact]
    public void ValuesOfTheSubnodes_AreEditedOnTheController()
    {
        var shown = _program.On(f =>
        {
            f.ShowValueSettings(f.Configuration.GetNode("Tasks", true));
            var rows = ProgramRun.Find<DataGridView>(f.Split.Panel2).Rows.Cast<DataGridViewRow>().ToList();
            DataGridViewRow Row(string path, string name) => rows.Single(r => (string)r.Cells[0].Value == path && (string)r.Cells[1].Value == name);
            // Columns Path, Name, Type, Template, Image, Unit, Value: the cells the panel's menu and combo write.
            Row("Tasks\\Counter", "Value").Cells[6].Value = 7.0;
            Row("Tasks\\Setpoint", "Value").Cells[3].Value = "Percent";
            var unit = Row("Tasks\\Setpoint", "Value").Cells[5].Value;
            var setpoint = (MelviLix.Node.Attributes.NodeValueData)Row("Tasks\\Setpoint", "Value").Tag;
            setpoint.Host.SetValueUnits("Value", new MelviLix.Services.Params.SetValueUnitsParams { Unit = "C", MinValue = 5, MaxValue = 30, DecimalPlaces = 1 });
            return string.Join(",", rows.Select(r => r.Cells[0].Value + "/" + r.Cells[1].Value).OrderBy(n => n)) + " " + unit;
        });

        // The Unit cell shows the template's unit, range and decimal places.
        Assert.Equal("Tasks\\Counter/Active,Tasks\\Counter/Value,Tasks\\Setpoint/Active,Tasks\\Setpoint/Value % [0,100] (.0)", shown);
        Assert.Equal(7.0, ControllerNode("Tasks\\Counter").GetValue("Value"));
        Assert.Equal(true, ControllerNode("Tasks\\Counter").GetValue("Active"));
        var onController = ControllerNode("Tasks\\Setpoint").GetValueData("Value");
        Assert.Equal(("Percent", "C", 30.0), (onController.Template, onController.Unit, onController.MaxValue));
    }

    [Fact]
    public void TheRowMenusValueUnitAndReset_ReachTheController()
    {
        _program.On(f => { f.ShowValueSettings(f.Configuration.GetNode("Tasks", true)); return ChooseInRowMenu(f, "Value"); });
        _program.On(f => ChooseInRowMenu(f, "Unit"));
        var onController = ControllerNode("Tasks\\Setpoint").GetValueData("Value");
        Assert.Equal((12.0, "K"), (onController.Value, onController.Unit));
        _program.On(f => ChooseInRowMenu(f, "Reset"));
        Assert.Equal("", ControllerNode("Tasks\\Setpoint").GetValueData("Value").Unit);
    }

    [Fact]
    public void AUnitEditedOnTwoSelectedRows_ReachesEachRowsOwnValue()
    {
        _program.On(f =>
        {
            f.NodeTreeView.AddSubnode(f.Configuration.GetNode("Devices", true), "Door", new NORSAVANGeneral.TcpDevice(), null);
            f.ShowValueSettings(f.Configuration.GetNode("", true));
            var grid = ProgramRun.Find<DataGridView>(f.Split.Panel2);
            grid.ClearSelection();
            // Two boolean values with different names on different nodes.
            foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(r => (string)r.Cells[0].Value + "/" + r.Cells[1].Value is "Devices\\Door/Connected" or "Tasks\\Setpoint/Active"))
                row.Selected = true;
            var menu = grid.ContextMenuStrip;
            menu.Show(grid, 0, 0);
            var item = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Unit");
            EventHandler answer = null;
            answer = (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Modal);
                if (dialog == null) return;
                Application.Idle -= answer;
                ProgramRun.Find<TextBox>(dialog, "textBoxTrue").Text = "Yes";
                ProgramRun.Find<Button>(dialog, "btnOK").PerformClick();
            };
            Application.Idle += answer;
            menu.GetItemAt(menu.Width / 2, item.Bounds.Top + item.Height / 2)?.PerformClick();
            Application.Idle -= answer;
            return "";
        });
        Assert.Equal(("Yes", "Yes"), (ControllerNode("Devices\\Door").GetValueData("Connected").TextTrue, ControllerNode("Tasks\\Setpoint").GetValueData("Active").TextTrue));
    }

    /// <summary>
    /// On the row Tasks\Setpoint/Value, opens the values panel's row menu and clicks the middle of the
    /// item's text; the dialog it opens gets 12 (SetValueForm) or the unit K (ValueDataEditor) and OK.
    /// </summary>
    private static string ChooseInRowMenu(MainForm f, string text)
    {
        var grid = ProgramRun.Find<DataGridView>(f.Split.Panel2);
        grid.ClearSelection();
        grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Tasks\\Setpoint" && (string)r.Cells[1].Value == "Value").Selected = true;
        var menu = grid.ContextMenuStrip;
        menu.Show(grid, 0, 0);
        var item = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
        EventHandler answer = null;
        answer = (s, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Modal);
            if (dialog == null) return;
            Application.Idle -= answer;
            ProgramRun.Find<TextBox>(dialog, dialog is MelviLix.Config.Forms.SetValueForm ? null : "textBoxUnit").Text = dialog is MelviLix.Config.Forms.SetValueForm ? "12" : "K";
            ProgramRun.Find<Button>(dialog, "btnOK").PerformClick();
        };
        Application.Idle += answer;
        menu.GetItemAt(menu.Width / 2, item.Bounds.Top + item.Height / 2)?.PerformClick();
        Application.Idle -= answer;
        return "";
    }

    /// <summary>The item the user clicks just right of the "Filter" label: the search box.</summary>
    private static ToolStripTextBox SearchBox(System.Collections.Generic.IEnumerable<ToolStripItem> items)
    {
        var label = items.Single(i => i.Text == "Filter");
        return (ToolStripTextBox)label.Owner.GetItemAt(label.Bounds.Right + 20, label.Bounds.Top + label.Height / 2);
    }

    [Fact]
    public void AFunctionListedForASubnode_RunsOnTheController()
    {
        ControllerNode("Tasks\\Counter").SetValue("Value", 5.0);
        var listed = _program.On(f =>
        {
            var form = new MelviLix.Config.Forms.FunctionsForm(f.Configuration.GetNode("Tasks", true));
            form.Show(f);
            var filter = SearchBox(ProgramRun.Find<ToolStrip>(form).Items.Cast<ToolStripItem>());
            var grid = ProgramRun.Find<DataGridView>(form);
            filter.Text = "no such node";
            var none = grid.Rows.Count;
            filter.Text = "counter";
            var names = string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
            // The user clicks the run button of Reset(), which takes no parameters.
            var reset = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Reset()");
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(2, reset.Index) });
            form.Close();
            return none + ":" + names;
        });

        Assert.Equal("0:Set(value),Add(step),Reset()", listed);
        Assert.Equal(0.0, ControllerNode("Tasks\\Counter").GetValue("Value"));
    }

    [Fact]
    public void ASettingChangedInTheGrid_ReachesTheController()
    {
        var shown = _program.On(f =>
        {
            f.ShowSettings(f.Configuration.GetNode("General\\Users\\admin", true));
            // The rows the grid shows for the adapter's settings (one category, "General").
            var row = ProgramRun.Find<PropertyGrid>(f.Split.Panel2).SelectedGridItem;
            while (row.Parent != null) row = row.Parent;
            var rows = row.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToList();
            rows.Single(r => r.Label == "Password").PropertyDescriptor.SetValue(null, "changed");
            return string.Join(",", rows.Select(r => r.Label).OrderBy(n => n));
        });

        Assert.Equal("Enabled,Password,Privileges", shown);
        Assert.Equal("changed", ControllerNode("General\\Users\\admin").GetSetting("Password"));
    }

    [Fact]
    public void ADeviceAddedUnderDevices_ShowsItsFilteredSettings_AndItsDemoModeRunsOnTheController()
    {
        var shown = _program.On(f =>
        {
            f.NodeTreeView.AddSubnode(f.Configuration.GetNode("Devices", true), "Door", new NORSAVANGeneral.TcpDevice(), null);
            f.ShowSettings(f.Configuration.GetNode("Devices\\Door", true));
            // Driver category: Discovery only while DiscoverySupported (hidden) is on.
            var row = ProgramRun.Find<PropertyGrid>(f.Split.Panel2).SelectedGridItem;
            while (row.Parent != null) row = row.Parent;
            var rows = row.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToList();
            rows.Single(r => r.Label == "Demo Mode").PropertyDescriptor.SetValue(null, true);
            return string.Join(",", rows.Select(r => r.Label).OrderBy(n => n));
        });

        Assert.Equal("Address,Demo Mode,Discovery,Enabled,Port", shown);
        var logged = "";
        for (var attempt = 0; attempt < 20 && !logged.Contains("Demo mode"); attempt++)
        {
            Thread.Sleep(100); // the log writes its queue in the background
            logged = string.Join(",", _controller.Server.GetDeviceLogMessages(new MelviLix.Log.Filters.LogFilter()).Where(m => m.Device == "Devices\\Door").Select(m => m.Message));
        }
        Assert.Contains("Demo mode", logged);
    }

    [Fact]
    public void UndoAndRedo_ReplayTheControllersLastEditAndReloadTheTree()
    {
        Assert.Equal("Hall", _program.On(f =>
        {
            f.NodeTreeView.AddSubnode(f.Configuration.GetNode("Devices", true), "Hall", new NORSAVANGeneral.DevicesFolder(), null);
            return string.Join(",", f.Configuration.GetNode("Devices", true).Nodes.Select(n => n.Name));
        }));
        Assert.Equal("", _program.On(f => { f.Undo(); return string.Join(",", f.Configuration.GetNode("Devices", true).Nodes.Select(n => n.Name)); }));
        Assert.Empty(ControllerNode("Devices").Nodes);
        Assert.Equal("Hall", _program.On(f => { f.Redo(); return string.Join(",", f.Configuration.GetNode("Devices", true).Nodes.Select(n => n.Name)); }));
        Assert.Equal("Hall", ControllerNode("Devices").Nodes.Single().Name);
    }

    [Fact]
    public void AnExportedNodeImportsAsACopy_AndAnImportedPictureIsItsThumbnail()
    {
        var shown = _program.On(f =>
        {
            // Export writes the controller's copy of the node; Import reads it back below the selected node.
            var json = MelviLix.Helpers.Serialization.NorsavanSerializer.Serialize(f.GetNodeCopy("Tasks\\Setpoint"));
            f.NodeTreeView.ImportNodeAdd(MelviLix.Helpers.Serialization.NorsavanSerializer.Deserialize<NodeHost>(json), f.Configuration.GetNode("Tasks", true));
            // The image editor's import: an image node with its picture, which the editor shows as a thumbnail.
            var picture = new MemoryStream();
            using (var red = new System.Drawing.Bitmap(8, 8))
            {
                using (var g = System.Drawing.Graphics.FromImage(red)) g.Clear(System.Drawing.Color.Red);
                red.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            }
            picture.Position = 0;
            f.Configuration.GetNode("General\\Files\\Images", true).AddSubnode("red.png", new NORSAVANGeneral.ImageFile()).SetMediaFile(picture);
            var thumbnail = MelviLix.Config.Helpers.BitmapGet.GetMedia(f.Configuration, new MelviLix.References.ImageReference("red.png"), 16);
            // The editor draws it; the picture keeps its own size.
            using (var shown = new System.Drawing.Bitmap(thumbnail.Width, thumbnail.Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(shown)) g.DrawImage(thumbnail, 0, 0);
                return thumbnail.Width + ":" + shown.GetPixel(4, 4).R;
            }
        });

        Assert.Equal("8:255", shown);
        var copies = ControllerNode("Tasks").Nodes.Select(n => n.Name).Where(n => n.StartsWith("Setpoint")).ToList();
        Assert.Equal(2, copies.Count);
        Assert.Equal(typeof(NORSAVANGeneral.Variable), ControllerNode("Tasks\\" + copies[1]).NodeObject.GetType());
        Assert.NotNull(ControllerNode("General\\Files\\Images\\red.png").MediaFile);
    }

    [Fact]
    public void HelpOfTheSelectedType_IsShownInTheWebView()
    {
        var html = _program.On(f =>
        {
            f.ShowHelp(f.Configuration.GetNode("General\\Users\\admin", true).NodeObjectType);
            Application.DoEvents();
            // The page the web view (WebView2 stand-in) was given.
            var view = ProgramRun.Find<UICommon.Controls.NORSAVANWebView>(f.Split.Panel2);
            var core = ((Microsoft.Web.WebView2.WinForms.WebView2)view.Controls[0]).CoreWebView2;
            return (string)core.GetType().GetProperty("Html", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(core);
        });

        Assert.Contains("Password", html);
        Assert.Contains("<html", html, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void AnAdminActionTheControllerLogs_IsShownInTheAdminLogTab()
    {
        _controller.Server.LogConfigMessage(MelviLix.Log.Data.AdminLogSourceType.SetValue, "admin", "Lights switched by the test.");
        var shown = "";
        for (var attempt = 0; attempt < 20 && !shown.Contains("Lights switched by the test."); attempt++)
        {
            Thread.Sleep(100); // the log writes its queue in the background
            shown = _program.On(f =>
            {
                f.Tabs.SelectedIndex = 0;
                f.Tabs.SelectedTab = f.Tabs.TabPages.Cast<TabPage>().Single(p => p.Text == "Admin");
                var grid = ((MelviLix.Config.Log.BaseLogPanel)f.Tabs.SelectedTab.Tag).Grid;
                return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Message"].Value));
            });
        }

        Assert.Contains("Lights switched by the test.", shown);
    }
    [Fact]
    public void RecordedValueChanges_ShowInTheMonitorTab_WhereTheSearchFilters()
    {
        _program.On(f =>
        {
            f.Tabs.SelectedTab = f.Tabs.TabPages.Cast<TabPage>().Single(p => p.Text == "Monitor");
            var record = ProgramRun.ToolStripItems(f.Tabs.SelectedTab).Single(i => i.Text == "Record");
            if (!((ToolStripButton)record).Checked) record.PerformClick();
            f.SetValue(f.Configuration.GetNode("Tasks\\Counter", true), "Value", 4.0);
            return "";
        });

        string Rows(string search) => _program.On(f =>
        {
            var items = ProgramRun.ToolStripItems(f.Tabs.SelectedTab).ToList();
            SearchBox(items).Text = (string)AppDomain.CurrentDomain.GetData("search");
            items.Single(i => i.Text == "Refresh").PerformClick();
            var grid = ((MelviLix.Config.Log.BaseLogPanel)f.Tabs.SelectedTab.Tag).Grid;
            return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value + "=" + r.Cells["Value"].Value).OrderBy(n => n));
        }, search);

        var all = "";
        for (var attempt = 0; attempt < 20 && all != "Active=True,Value=4"; attempt++)
        {
            Thread.Sleep(100); // the log writes its queue in the background
            all = Rows("");
        }
        Assert.Equal("Active=True,Value=4", all);
        Assert.Equal("Active=True", Rows("active"));
        Assert.Equal("", Rows("no such entry"));
        _program.On(f => { ProgramRun.ToolStripItems(f.Tabs.SelectedTab).Single(i => i.Text == "Record").PerformClick(); return ""; });
        Assert.False(MelviLix.Log.Data.MonitorLog.LoggingEnabled);
    }
}

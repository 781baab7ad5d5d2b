using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelviLix.Client.Data;
using MelviLix.Helpers.Namespace;
using NORSAVANCloud;
using NORSAVANConfig;
using NORSAVANController;
using UICommon.Helpers;
using UICommon.Panels;
using Xunit;

namespace NORSAVAN.Tests;

/// <summary>
/// Profiles, connecting and logging in through the program as its user starts it: NORSAVANConfig.exe (Program.Main) runs in an
/// AppDomain of its own, so it has its entry assembly (GlobalVariables reads its attributes,
/// NamespaceBrowser its deps file), with its data folder (XDG_CONFIG_HOME) in a temp folder. The
/// controller and cloud stand-ins run in this process on free loopback ports.
/// </summary>
[Collection("CloudUrl")]
public sealed class ProgramTests : IDisposable
{
    private readonly string _configHome = Path.Combine(Path.GetTempPath(), "norsavan-program-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _oldCloudUrl = Environment.GetEnvironmentVariable("NORSAVAN_CLOUD_URL");
    private ControllerHost _controller;
    private CloudServer _cloud;

    public ProgramTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);

    public void Dispose()
    {
        _controller?.Stop();
        _cloud?.Stop();
        Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", _oldCloudUrl);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        // The stand-in controller may still be finishing a write into its data folder.
        for (var attempt = 0; Directory.Exists(_configHome); attempt++)
        {
            try { Directory.Delete(_configHome, true); }
            catch (IOException) when (attempt < 10) { Thread.Sleep(200); }
        }
    }

    /// <summary>The controller stand-in (user admin / secret) with its data in the temp folder.</summary>
    private string StartController(string version = null)
    {
        TestCatalogue.Load();
        var plugin = typeof(NORSAVANGeneral.Building).Assembly;
        if (NamespaceBrowser.LoadedAssemblies.TryAdd("NORSAVANGeneral", plugin))
            typeof(NamespaceBrowser).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { plugin, new PluginInfo(plugin), plugin.Location });
        _controller = new ControllerHost();
        _controller.Start(0, -1, Path.Combine(_configHome, "controller"), "secret", "T-1", version);
        return _controller.Url;
    }

    /// <summary>Stores the profile list the program finds at its start.</summary>
    private void SaveProfiles(params ConnectionProfile[] profiles)
    {
        var settings = new ConnectionPanelSettings { CurrentProfile = profiles[0] };
        settings.ProfileList.AddRange(profiles);
        new ConnectionPanelSettingsStore(Path.GetDirectoryName(SettingsFile)).Save(settings);
    }

    private string SettingsFile => Path.Combine(_configHome, "RenriLia", "NORSAVAN4", "ConnectionPanelSettings3.bin");

    [Fact]
    public void StartsToTheProfileList()
    {
        using var program = new ProgramRun();

        Assert.Equal(new[] { "Local" }, program.On(ProgramRun.ListedProfiles));
        Assert.Equal("norsaVan Config", program.On(f => f.Text));
        Assert.True(File.Exists(SettingsFile));
    }

    [Fact]
    public void MergesTheLegacyFileIntoSettings3_AndKeepsItOverARestart()
    {
        var legacyFolder = Path.Combine(_configHome, "RenriLia", "NORSAVANClient");
        var legacy = new ConnectionPanelSettings();
        legacy.ProfileList.Add(new ConnectionProfile(true) { Name = "Old office" });
        new ConnectionPanelSettingsStore(legacyFolder).Save(legacy);
        File.Move(Path.Combine(legacyFolder, "ConnectionPanelSettings3.bin"), Path.Combine(legacyFolder, "ConnectionPanelSettings2.bin"));

        using (var program = new ProgramRun())
            Assert.Equal(new[] { "Old office" }, program.On(ProgramRun.ListedProfiles));
        Directory.Delete(legacyFolder, true);

        using (var program = new ProgramRun())
            Assert.Equal(new[] { "Old office" }, program.On(ProgramRun.ListedProfiles));
    }

    [Fact]
    public void AddsAProfileByHand_ThatSurvivesARestart()
    {
        using (var program = new ProgramRun())
        {
            program.On(f =>
            {
                f.ProfilePanel.AddProfile();
                var editor = ProgramRun.Find<ProfileSettings>(f);
                ProgramRun.Find<CheckBox>(editor, "checkBoxManual").Checked = true;
                ProgramRun.Find<TextBox>(editor, "textBoxServerName").Text = "Lab";
                ProgramRun.Find<TextBox>(editor, "textBoxLocalAddress").Text = "127.0.0.1:8090";
                ProgramRun.Click(ProgramRun.Find<Control>(editor, "cmButtonOK"));
                return "";
            });
        }

        using (var program = new ProgramRun())
        {
            Assert.Equal(new[] { "Local", "Lab" }, program.On(ProgramRun.ListedProfiles));
            Assert.Equal("https://127.0.0.1:8090/", program.On(f => f.ProfilePanel.Settings.ProfileList.Single(p => p.Name == "Lab").LocalAddress));
        }
    }

    [Fact]
    public void DeletingProfilesOneAfterAnother_KeepsTheProgramOpenAndTheListSaved()
    {
        SaveProfiles(new ConnectionProfile(true) { Name = "Alpha" }, new ConnectionProfile(true) { Name = "Beta" }, new ConnectionProfile(true) { Name = "Gamma" });
        using (var program = new ProgramRun())
        {
            foreach (var name in new[] { "Gamma", "Alpha" })
                program.On(f =>
                {
                    // A right click on the row selects it and opens the profile menu; its Delete removes the profile.
                    var list = ProgramRun.Find<ProfileListBox>(f);
                    var row = list.Controls[list.Items.FindIndex(p => p.Name == (string)AppDomain.CurrentDomain.GetData("search"))];
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
                    var menu = typeof(ProfilePanel).GetField("profileMenu", BindingFlags.Instance | BindingFlags.NonPublic);
                    ((ContextMenuStrip)menu.GetValue(f.ProfilePanel)).Close();
                    ((ToolStripItem)typeof(ProfilePanel).GetField("profileMenuDelete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f.ProfilePanel)).PerformClick();
                    f.Refresh();
                    return "";
                }, name);
            Assert.Equal(new[] { "Beta" }, program.On(ProgramRun.ListedProfiles));
        }

        using (var program = new ProgramRun())
            Assert.Equal(new[] { "Beta" }, program.On(ProgramRun.ListedProfiles));
    }

    [Fact]
    public void AProfileByAccessId_ConnectsToTheAddressTheCloudGives()
    {
        var controllerUrl = StartController();
        _cloud = new CloudServer(new CloudRegistry(new Dictionary<string, CloudController>
        {
            ["T-1"] = new CloudController { ServerName = "Office", LocalAddress = controllerUrl, PublicAddress = "", GatewayAddress = "", PublicKey = "" }
        }));
        for (var attempt = 0; _cloud.Url == null; attempt++)
        {
            try { _cloud.Start(FreePort()); }
            catch (Exception) when (attempt < 5) { }
        }
        Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", _cloud.Url);
        SaveProfiles(new ConnectionProfile { Name = "Office", AccessID = "T-1", LocalAddress = "", PublicAddress = "", UserName = "admin", Password = "secret", RememberMe = true });

        using var program = new ProgramRun();
        program.On(f => ProgramRun.Connect(f, "Office"));
        program.Until(f => f.NodeTreeView != null);

        Assert.Equal(controllerUrl, program.On(f => f.Connection.Profile.CurrentUrl));
    }

    [Fact]
    public void AWrongPasswordBringsTheLoginPanel_TheRightOneLoadsTheTree()
    {
        SaveProfiles(new ConnectionProfile(true) { Name = "Lab", LocalAddress = StartController(), UserName = "admin", Password = "wrong" });

        using var program = new ProgramRun();
        program.On(f => ProgramRun.Connect(f, "Lab"));
        program.Until(f => ProgramRun.Find<LoginPanel>(f)?.Visible == true);
        program.On(f =>
        {
            var login = ProgramRun.Find<LoginPanel>(f);
            ProgramRun.Find<TextBox>(login, "textBoxPassword").Text = "secret";
            ProgramRun.Click(ProgramRun.Find<Control>(login, "cmButtonOK"));
            return "";
        });
        program.Until(f => f.NodeTreeView != null);

        Assert.Equal("Stand-in controller", program.On(f => f.NodeTreeView.Nodes[0].Text));
        Assert.Equal(new[] { "General", "Devices", "Tasks", "Themes" }, program.On(f => f.NodeTreeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
        Assert.Equal("secret", program.On(f => f.ProfilePanel.Settings.ProfileList.Single().Password));
    }

    [Fact]
    public void ANewerControllerOffersTheUpdate_AndInstallRunsUntilTheInstallerStep()
    {
        SaveProfiles(new ConnectionProfile(true) { Name = "Lab", LocalAddress = StartController("2.1.0"), UserName = "admin", Password = "secret" });

        using var program = new ProgramRun();
        program.On(f => ProgramRun.Connect(f, "Lab"));
        program.Until(f => ProgramRun.Find<Control>(f, "cmButtonInstall")?.Visible == true);
        program.On(f => { ProgramRun.Click(ProgramRun.Find<Control>(f, "cmButtonInstall")); return ""; });
        // The stand-in offers no installer bundle, so Install stops with its own message.
        program.Until(f => ProgramRun.Find<Label>(f, "label1")?.Text == "Installer not available: norsaVan Config 2.1.0.");
        Assert.Null(program.On(f => f.NodeTreeView));
    }

    private static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}

/// <summary>
/// Runs NORSAVANConfig.exe in an AppDomain of its own on an STA thread and runs probes on its main
/// form's UI thread. Probes are non-capturing lambdas (they cross into the program's domain); their
/// results must be serializable. Disposing closes the main window and unloads the domain.
/// </summary>
public sealed class ProgramRun : IDisposable
{
    private readonly AppDomain _domain;
    private readonly Thread _thread;
    private Exception _failure;

    public ProgramRun()
    {
        var folder = AppDomain.CurrentDomain.BaseDirectory;
        _domain = AppDomain.CreateDomain("NORSAVANConfig", null, new AppDomainSetup { ApplicationBase = folder });
        _thread = new Thread(() =>
        {
            try { _domain.ExecuteAssembly(Path.Combine(folder, "NORSAVANConfig.exe")); }
            catch (Exception e) { _failure = e; }
        });
        _thread.SetApartmentState(ApartmentState.STA);
        _thread.Start();
        Until(f => f.Visible);
    }

    /// <summary>Runs the probe with <paramref name="data"/> at the program domain's "search" slot.</summary>
    public T On<T>(Func<MainForm, T> probe, string data)
    {
        _domain.SetData("search", data);
        return On(probe);
    }

    public T On<T>(Func<MainForm, T> probe)
    {
        if (_failure != null) throw new InvalidOperationException("The program ended", _failure);
        _domain.SetData("probe", probe);
        _domain.DoCallBack(RunProbe);
        return (T)_domain.GetData("result");
    }

    /// <summary>Waits (up to 60 s, for a loaded machine) until the condition holds on the main form.</summary>
    public void Until(Func<MainForm, bool> condition)
    {
        _domain.SetData("condition", condition);
        var end = DateTime.UtcNow.AddSeconds(60);
        while (!On(f => f != null && ((Func<MainForm, bool>)AppDomain.CurrentDomain.GetData("condition"))(f)))
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("The program did not reach the expected state; it shows: " + On(Shown));
            Thread.Sleep(100);
        }
    }

    /// <summary>The open windows and the texts of their visible controls, to tell why a wait timed out.</summary>
    private static string Shown(MainForm form) => string.Join(" | ", Application.OpenForms.Cast<Form>().Select(w =>
        w.Text + ": " + string.Join("; ", All(w).Where(c => c.Visible && c.Text != "").Select(c => c.Text))));

    /// <summary>Runs in the program's domain: the probe on the main form's UI thread (null form before it exists).</summary>
    private static void RunProbe()
    {
        var domain = AppDomain.CurrentDomain;
        var probe = (Delegate)domain.GetData("probe");
        var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
        // While Mono makes or remakes the form's handle, InvokeRequired is false and Invoke would run the probe on this thread.
        while (form != null && form.Created && !form.InvokeRequired) Thread.Sleep(10);
        object result = form == null || !form.Created
            ? probe.DynamicInvoke(new object[] { null })
            : form.Invoke(new Func<object>(() => probe.DynamicInvoke(form)));
        domain.SetData("result", result);
    }

    public void Dispose()
    {
        if (_failure == null && _thread.IsAlive) On(f => { f.Close(); return ""; });
        _thread.Join(10000);
        AppDomain.Unload(_domain);
    }

    public static string[] ListedProfiles(MainForm form) => Find<ProfileListBox>(form).Items.Select(p => p.Name).ToArray();

    public static T Find<T>(Control parent, string name = null) where T : Control =>
        All(parent).OfType<T>().FirstOrDefault(c => name == null || c.Name == name);

    /// <summary>Double-clicks the profile in the list, as the user connects to it.</summary>
    public static string Connect(MainForm form, string profile)
    {
        var list = Find<ProfileListBox>(form);
        var index = list.Items.FindIndex(p => p.Name == profile);
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list.Controls[index], new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
        return "";
    }

    public static IEnumerable<ToolStripItem> ToolStripItems(Control parent) =>
        All(parent).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>());

    private static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    /// <summary>A click as the user makes it: the control raises its Click event.</summary>
    public static void Click(Control control) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
}

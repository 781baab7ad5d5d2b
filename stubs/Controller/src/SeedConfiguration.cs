// STAND-IN for the controller: the plain configuration a new controller starts with (an empty
// data folder), built with the plugin's node types through NodeHost.AddSubnode: the building with
// its fixed folders, value templates, one administrator and two variables.
using MelviLix.Data;
using MelviLix.Node.Common;
using NORSAVANGeneral;

namespace NORSAVANController;

public static class SeedConfiguration
{
    public const string BuildingName = "Stand-in controller";
    public const string AdminName = "admin";

    public static NodeHost Create(ControllerServer server, string adminPassword)
    {
        var root = new NodeHost { Id = 1, Guid = Guid.NewGuid(), Name = BuildingName, NodeObject = new Building() };
        server.BeginSeed(root);
        root.Init(null);

        NodeHost general = Add(root, "General", new General());
        NodeHost users = Add(general, "Users", new Users());
        Add(users, AdminName, new User { Password = adminPassword ?? "admin", Privileges = UserType.Administrator, Enabled = true });
        Add(general, "Messaging", new Messaging());
        Add(general, "Translations", new NORSAVANGeneral.Translations());
        NodeHost templates = Add(general, "Templates", new Templates());
        Add(templates, "Colors", new Templates());
        // Value templates: a value of type double lists the templates in Controls\Double, and so on.
        NodeHost controls = Add(templates, "Controls", new Templates());
        NodeHost doubles = Add(controls, "Double", new NORSAVANGeneral.Template.ControlType { Type = "Double" });
        Add(doubles, "Temperature", new NORSAVANGeneral.Template.DoubleTemplate { Type = "Double", Unit = "°C", MinValue = -20, MaxValue = 40 });
        Add(doubles, "Percent", new NORSAVANGeneral.Template.DoubleTemplate { Type = "Double", Unit = "%", MaxValue = 100, DecimalPlaces = 0 });
        NodeHost booleans = Add(controls, "Boolean", new NORSAVANGeneral.Template.ControlType { Type = "Boolean" });
        foreach (string name in new[] { "Switch", "Alarm" })
            Add(booleans, name, new NORSAVANGeneral.Template.ControlTemplate { Type = "Boolean" });
        NodeHost files = Add(general, "Files", new Media());
        Add(files, "Images", new Media());
        Add(general, "Time", new NORSAVANGeneral.Time());
        Add(general, "Sun", new Sun());
        Add(general, "Sources", new Sources());
        Add(root, "Devices", new Devices());
        NodeHost tasks = Add(root, "Tasks", new Tasks());
        Add(tasks, "Setpoint", new Variable { Value = 21 });
        Add(tasks, "Counter", new Variable());
        Add(root, "Themes", new Themes());
        return root;
    }

    private static NodeHost Add(NodeHost parent, string name, NodeBase node)
        => parent.AddSubnode(name, node) ?? throw new InvalidOperationException("Cannot add " + name + " below " + parent.Path + ".");
}

// STAND-IN for the NORSAVANGeneral plugin: the fixed folders under Building and General, and the
// folders users add under Devices and Tasks. NamespaceBrowser lists the Building and General
// folders in a fixed order; the parents here make them available there.
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "General", Icon = "General", Parents = "NORSAVANGeneral.Building, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class General : NodeBase
{
    public General() { }
    public General(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Devices", Icon = "Devices", Parents = "NORSAVANGeneral.Building, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Devices : NodeBase
{
    public Devices() { }
    public Devices(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Folder", Icon = "Folder", FolderNode = true, Movable = true,
    Parents = "NORSAVANGeneral.Devices, NORSAVANGeneral; NORSAVANGeneral.DevicesFolder, NORSAVANGeneral")]
public class DevicesFolder : NodeBase
{
    public DevicesFolder() { }
    public DevicesFolder(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Tasks", Icon = "Tasks", Parents = "NORSAVANGeneral.Building, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Tasks : NodeBase
{
    public Tasks() { }
    public Tasks(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Folder", Icon = "Folder", FolderNode = true, Movable = true,
    Parents = "NORSAVANGeneral.Tasks, NORSAVANGeneral; NORSAVANGeneral.TasksFolder, NORSAVANGeneral")]
public class TasksFolder : NodeBase
{
    public TasksFolder() { }
    public TasksFolder(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Themes", Icon = "Themes", Parents = "NORSAVANGeneral.Building, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Themes : NodeBase
{
    public Themes() { }
    public Themes(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Messaging", Icon = "Messaging", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Messaging : NodeBase
{
    public Messaging() { }
    public Messaging(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

/// <summary>
/// Media files of the building ("General\Files"); a media folder may hold further media folders,
/// so NodeHost.ImagesHost finds "General\Files\Images".
/// </summary>
[Serializable]
[NodeInfo(DisplayName = "Media", Icon = "Media", FolderNode = true,
    Parents = "NORSAVANGeneral.General, NORSAVANGeneral; NORSAVANGeneral.Media, NORSAVANGeneral")]
public class Media : NodeBase
{
    public Media() { }
    public Media(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Time", Icon = "Time", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Time : NodeBase
{
    public Time() { }
    public Time(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Sun", Icon = "Sun", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Sun : NodeBase
{
    public Sun() { }
    public Sun(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "Sources", Icon = "Sources", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Sources : NodeBase
{
    public Sources() { }
    public Sources(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

// STAND-IN for the NORSAVANGeneral plugin: the users folder (NodeHost.UsersHost; the licence
// counts its subnodes) and its users. A user's node name is the login name; the controller checks
// Password and Enabled at login and reports Privileges. NodeTreeView keeps the last enabled
// administrator (not counting the remote-support user) from being deleted.
using System.Runtime.Serialization;
using MelviLix.Data;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Users", Icon = "Users", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, FolderNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Users : NodeBase
{
    public Users() { }
    public Users(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
}

[Serializable]
[NodeInfo(DisplayName = "User", Icon = "User", Movable = true, Parents = "NORSAVANGeneral.Users, NORSAVANGeneral")]
public class User : NodeBase
{
    private string _password = string.Empty;
    private UserType _privileges = UserType.User;
    private bool _enabled = true;

    public User() { }
    public User(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeSetting(DisplayName = "Password", PasswordField = true, Description = "Password of the user.")]
    public string Password
    {
        get => _password;
        set
        {
            _password = value;
            OnPropertyChanged(nameof(Password));
        }
    }

    [NodeSetting(DisplayName = "Privileges", Description = "What the user may do.")]
    public UserType Privileges
    {
        get => _privileges;
        set
        {
            _privileges = value;
            OnPropertyChanged(nameof(Privileges));
        }
    }

    [NodeSetting(DisplayName = "Enabled", Description = "A disabled user cannot log in.")]
    public bool Enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            OnPropertyChanged(nameof(Enabled));
        }
    }
}

[Serializable]
[NodeInfo(DisplayName = "Remote Support", Icon = "UserRemoteSupport", AllowOnlySingle = true,
    Parents = "NORSAVANGeneral.Users, NORSAVANGeneral")]
public class UserRemoteSupport : NodeBase
{
    private bool _enabled;

    public UserRemoteSupport() { }
    public UserRemoteSupport(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeSetting(DisplayName = "Enabled", Description = "Allows remote support to log in.")]
    public bool Enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            OnPropertyChanged(nameof(Enabled));
        }
    }
}

namespace BrideRia.Data.Users;

/// <summary>
/// A cloud account that has access to a controller (owner, installer or user, see CloudUsers).
/// </summary>
public class ControllerUserInfo
{
    public string Username { get; set; }

    public string Name { get; set; }

    public string Email { get; set; }

    public UserType UserType { get; set; }
}

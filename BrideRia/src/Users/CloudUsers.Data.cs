/*
 * Groups one controller's numeric ID, hardware ID, owner, installer and user list into one object.
 */
namespace BrideRia.Data.Users;

public class CloudUsers
{
    public int ControllerID { get; set; }

    public string HardwareID { get; set; }

    public ControllerUserInfo Owner { get; set; }

    public ControllerUserInfo Installer { get; set; }

    public List<ControllerUserInfo> Users { get; set; }
}

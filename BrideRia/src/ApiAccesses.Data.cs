namespace BrideRia.Data;

/// <summary>
/// The voice assistant API accesses of a controller, synchronised to the cloud (ICloud.SyncAPIAccesses).
/// </summary>
public class ApiAccesses
{
    public int ControllerID { get; set; }

    public string HardwareID { get; set; }

    public List<ApiAccess> Accesses { get; set; } = new();
}

/// <summary>
/// One user's access of a voice assistant API to the controller.
/// </summary>
public class ApiAccess
{
    public ApiType ApiType { get; set; }

    public string Username { get; set; }
}

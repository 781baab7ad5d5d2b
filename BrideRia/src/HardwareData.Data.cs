namespace BrideRia.Data;

/// <summary>
/// Hardware the cloud has registered for a controller (ICloud.GetHardwareData).
/// </summary>
public class HardwareData
{
    public string ControllerType { get; set; }

    public string ControllerSerial { get; set; }

    public string OSSerial { get; set; }
}

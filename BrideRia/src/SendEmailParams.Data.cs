namespace BrideRia.Data;

/// <summary>
/// An e-mail the cloud sends on behalf of a registered controller.
/// </summary>
public class SendEmailParams
{
    public int ControllerID { get; set; }

    public string HardwareID { get; set; }

    public string To { get; set; }

    public string Subject { get; set; }

    public string Message { get; set; }
}

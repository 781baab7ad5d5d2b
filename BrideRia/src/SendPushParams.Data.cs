namespace BrideRia.Data;

/// <summary>
/// A push notification the cloud sends to an Android or iOS device token on behalf of a registered controller.
/// </summary>
public class SendPushParams
{
    public int ControllerID { get; set; }

    public string HardwareID { get; set; }

    public string Token { get; set; }

    public string Message { get; set; }

    public PushNotificationType Type { get; set; }
}

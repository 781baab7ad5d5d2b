namespace BrideRia.Data;

/// <summary>
/// Answer of the cloud to an e-mail, push notification or API access sync request.
/// </summary>
public class SendMessageResult
{
    public bool Success { get; set; }

    public string Error { get; set; }
}

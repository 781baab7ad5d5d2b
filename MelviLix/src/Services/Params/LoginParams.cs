/*
 * Plain auto-properties without data-contract attributes; PreventSession and RememberMe are false
 * unless set.
 */
namespace MelviLix.Services.Params;

public class LoginParams
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string DeviceName { get; set; }
    public string Language { get; set; }
    public string OS { get; set; }
    public string PushToken { get; set; }
    public bool PreventSession { get; set; }
    public bool RememberMe { get; set; }
}

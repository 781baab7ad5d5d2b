/*
 * Single call that returns a WebRTCSession for a caller to use.
 */
namespace MelviLix.Services.WebRTC
{
    public interface IWebRTCService
    {
        WebRTCSession GetSession();
    }
}

/*
 * Adds a public, settable HostPath field to whatever PushDataBase holds.
 */
namespace MelviLix.Services.WebRTC
{
    public class PushData : PushDataBase
    {
        public string HostPath;

        public PushData() : base()
        {

        }
    }
}

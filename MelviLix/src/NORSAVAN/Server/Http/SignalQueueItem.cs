using System.IO;
using MelviLix.Drivers.Common;

namespace NORSAVAN.Server.Http
{
    /// <summary>
    /// SignalQueueItem holds Long polling waiting return methods.
    /// </summary>
    public class SignalQueueItem
    {
        public AsyncManualResetEvent ReverseResponse;
        public AsyncManualResetEvent Complete;
        public Stream ReverseStream;
    }
}

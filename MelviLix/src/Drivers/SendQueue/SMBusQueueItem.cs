/*
 * Send-queue entry for an SMBus transfer. Along with the name and data, it holds the target
 * address, whether a reply is expected, a settable Response byte and a Discovery flag.
 */
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.SendQueue
{
    public class SMBusQueueItem : QueueItem
    {
        public byte Response { get; set; }
        public byte Address { get; }
        public bool RequiresResponse { get; }
        public bool Discovery { get; set; } = false;

        public SMBusQueueItem(string name, byte[] data, byte address, bool requireResponse)
        {
            Name = name;
            Data = data;
            Address = address;
            RequiresResponse = requireResponse;
            // The constructor always starts with Discovery false; callers set it after
            // construction.
            Discovery = false;
        }
    }
}

/*
 * Send-queue entry holding only a name and raw bytes, stored in the base QueueItem properties.
 */
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.SendQueue
{
    public class RawQueueItem : QueueItem
    {
        public RawQueueItem(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }
    }
}

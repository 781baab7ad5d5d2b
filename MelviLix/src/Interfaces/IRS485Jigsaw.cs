/*
 * Holds a settable serial driver and accepts RS-485 node registrations.
 */
using MelviLix.Drivers.Common;
using MelviLix.Node.Common;

namespace MelviLix.Interfaces
{
    public interface IRS485Jigsaw
    {
        IDriver SerialDriver { get; set; }
        void RegisterRS485Node(NodeBase node);
    }
}

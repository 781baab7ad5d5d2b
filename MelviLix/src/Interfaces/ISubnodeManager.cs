/*
 * Gives access to a NodeHost and a callback reporting an object's property change with an untyped
 * value.
 */
using MelviLix.Node.Common;

namespace MelviLix.Interfaces
{
    public interface ISubnodeManager
    {
        NodeHost Host { get; }
        void PropertyChanged(string objectName, string propertyName, object value);
    }
}

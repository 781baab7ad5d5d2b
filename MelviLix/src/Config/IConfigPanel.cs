/*
 * A panel that loads its contents from a selected NodeHost.
 */
using MelviLix.Node.Common;

namespace MelviLix.Config
{
    public interface IConfigPanel
    {
        void LoadPanel(NodeHost selectedObject);
    }
}

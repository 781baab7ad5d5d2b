/*
 * Has the same single-method shape as IConfigPanel: it loads from a selected NodeHost.
 */
using MelviLix.Node.Common;

namespace MelviLix.Config
{
    public interface IConfigStrip
    {
        void LoadPanel(NodeHost selectedObject);
    }
}

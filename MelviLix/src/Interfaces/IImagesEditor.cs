/*
 * Editor asked to refresh the sub-nodes of a given NodeHost.
 */
using MelviLix.Node.Common;

namespace MelviLix.Interfaces
{
    public interface IImagesEditor
    {
        void RefreshSubNodes(NodeHost nh);
    }
}

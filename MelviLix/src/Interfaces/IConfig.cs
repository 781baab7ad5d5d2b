using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelviLix.Node.Common;
using MelviLix.References.Common;

namespace MelviLix.Interfaces
{
    /// <summary>
    /// The configurator's facade (IConfigMain.IConfigPanel): the loaded configuration tree, the
    /// images and files of the controller, and the commands of the configurator's panels.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Root of the configuration tree that is shown.
        /// </summary>
        NodeHost Configuration { get; }

        /// <summary>
        /// The connection to the controller whose configuration is shown; null when not connected.
        /// Edits of the tree (NodeHost) go to the controller through it.
        /// </summary>
        Client.Common.WebClient WebService { get; }

        /// <summary>
        /// The controller's API client (media upload and other operations); null when not connected.
        /// </summary>
        Client.Common.AspHttpClient AspClient { get; }

        /// <summary>
        /// The tree view (NodeTreeView) that shows the configuration.
        /// </summary>
        TreeView GetConfigNodes();

        /// <summary>
        /// Icon named <paramref name="icon"/> of the assembly <paramref name="assembly"/>, size x size pixels.
        /// </summary>
        Image GetIcon(string assembly, string icon, int size);

        /// <summary>
        /// Image decoded from the bytes of a media file (NodeHost.MediaFile), size x size pixels.
        /// </summary>
        Image GetImageFromArray(byte[] data, string name, int size);

        /// <summary>
        /// Media file of the controller at <paramref name="mediaPath"/>; null when there is none.
        /// </summary>
        Stream GetMediaFile(string mediaPath);

        /// <summary>
        /// Data file <paramref name="fileName"/> of the node at <paramref name="nodePath"/>; null when there is none.
        /// </summary>
        Stream GetDataFile(string nodePath, string fileName);

        /// <summary>
        /// Deep copy of the node at <paramref name="path"/> (for the clipboard).
        /// </summary>
        NodeHost GetNodeCopy(string path);

        /// <summary>
        /// Usages of the node at <paramref name="path"/> and its subnodes from outside that branch.
        /// </summary>
        List<UsageBaseInfo> FindExternalUsages(string path);

        /// <summary>
        /// Sets the value <paramref name="name"/> of <paramref name="host"/> on the controller.
        /// </summary>
        void SetValue(NodeHost host, string name, object value);

        void ShowValueSettings(NodeHost host);
        void ShowSettings(NodeHost host);
        void ShowFunctions(NodeHost host);

        /// <summary>
        /// Shows the help of the node type <paramref name="nodeType"/> ("Namespace.Type, Assembly").
        /// </summary>
        void ShowHelp(string nodeType);

        void ImportNode();
        void ExportNode();
        void Undo();
        void Redo();
    }
}

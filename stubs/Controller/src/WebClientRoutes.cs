// STAND-IN for the controller: further legacy routes WebClient offers that no screen of the
// configurator calls on its start path — node notes, a single value, the node object, the server
// folders and the configuration restart — answered on the stand-in's own tree.
using System.Linq;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using MelviLix.Services.Http.Attributes;
using MelviLix.Services.Params;

namespace NORSAVANController;

public partial class ConfigService
{
    /// <summary>POST SetNodeNotes{Path,Notes} → true when the node exists (its notes then hold the text).</summary>
    [Authorize]
    public Stream SetNodeNotes(SetNodeNotesParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par?.Path, true);
            if (node == null)
                return Json(false);
            node.Notes = par.Notes;
            Controller.LogConfigMessage(AdminLogSourceType.ConfigChanged, CurrentUser, "Path: " + node.Path + ", notes changed.");
            Controller.MarkChanged();
            return Json(true);
        }
    }

    /// <summary>POST GetValueConfig{objectName,valueName} → the value held now (JSON) | 404 when the node has no such value.</summary>
    [Authorize]
    public Stream GetValueConfig(GetValueParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par?.objectName ?? string.Empty, true);
            if (node?.GetValueData(par.valueName) == null)
                return null;
            return Json(node.GetValue(par.valueName));
        }
    }

    /// <summary>POST GetNodeObject{Path} → the node's object (its settings and values) as JSON | 404.</summary>
    [Authorize]
    public Stream GetNodeObject(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeBase node = Configuration.GetNode(par?.Path ?? string.Empty, true)?.NodeObject;
            return node == null ? null : Json(node);
        }
    }

    /// <summary>POST GetNode{Path} → the node with its subnodes as JSON | 404.</summary>
    [Authorize]
    public Stream GetNode(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par?.Path ?? string.Empty, true);
            return node == null ? null : Json(node);
        }
    }

    /// <summary>POST GetSubnodeValueWithIdList{Id} → the values of the node with that id and its subnodes (as GetSubnodeListWithValues) | 404.</summary>
    [Authorize]
    public Stream GetSubnodeValueWithIdList(NodeIdParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.FirstOrDefault(x => x.Id == par?.Id);
            return node == null ? null : Json(node.GetSubnodeListWithValues());
        }
    }

    /// <summary>GET DataFiles?path=&amp;name=&amp;display= → a data file of the node at path | 404.</summary>
    [Authorize]
    public Stream DataFiles(string path, string name, string display)
        => GetDataFile(new GetDataFileParam { Path = path, Name = name });

    /// <summary>GET GetServerDir → the folder the controller program runs from.</summary>
    [Authorize]
    public Stream GetServerDir() => Json(AppDomain.CurrentDomain.BaseDirectory);

    /// <summary>GET GetAppDataDir → the controller's data folder.</summary>
    [Authorize]
    public Stream GetAppDataDir() => Json(Path.GetDirectoryName(Path.GetFullPath(Controller.ConfigurationFile)));

    /// <summary>GET RestartConfiguration → the tree is stopped and started again from its file.</summary>
    [Authorize]
    public Stream RestartConfiguration()
    {
        Controller.SaveIfChanged();
        Controller.RestartConfigurationAsync().GetAwaiter().GetResult();
        Controller.LogConfigMessage(AdminLogSourceType.Info, CurrentUser, "Configuration restarted.");
        return Json(true);
    }
}

// STAND-IN for the controller: further legacy routes WebClient offers that no screen of the
// configurator calls on its start path — node notes, a single value, the node object, the server
// folders and the configuration restart, users with the default password, a new configuration,
// value data, node files and a node restart, a configuration import and a backup uploaded in parts —
// answered on the stand-in's own tree.
using System.Linq;
using System.Text;
using System.Threading;
using MelviLix.Helpers.Serialization;
using MelviLix.Services.Http;
using Microsoft.AspNetCore.Mvc;
using MelviLix.Data;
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

    /// <summary>The password a new configuration gives its administrator (as SeedConfiguration does without --password).</summary>
    public const string DefaultPassword = "admin";

    /// <summary>GET GetDefaultPassUsers → the names of the users whose password is still the default one.</summary>
    [Authorize]
    public Stream GetDefaultPassUsers()
    {
        lock (Controller.TreeLock)
            return Json(Configuration.Where(x => x.NodeObject is NORSAVANGeneral.User user && user.Password == DefaultPassword).Select(x => x.Name).ToList());
    }

    /// <summary>GET NewConfiguration → the tree is replaced by a fresh seed tree (administrator "admin" with the default password).</summary>
    [Authorize]
    public Stream NewConfiguration()
    {
        string user = CurrentUser;
        Controller.StopConfigurationAsync().GetAwaiter().GetResult();
        NodeHost root;
        lock (Controller.TreeLock)
            root = SeedConfiguration.Create(Controller, DefaultPassword);
        Controller.UploadConfigurationAsync(root, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
        Controller.LogConfigMessage(AdminLogSourceType.Info, user, "New configuration created.");
        return Json(true);
    }

    /// <summary>POST GetValueData{objectName,valueName} → the NodeValueData of that value | 404.</summary>
    [Authorize]
    public Stream GetValueData(GetValueSettingsParams par)
    {
        lock (Controller.TreeLock)
        {
            MelviLix.Node.Attributes.NodeValueData data = Configuration.GetNode(par?.objectName ?? string.Empty, true)?.GetValueData(par.valueName);
            return data == null ? null : Json(data);
        }
    }

    /// <summary>POST DownloadNodeFiles{Path} → the node's files (name and content, NodeBase.GetNodeFiles) | 404.</summary>
    [Authorize]
    public Stream DownloadNodeFiles(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeBase node = Configuration.GetNode(par?.Path ?? string.Empty, true)?.NodeObject;
            return node == null ? null : Json(node.GetNodeFiles());
        }
    }

    /// <summary>POST UploadNodeFiles{Path,Files} → the files are written into the node's data folder (NodeBase.UploadNodeFiles) → true | 404.</summary>
    [Authorize]
    public Stream UploadNodeFiles(UploadNodeFilesParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par?.Path ?? string.Empty, true);
            if (node?.NodeObject == null)
                return null;
            node.NodeObject.UploadNodeFiles(par.Files?.Where(x => x?.Name != null && x.Data != null).ToList() ?? new List<NodeFile>());
            Controller.LogConfigMessage(AdminLogSourceType.ConfigChanged, CurrentUser, "Path: " + node.Path + ", node files uploaded.");
            return Json(true);
        }
    }

    /// <summary>POST RestartPanelNode{Path} → the node's object (with its sub objects) is stopped and started again → true | 404.</summary>
    [Authorize]
    public Stream RestartPanelNode(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par?.Path ?? string.Empty, true);
            if (node?.NodeObject == null)
                return null;
            node.NodeObject.HostStopAsync().GetAwaiter().GetResult();
            node.NodeObject.HostStartAsync().GetAwaiter().GetResult();
            Controller.LogConfigMessage(AdminLogSourceType.Info, CurrentUser, "Path: " + node.Path + ", restarted.");
            return Json(true);
        }
    }
    private static readonly object BackupUploadLock = new();
    private static MemoryStream _backupUpload;

    /// <summary>PUT ImportConfiguration (body: a configuration tree as GetConfigData answers it) → it replaces the configuration.</summary>
    [Authorize]
    public void ImportConfiguration(Stream stream)
    {
        byte[] content = ReadContent(HttpServerBase.CurrentContext.Request) ?? throw new IOException("The configuration did not arrive.");
        NodeHost tree = NorsavanSerializer.Deserialize<NodeHost>(Encoding.UTF8.GetString(content)) ?? throw new InvalidDataException("The upload holds no configuration.");
        Controller.UploadConfigurationAsync(tree, CancellationToken.None).GetAwaiter().GetResult();
        Controller.LogConfigMessage(AdminLogSourceType.ConfigChanged, CurrentUser, "Configuration imported.");
    }

    /// <summary>
    /// POST UploadBackupBytes{length,offset,bytes}: the part of a backup file (as a backup operation
    /// writes it) at offset; offset 0 starts a new file. The part that completes the file restores it.
    /// → ObjectResult 200 with the bytes received so far | 400 (a part out of order, not a backup).
    /// </summary>
    [Authorize]
    public Stream UploadBackupBytes(UploadDataParams par)
    {
        byte[] file;
        lock (BackupUploadLock)
        {
            if (par?.bytes == null || (par.offset != 0 && par.offset != _backupUpload?.Length))
                return Json(Fail(400, "Expected the part at offset " + (_backupUpload?.Length ?? 0) + "."));
            if (par.offset == 0)
                _backupUpload = new MemoryStream();
            _backupUpload.Write(par.bytes, 0, par.bytes.Length);
            if (_backupUpload.Length < par.length)
                return Json(Ok(_backupUpload.Length));
            file = _backupUpload.ToArray();
            _backupUpload = null;
        }

        NodeHost tree;
        try
        {
            tree = NorsavanSerializer.Deserialize<NodeHost>(ApiService.ReadBackupFile(file, "The upload", "Backup").Configuration);
        }
        catch (InvalidDataException ex)
        {
            return Json(Fail(400, ex.Message));
        }
        if (tree == null)
            return Json(Fail(400, "The backup holds no configuration."));
        Controller.UploadConfigurationAsync(tree, CancellationToken.None).GetAwaiter().GetResult();
        Controller.LogConfigMessage(AdminLogSourceType.ConfigChanged, CurrentUser, "Configuration restored from an uploaded backup.");
        return Json(Ok((long)file.Length));
    }
}

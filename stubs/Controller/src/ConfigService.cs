// STAND-IN for the controller: the web service the configurator's WebClient calls (route = method
// name, body = the params class as JSON, answer = NorsavanSerializer JSON). Every tree edit runs
// through NodeHost's own methods on the controller's tree, is recorded for undo/redo and in the
// admin log, and is stored when the request ends.
using System.Linq;
using System.Text.Json;
using MelviLix.Helpers;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Log.Data;
using MelviLix.Log.Undo;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Object;
using MelviLix.References.Common;
using MelviLix.Services.Http;
using MelviLix.Services.Http.Attributes;
using MelviLix.Services.Params;
using MelviLix.ValueTypes;
using Microsoft.AspNetCore.Mvc;

namespace NORSAVANController;

public partial class ConfigService : ControllerServiceBase
{
    public ConfigService(ControllerHost host) : base(host)
    {
    }

    public override string BasePath => "";

    #region Connection

    public Stream GetAccessID() => Json(Host.AccessId);

    public Stream GetServerVersion() => Json(Controller.Version);

    public Stream GetServerSemanticVersion() => Json(Host.Version);

    public const string LoginConfigRoute = "LoginConfig";

    /// <summary>POST Login / LoginConfig with LoginParams; the host sends both here before dispatch (401 on a refused login).</summary>
    public void Login(HttpRequest request, Stream stream, bool configurator)
    {
        LoginParams par = ReadBody<LoginParams>(request);
        AnswerLogin(request, stream, par?.UserName, par?.Password, par?.DeviceName, par?.Language, configurator);
    }

    [Authorize]
    public Stream Logout()
    {
        Session session = CurrentSession;
        Host.Sessions.Close(session);
        Controller.LogUserMessage(UserLogSourceType.Logout, session?.UserName ?? string.Empty, "Logout.");
        return Json(Ok(true));
    }

    #endregion

    #region Plugins

    [Authorize]
    public Stream GetPluginList() => Json(GetPlugins());

    /// <summary>The file of a plugin of <see cref="GetPluginList"/>, named by its ServerPath.</summary>
    [Authorize]
    public Stream GetPlugin(string path)
    {
        PluginInfo plugin = GetPlugins().FirstOrDefault(x => x.ServerPath == path);
        return plugin == null || !File.Exists(plugin.ServerPath) ? null : Bytes(new MemoryStream(File.ReadAllBytes(plugin.ServerPath)));
    }

    /// <summary>The plugin assemblies NamespaceBrowser loaded, with their file and its time.</summary>
    private static List<PluginInfo> GetPlugins()
    {
        var result = new List<PluginInfo>();
        foreach (System.Reflection.Assembly assembly in NamespaceBrowser.LoadedAssemblies.Values)
        {
            var info = new PluginInfo(assembly);
            if (!info.IsPlugin || string.IsNullOrEmpty(assembly.Location))
                continue;
            info.FileName = Path.GetFileName(assembly.Location);
            info.ServerPath = assembly.Location;
            info.CreationTime = new FileInfo(assembly.Location).LastWriteTimeUtc;
            result.Add(info);
        }

        return result.OrderBy(x => x.FileName).ToList();
    }

    #endregion

    #region Configuration

    /// <summary>The whole tree (NodeHost JSON, NodeHostConverter form, with Ids).</summary>
    [Authorize]
    public Stream GetConfigData(GetConfigDataParams par)
    {
        lock (Controller.TreeLock)
            return Json(Configuration);
    }

    [Authorize]
    public Stream GetNodeCopy(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            return node == null ? null : Json(node);
        }
    }

    [Authorize]
    public Stream GetSubnodeListWithValues(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            return node == null ? null : Json(node.GetSubnodeListWithValues());
        }
    }

    /// <summary>Uses of the node at the path and of its subnodes by nodes outside that subtree.</summary>
    [Authorize]
    public Stream FindExternalUsages(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            if (node == null)
                return null;
            var inside = new HashSet<string>(node.Select(x => x.Path));
            return Json(node.SelectMany(x => x.GetReferencesInfo()).Where(x => !inside.Contains(x.SourcePath)).ToList());
        }
    }

    /// <summary>Every reference of the tree whose target is missing.</summary>
    [Authorize]
    public Stream GetErrors()
    {
        lock (Controller.TreeLock)
            return Json(Configuration.SelectMany(x => x.ReferencesInError).ToList());
    }

    [Authorize]
    public Stream GetMediaFile(NodePathParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            Stream data = node?.NodeObject is IMediaFile mediaFile ? mediaFile.GetDataFile() : null;
            if (data == null && node?.MediaFile != null)
                data = new MemoryStream(node.MediaFile);
            return data == null ? null : Bytes(data);
        }
    }

    /// <summary>A data file (by file name) of the node at the path.</summary>
    [Authorize]
    public Stream GetDataFile(GetDataFileParam par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            if (node == null || string.IsNullOrEmpty(par.Name) || par.Name != Path.GetFileName(par.Name))
                return null;
            Stream data = NodeBaseData.GetDataFile(Path.Combine(node.DataPath, par.Name));
            return data == null ? null : Bytes(data);
        }
    }

    #endregion

    #region Tree edits

    [Authorize]
    public Stream AddSubnode(AddSubnodeParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost parent = Configuration.GetNode(par.Path, true);
            NodeBase node = string.IsNullOrEmpty(par.Node) ? null : NorsavanSerializer.Deserialize<GenericObject>(par.Node) as NodeBase;
            NodeHost added = parent?.AddSubnode(par.Name, node);
            if (added == null)
                return null;
            RecordAdd(parent, added);
            return Json(added);
        }
    }

    [Authorize]
    public Stream AddSubnodeCopy(AddSubnodeCopyParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost parent = Configuration.GetNode(par.path, true);
            NodeHost copy = NorsavanSerializer.DeserializeFromBase64<NodeHost>(par.array);
            NodeHost added = parent?.AddSubnodeCopy(copy, par.index, par.sourcePath);
            if (added == null)
                return null;
            RecordAdd(parent, added);
            return Json(added);
        }
    }

    [Authorize]
    public Stream ReplaceNode(InsertNodeParam par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.path, true);
            NodeHost replacement = NorsavanSerializer.DeserializeFromBase64<NodeHost>(par.array);
            NodeHost replaced = Replace(node, replacement, par.replaceMain, par.replaceSubnodes);
            return replaced == null ? null : Json(replaced);
        }
    }

    /// <summary>
    /// An exported node brought into the tree: with neither replace flag it is added below the node
    /// at the path (at the index), else it replaces that node's object and/or subnodes.
    /// </summary>
    [Authorize]
    public Stream ImportNode(InsertNodeParam par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.path, true);
            NodeHost imported = NorsavanSerializer.DeserializeFromBase64<NodeHost>(par.array);
            if (node == null || imported == null)
                return null;

            NodeHost result;
            if (!par.replaceMain && !par.replaceSubnodes)
            {
                result = node.AddSubnodeCopy(imported, par.index);
                if (result != null)
                    RecordAdd(node, result);
            }
            else
            {
                result = Replace(node, imported, par.replaceMain, par.replaceSubnodes);
            }

            return result == null ? null : Json(result);
        }
    }

    [Authorize]
    public Stream RemoveNode(RemoveNodeParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            if (node?.Parent == null || node.NodeTypeInfo?.PreventDelete == true)
                return Json(false);

            var action = new ActionDelete
            {
                ObjectPath = node.Path,
                ParentPath = node.Parent.Path,
                Object = Clone(node),
                Index = node.Parent.GetIndexOf(node),
                Name = node.Name
            };
            bool removed = node.Remove();
            if (removed)
                Controller.RecordAction(action, CurrentUser);
            return Json(removed);
        }
    }

    [Authorize]
    public Stream RenameNode(RenameNodeParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            if (node?.Parent == null || node.NodeTypeInfo?.PreventRename == true)
                return Json(false);

            string oldPath = node.Path;
            string oldName = node.Name;
            bool renamed = node.Rename(par.Name);
            if (renamed && oldName != node.Name)
                Controller.RecordAction(new ActionRename { OldPath = oldPath, NewPath = node.Path, OldName = oldName, NewName = node.Name }, CurrentUser);
            return Json(renamed);
        }
    }

    /// <summary>Moves the node at Path below TargetPath at Index (-1 = end).</summary>
    [Authorize]
    public Stream MoveNode(MoveNodeParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.Path, true);
            if (node?.Parent == null)
                return Json(false);

            NodeHost oldParent = node.Parent;
            string oldPath = node.Path;
            int oldIndex = oldParent.GetIndexOf(node);
            bool moved = node.Move(par.TargetPath, par.Index);
            if (moved)
            {
                if (node.Parent == oldParent)
                    Controller.RecordAction(new ActionMove { ObjectPath = node.Path, OldIndex = oldIndex, NewIndex = oldParent.GetIndexOf(node) }, CurrentUser);
                else
                    Controller.RecordAction(new ActionDrop { OldPath = oldPath, NewPath = node.Path, OldIndex = oldIndex }, CurrentUser);
            }

            return Json(moved);
        }
    }

    [Authorize]
    public void Undo()
    {
        lock (Controller.TreeLock)
        {
            IAction action = Controller.UndoRedo?.Undo();
            if (action != null)
            {
                Controller.LogConfigMessage(AdminLogSourceType.Undo, CurrentUser, (action as IAdminAction)?.ToShortString() ?? action.ToString());
                Controller.MarkChanged();
            }
        }
    }

    [Authorize]
    public void Redo()
    {
        lock (Controller.TreeLock)
        {
            IAction action = Controller.UndoRedo?.Redo();
            if (action != null)
            {
                Controller.LogConfigMessage(AdminLogSourceType.Redo, CurrentUser, (action as IAdminAction)?.ToShortString() ?? action.ToString());
                Controller.MarkChanged();
            }
        }
    }

    private NodeHost Replace(NodeHost node, NodeHost replacement, bool replaceMain, bool replaceSubnodes)
    {
        if (node?.Parent == null || replacement == null)
            return null;

        NodeHost old = Clone(node);
        if (!replaceMain)
        {
            replacement.Name = node.Name;
            replacement.NodeObject = Clone(node).NodeObject;
        }

        if (!replaceSubnodes)
        {
            replacement.Nodes = new List<NodeHost>();
            foreach (NodeHost sub in node.GetNodes())
                replacement.AddChild(Clone(sub));
        }

        NodeHost replaced = node.ReplaceNode(replacement, null);
        if (replaced != null)
            Controller.RecordAction(new ActionReplace { ObjectPath = replaced.Path, OldObject = old, NewObject = Clone(replaced) }, CurrentUser);
        return replaced;
    }

    private void RecordAdd(NodeHost parent, NodeHost added)
    {
        Controller.RecordAction(new ActionAdd { ParentPath = parent.Path, Path = added.Path, Object = Clone(added), Name = added.Name }, CurrentUser);
    }

    /// <summary>A detached copy of a subtree as it is now (for undo), through the JSON form the tree is stored in.</summary>
    private static NodeHost Clone(NodeHost node) => NorsavanSerializer.Deserialize<NodeHost>(NorsavanSerializer.Serialize(node));

    #endregion

    #region Settings, values, functions

    /// <summary>
    /// Sets a setting; the node restarts when the setting asks for it (NodeSettingAttribute.Restart),
    /// whatever the request's restart flag (the configurator's grid always sends false), so a device
    /// takes a changed Enabled or Demo Mode at once.
    /// </summary>
    [Authorize]
    public Stream SetSettingConfig(SetValueParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.objectName, true);
            NodeSettingData setting = node?.NodeObject?.GetSettingData(par.valueName);
            if (setting == null)
                return Json(Fail(404, "No setting " + par.valueName + " at " + par.objectName + "."));

            if (!TryRead(par.value, setting.ValueType, out object value, out string error))
                return Json(Fail(400, error));
            var old = new NodeSettingData(setting, null) { Value = node.GetSetting(par.valueName) };
            object result = node.SetSetting(par.valueName, value, true);
            var changed = new NodeSettingData(setting, null) { Value = result };
            Controller.RecordAction(new ActionSettingChanged { Path = node.Path, OldSetting = old, NewSetting = changed }, CurrentUser);
            return Json(Ok(result));
        }
    }

    [Authorize]
    public Stream SetValueConfig(SetValueParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.objectName, true);
            NodeValueData valueData = node?.GetValueData(par.valueName);
            if (valueData == null)
                return Json(Fail(404, "No value " + par.valueName + " at " + par.objectName + "."));

            if (!TryRead(par.value, valueData.ValueType, out object value, out string error))
                return Json(Fail(400, error));
            object result = node.SetValue(par.valueName, value);
            Controller.LogConfigMessage(AdminLogSourceType.SetValue, CurrentUser, "Path: " + node.Path + ", Value: " + par.valueName + ", Data: " + result);
            Controller.MarkChanged();
            return Json(Ok(result));
        }
    }

    /// <summary>One display setting of a value: Template, Image, Descriptions, Reset or a property of NodeValueData.</summary>
    [Authorize]
    public void SetValueSetting(SetValueSettingsParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.objectName, true);
            NodeValueData valueData = node?.GetValueData(par.valueName);
            if (valueData == null)
                throw new ArgumentException("No value " + par.valueName + " at " + par.objectName + ".");

            var property = par.settingName == "Reset" ? null : typeof(NodeValueData).GetProperty(par.settingName);
            Type type = par.settingName == "Descriptions" ? typeof(List<EnumItem>) : property?.PropertyType ?? typeof(string);
            object value = par.settingName == "Reset" ? null : NorsavanSerializer.Deserialize(par.value, type);
            object oldData = property?.GetValue(valueData);

            node.SetValueSetting(par.valueName, par.settingName, value);
            if (property != null)
                Controller.RecordAction(new ActionValueSettingChanged { Path = node.Path, Value = par.valueName, Setting = par.settingName, OldData = oldData, NewData = value }, CurrentUser);
            else
                Controller.LogConfigMessage(AdminLogSourceType.SetValueSetting, CurrentUser, "Path: " + node.Path + ", Value: " + par.valueName + ", Setting: " + par.settingName);
            Controller.MarkChanged();
        }
    }

    [Authorize]
    public void SetValueUnits(SetValueUnitsParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.objectName, true);
            NodeValueData valueData = node?.GetValueData(par.valueName);
            if (valueData == null)
                throw new ArgumentException("No value " + par.valueName + " at " + par.objectName + ".");

            var old = new SetValueUnitsParams
            {
                objectName = par.objectName,
                valueName = par.valueName,
                TextTrue = valueData.TextTrue,
                TextFalse = valueData.TextFalse,
                Unit = valueData.Unit,
                MaxValue = valueData.MaxValue,
                MinValue = valueData.MinValue,
                DecimalPlaces = valueData.DecimalPlaces,
                Descriptions = valueData.Descriptions?.ToList()
            };
            node.SetValueUnits(par.valueName, par);
            Controller.RecordAction(new ActionValueUnitsChanged { Path = node.Path, Value = par.valueName, OldData = old, NewData = par }, CurrentUser);
        }
    }

    /// <summary>
    /// Runs a function of the node at objectName; each argument arrives as JSON text and is read as
    /// the type of its parameter. The answer is ObjectResult{StatusCode 200, Value = result}, or a
    /// StatusCode 404/500 with the message.
    /// </summary>
    [Authorize]
    public Stream CallFunctionConfig(CallFunctionParams par)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = Configuration.GetNode(par.objectName, true);
            NodeFunctionData function = node?.NodeObject?.GetFunctionData(par.functionName);
            if (function == null)
                return Json(Fail(404, "No function " + par.functionName + " at " + par.objectName + "."));

            try
            {
                var parameters = function.MethodInfo?.GetParameters() ?? Array.Empty<System.Reflection.ParameterInfo>();
                string[] texts = par.value ?? Array.Empty<string>();
                var arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    arguments[i] = i < texts.Length ? NorsavanSerializer.Deserialize(texts[i], parameters[i].ParameterType) : null;

                object result = node.CallFunction(par.functionName, arguments);
                Controller.MarkChanged();
                return Json(Ok(result));
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is InvalidOperationException || ex is System.Reflection.TargetInvocationException)
            {
                Exception cause = ex is System.Reflection.TargetInvocationException { InnerException: { } inner } ? inner : ex;
                node.Exception("Error running function " + par.functionName + ".", cause);
                return Json(Fail(500, cause.Message));
            }
        }
    }

    /// <summary>Reads a value sent as JSON text as <paramref name="type"/>; false with the reason when it is not one.</summary>
    private static bool TryRead(string json, Type type, out object value, out string error)
    {
        try
        {
            value = NorsavanSerializer.Deserialize(json, type);
            error = null;
            return true;
        }
        catch (Exception ex) when (ex is JsonException || ex is NotSupportedException || ex is ArgumentException)
        {
            value = null;
            error = ex.Message;
            return false;
        }
    }

    private static ObjectResult Ok(object value) => new(value) { StatusCode = 200 };

    private static ObjectResult Fail(int status, string message) => new(message) { StatusCode = status };

    #endregion
}

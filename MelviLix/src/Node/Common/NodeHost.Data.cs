using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Node.Attributes;
using MelviLix.Node.Object;
using MelviLix.Services.Params;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// Settings, values and functions of the node object by name. In a configurator a change is
    /// also sent to the controller; reading uses the local node object.
    /// </summary>
    public partial class NodeHost
    {
        #region Settings

        /// <summary>
        /// Current value of the setting <paramref name="name"/>, or null when there is no such
        /// setting.
        /// </summary>
        public object GetSetting(string name)
        {
            NodeSettingData setting = NodeObject?.GetSettingData(name);
            if (setting == null)
            {
                return null;
            }

            if (setting.NodeObject != null && setting.PropertyInfo != null && setting.PropertyInfo.CanRead)
            {
                return setting.PropertyInfo.GetValue(setting.NodeObject);
            }

            return setting.Value;
        }

        public object SetSetting(string name, object value)
        {
            return SetSetting(name, value, false);
        }

        /// <summary>
        /// Sets the setting <paramref name="name"/> and returns the value it holds afterwards
        /// (null when there is no such setting). With <paramref name="restart"/> the controller
        /// restarts the node when the setting asks for it.
        /// </summary>
        public object SetSetting(string name, object value, bool restart)
        {
            NodeSettingData setting = NodeObject?.GetSettingData(name);
            if (setting == null)
            {
                return null;
            }

            var remote = Config?.WebService;
            if (remote != null)
            {
                System.Threading.Tasks.Task.Run(() => remote.SetSettingConfigAsync(new SetValueParams { objectName = Path, valueName = name, value = NorsavanSerializer.Serialize(value), restart = restart }, CancellationToken.None)).GetAwaiter().GetResult();
            }

            // A reference set here belongs to this node and counts as a use of its target, as the
            // node's own references do once it is in the tree.
            if (value is HostObject)
            {
                ReleaseReferences();
            }

            object result = setting.SetValue(value);
            LastSettingChange = DateTime.Now;

            if (result is HostObject hostObject)
            {
                hostObject.Init(this, NodeObject);
                RegisterOwnReferences();
            }

            if (restart && Server != null && setting.Attribute?.Restart == true)
            {
                RestartNodeObject();
            }

            return result;
        }

        public void SaveSettings()
        {
            LastSettingChange = DateTime.Now;
            if (Server != null && Id.HasValue && NodeObject != null)
            {
                Server.UpdateNode(Id.Value, NodeObject);
            }
        }

        public void ForcePropertyChange(string propertyName)
        {
            NodeObject?.ForcePropertyChange(propertyName);
        }

        private void RestartNodeObject()
        {
            if (NodeObject == null)
            {
                return;
            }

            try
            {
                NodeObject.HostStopAsync().GetAwaiter().GetResult();
                NodeObject.HostInit();
                NodeObject.HostStartAsync().GetAwaiter().GetResult();
            }
            catch (System.Exception ex)
            {
                Exception("Error restarting node.", ex);
            }
        }

        #endregion

        #region Values

        /// <summary>
        /// Current value of <paramref name="name"/>, or null when there is no such value.
        /// </summary>
        public object GetValue(string name)
        {
            NodeValueData valueData = NodeObject?.GetValueData(name);
            if (valueData == null)
            {
                return null;
            }

            if (valueData.PropertyInfo != null && valueData.PropertyInfo.CanRead)
            {
                return valueData.GetValueViaPropertyInfo();
            }

            return valueData.Value;
        }

        /// <summary>
        /// Sets the value <paramref name="name"/> and returns the value it holds afterwards; null
        /// means the node has no such value.
        /// </summary>
        public object SetValue(string name, object value)
        {
            NodeValueData valueData = NodeObject?.GetValueData(name);
            if (valueData == null)
            {
                return null;
            }

            var remote = Config?.WebService;
            if (remote != null)
            {
                System.Threading.Tasks.Task.Run(() => remote.SetValueConfigAsync(new SetValueParams { objectName = Path, valueName = name, value = NorsavanSerializer.Serialize(value) }, CancellationToken.None)).GetAwaiter().GetResult();
            }

            valueData.SetValueViaPropertyInfo(value);
            valueData.UpdateValueFromPropertyInfo();
            return valueData.Value;
        }

        public NodeValueData GetValueData(string name)
        {
            return NodeObject?.GetValueData(name);
        }

        /// <summary>
        /// Changes one display setting (template, image, units, "Reset", ...) of a value.
        /// </summary>
        public void SetValueSetting(string valueName, string settingName, object value)
        {
            if (NodeObject == null)
            {
                return;
            }

            var remote = Config?.WebService;
            if (remote != null)
            {
                remote.SetValueSetting(new SetValueSettingsParams { objectName = Path, valueName = valueName, settingName = settingName, value = NorsavanSerializer.Serialize(value) });
            }

            NodeObject.SetValueSetting(valueName, settingName, value);
        }

        public void SetValueUnits(string valueName, SetValueUnitsParams value)
        {
            if (NodeObject == null || value == null)
            {
                return;
            }

            var remote = Config?.WebService;
            if (remote != null)
            {
                value.objectName = Path;
                value.valueName = valueName;
                remote.SetValueUnits(value);
            }

            NodeObject.SetValueUnits(valueName, value);
        }

        /// <summary>
        /// The values of this node, as one entry with this node's path.
        /// </summary>
        public List<NodeValueWithPath> GetNodeValues()
        {
            var result = new List<NodeValueWithPath>();
            if (NodeObject?.NodeValues != null)
            {
                result.Add(CreateValuesWithPath());
            }

            return result;
        }

        /// <summary>
        /// The values of this node and of every subnode that has values, one entry per node. A
        /// configurator asks the controller, which holds the current values.
        /// </summary>
        public List<NodeValueWithPath> GetSubnodeListWithValues()
        {
            var remote = Config?.WebService;
            if (remote != null)
            {
                using (Stream stream = remote.GetSubnodeListWithValues(new NodePathParams { Path = Path }))
                {
                    if (stream != null)
                    {
                        return NorsavanSerializer.DeserializeStreamAsync<List<NodeValueWithPath>>(stream).GetAwaiter().GetResult() ?? new List<NodeValueWithPath>();
                    }
                }
            }

            return this.Where(x => x.NodeObject?.NodeValues is { Count: > 0 })
                .Select(x => x.CreateValuesWithPath())
                .ToList();
        }

        private NodeValueWithPath CreateValuesWithPath()
        {
            foreach (NodeValueData valueData in NodeObject.NodeValues)
            {
                valueData.UpdateValueFromPropertyInfo();
            }

            return new NodeValueWithPath { Path = Path, Values = NodeObject.NodeValues };
        }

        #endregion

        #region Functions

        /// <summary>
        /// Runs the function <paramref name="name"/> with <paramref name="parameters"/> and returns
        /// its result; null when there is no such function. A configurator runs it on the
        /// controller.
        /// </summary>
        public object CallFunction(string name, object[] parameters)
        {
            NodeFunctionData function = NodeObject?.GetFunctionData(name);

            var remote = Config?.WebService;
            if (remote != null)
            {
                var par = new CallFunctionParams
                {
                    objectName = Path,
                    functionName = name,
                    value = parameters?.Select(x => NorsavanSerializer.Serialize(x)).ToArray() ?? Array.Empty<string>()
                };
                var result = System.Threading.Tasks.Task.Run(() => remote.CallFunctionConfigAsync(par)).GetAwaiter().GetResult();
                if (result?.StatusCode is int status && status != 200)
                {
                    throw new InvalidOperationException(result.Value?.ToString());
                }

                object value = result?.Value;
                Type returnType = function?.MethodInfo?.ReturnType;
                if (value is JsonElement element && returnType != null && returnType != typeof(void))
                {
                    return element.ValueKind == JsonValueKind.Null ? null : JsonSerializer.Deserialize(element.GetRawText(), returnType, NorsavanSerializer.DefaultOptions);
                }

                return value;
            }

            return NodeObject?.RunFunction(name, parameters);
        }

        public ParameterTypeInfo[] GetFunctionParameters(string name)
        {
            return NodeObject?.GetFunctionData(name)?.Parameters;
        }

        #endregion

        #region Messages

        private string AssemblyName => NodeTypeInfo?.Assembly ?? NodeObject?.GetType().Assembly.GetName().Name ?? "MelviLix";

        /// <summary>
        /// Logs an error of this node in the controller's devices log.
        /// </summary>
        public void Exception(string text, Exception ex)
        {
            if (Server != null)
            {
                Server.LogDeviceMessage(MessageType.Error, AssemblyName, Path, text, ex);
            }
            else
            {
                Console.WriteLine(Path + ": " + text + (ex != null ? " " + ex : ""));
            }
        }

        /// <summary>
        /// Logs a message of this node in the controller's devices log.
        /// </summary>
        public void Message(MessageType type, string text)
        {
            if (Server != null)
            {
                Server.LogDeviceMessage(type, AssemblyName, Path, text, null);
            }
            else
            {
                Console.WriteLine(Path + ": " + text);
            }
        }

        /// <summary>
        /// Registers a text of this node for translation with the translations node.
        /// </summary>
        public void RegisterTranslationString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            (TranslationsHost?.NodeObject as IConfigurationTranslator)?.RegisterTranslationString(Path, text);
        }

        #endregion
    }
}

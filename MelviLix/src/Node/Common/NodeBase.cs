/*
 * Provides the abstract base for hosted nodes, which keep three lists of settings, values and
 * functions, and routes persistence, lifecycle, logging and data-file handling through those
 * lists. OnInitialize fills the lists from the NodeTypeInfo found for the runtime type, or leaves
 * them empty. Settings and values are saved in two ways. One is through SerializationInfo, where
 * they are set aside on construction and merged by name in OnDeserialization. The other is through
 * a JSON writer and reader, where each entry acts as a property of the node. Lifecycle,
 * translation and rename calls are passed on to every HostObject held in a setting or value,
 * either directly or inside an IList.
 */
using MelviLix.Helpers;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Namespace;
using MelviLix.Interfaces;
using MelviLix.Log.Data;
using MelviLix.Node.Attributes;
using MelviLix.Node.Object;
using MelviLix.Obsolete;
using MelviLix.Services.Params;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using MelviLix.NameSpace;
using MelviLix.Helpers.Serialization;

namespace MelviLix.Node.Common
{
    [DataContract]
    public abstract class NodeBase : HostObject
    {
        /// <summary>
        /// Starts false, so DeviceException does nothing until LogDeviceExceptions(true) is called.
        /// </summary>
        private bool mLogDeviceExceptions = false;
        /// <summary>
        /// Holds the lists read by the SerializationInfo constructor until OnDeserialization copies
        /// them by name into the live lists. Each one is set back to null only after its merge has
        /// run.
        /// </summary>
        private List<NodeSettingData>? _serializationNodeSettings;
        private List<NodeValueData>? _serializationNodeValues;

        /// <summary>
        /// Set in OnInitialize. When it is null, the three lists start out empty instead of being
        /// built from type metadata.
        /// </summary>
        [JsonIgnore]
        public NodeTypeInfo? TypeData;

        /// <summary>
        /// These stay null until OnInitialize or a setter assigns them. Serialize, Deserialize, the
        /// lifecycle forwarding and GetHostObjectsFromSettingsAndValues loop over them without null
        /// checks, so those members need the node to be initialized first.
        /// </summary>
        private List<NodeSettingData> _nodeSettings;
        private List<NodeValueData> _nodeValues;
        private List<NodeFunctionData> _nodeFunctions;

        public virtual void Rename()
        {
        }

        protected NodeBase()
        {
        }

        /// <summary>
        /// The stored lists are not assigned to NodeSettings or NodeValues here. They are kept
        /// aside so OnDeserialization can copy matching entries into whatever lists exist at that
        /// point.
        /// </summary>
        protected NodeBase(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            _serializationNodeSettings = (List<NodeSettingData>?)SerCheck.GetValue(info, nameof(NodeSettings), typeof(List<NodeSettingData>));
            _serializationNodeValues = (List<NodeValueData>?)SerCheck.GetValue(info, nameof(NodeValues), typeof(List<NodeValueData>));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Every setting and value calls UpdateValueFromPropertyInfo before the lists are
            // added, so the written entries carry what that call leaves in them.
            if (NodeSettings is not null)
            {
                foreach (NodeSettingData item in NodeSettings)
                {
                    item.UpdateValueFromPropertyInfo();
                }
            }

            if (NodeValues is not null)
            {
                foreach (NodeValueData item in NodeValues)
                {
                    item.UpdateValueFromPropertyInfo();
                }
            }
            info.AddValue(nameof(NodeSettings), NodeSettings);
            info.AddValue(nameof(NodeValues), NodeValues);
           
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            try
            {
                // The merge runs only when both the live list and the stashed list exist;
                // otherwise the stash is kept as it is. An IConvertSettings implementation may
                // replace the stashed list first. Entries are matched by Name, and the first
                // stored match wins. Live entries with no stored match keep their current data,
                // and stored entries with no live match are dropped. If one Overwrite fails, the
                // error is printed and the loop moves on to the next entry.
                if (NodeSettings != null && _serializationNodeSettings != null)
                {
                    if (this is IConvertSettings iCons)
                    {
                        _serializationNodeSettings = iCons.ConvertSettings(_serializationNodeSettings);
                    }

                    foreach (NodeSettingData settingData in NodeSettings)
                    {
                        NodeSettingData? ns = _serializationNodeSettings.FirstOrDefault(x => x?.Name == settingData.Name);
                        if (ns != null)
                        {
                            try
                            {
                                settingData.Overwrite(ns);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                        }
                    }
                    // Clearing the stash here means a later OnDeserialization call finds nothing
                    // to apply again.
                    _serializationNodeSettings = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            // Values sit in their own try block, so a failure while merging settings does not stop
            // values from being restored.
            try
            {
                if (NodeValues != null && _serializationNodeValues != null)
                {
                    if (this is IConvertValues iCons)
                    {
                        _serializationNodeValues = iCons.ConvertValues(_serializationNodeValues);
                    }

                    foreach (NodeValueData valueData in NodeValues)
                    {
                        NodeValueData? ns = _serializationNodeValues.FirstOrDefault(x => x?.Name == valueData.Name);
                        if (ns != null)
                        {
                            try
                            {
                                valueData.Overwrite(ns);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                        }
                    }
                    _serializationNodeValues = null;
                }

         
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
      
           
        }

        /// <summary>
        /// After the base properties, each setting writes only its value, except the one named
        /// "TranslationData", which is left out. Each value then writes itself through Serialize.
        /// </summary>
        public override void Serialize(System.Text.Json.Utf8JsonWriter obj, System.Text.Json.JsonSerializerOptions serializer, NORSAVANSerializerContextEnum context)
        {
            base.Serialize(obj, serializer, context);
            foreach (var item in NodeSettings)
            {
                if (item.Name != "TranslationData")
                {
                    item.SerializeValue(obj, serializer);
                }
            }
            foreach (var item in NodeValues)
            {
                item.Serialize(obj, serializer);
           
            }
        }

        /// <summary>
        /// Returns true when the property was consumed, checking in this order: base class, then
        /// setting, then value. SingleOrDefault throws if two settings, or two values, share the
        /// same name. Returns false when nothing matches, leaving the caller to deal with the
        /// token.
        /// </summary>
        public override bool Deserialize(string propName, ref System.Text.Json.Utf8JsonReader reader, System.Text.Json.JsonSerializerOptions jsonSerializerOptions)
        {
            if (base.Deserialize(propName, ref reader, jsonSerializerOptions))
            {
                return true;
            }
            var setting = NodeSettings.SingleOrDefault(x => x.Name == propName);
            if(setting != null)
            {
                setting.DeserializeValue(ref reader, jsonSerializerOptions);
                return true;
            }
            var value = NodeValues.SingleOrDefault(x => x.Name == propName);
            if (value != null)
            {
                value.Deserialize(ref reader, jsonSerializerOptions);
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Type information is looked up by the type string of the concrete runtime type, not
            // of NodeBase. The create methods receive this node so the entries they build can be
            // tied to it.
            TypeData = NamespaceBrowser.GetNodeTypeInfo(MelviLix.Object.Namespace.Reflector.GetTypeString(this.GetType()));
            if (TypeData!= null)
            {
                NodeSettings = TypeData.CreateSettings(this);
                NodeValues = TypeData.CreateValues(this);
                NodeFunctions = TypeData.CreateFunctions(this);
                return;
            }
            NodeSettings = new List<NodeSettingData>();
            NodeValues = new List<NodeValueData>();
            NodeFunctions = new List<NodeFunctionData>();
        }

        [Browsable(false)]
        public List<NodeSettingData> NodeSettings
        {
            get
            {
                return _nodeSettings;
            }
            set
            {
                _nodeSettings = value;
                OnPropertyChanged("NodeSettings");
            }
        }

        [Browsable(false)]
        public List<NodeValueData> NodeValues
        {
            get
            {
                return _nodeValues;
            }
            set
            {
                _nodeValues = value;
                OnPropertyChanged("NodeValues");
            }
        }

        [JsonIgnore]
        [Browsable(false)]
        public List<NodeFunctionData> NodeFunctions
        {
            get
            {
                return _nodeFunctions;
            }
            set
            {
                _nodeFunctions = value;
                OnPropertyChanged("NodeFunctions");
            }
        }

        /// <summary>
        /// Values receive the host before sub-objects are initialized. Sub-objects get the Host
        /// property, which base.InitHost has just set, and this node as their parent.
        /// </summary>
        public override void InitHost(NodeHost host, HostObject parent = null)
        {
            base.InitHost(host, parent);

            foreach (var item in NodeValues)
            {
                item.Init(host);
            }

            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                subObject.InitHost(Host, this);
            }
        }

        public void RefreshNodeSettings()
        {
            foreach (var item in NodeSettings)
            {
                item.UpdateValueFromPropertyInfo();
            }
        }

        /// <summary>
        /// Children finish HostInit before the base class runs its own HostInit.
        /// </summary>
        public override void HostInit()
        {
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                subObject.HostInit();
            }

            base.HostInit();
        }

        /// <summary>
        /// All child starts run concurrently, and the base start waits until all of them complete.
        /// If any child task faults, WhenAll rethrows and base.HostStartAsync is never reached.
        /// </summary>
        public async override Task HostStartAsync()
        {
            List<Task> tasks = new List<Task>();
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                tasks.Add(subObject.HostStartAsync());
            }

            await Task.WhenAll(tasks);
            await base.HostStartAsync();
        }

        public override void HostAbort()
        {
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                subObject.HostAbort();
            }

            base.HostAbort();
        }

        /// <summary>
        /// Stopping follows the same order as starting: all children stop concurrently first, then
        /// the base. A faulted child stop skips base.HostStopAsync.
        /// </summary>
        public async override Task HostStopAsync()
        {
            List<Task> tasks = new List<Task>();
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                tasks.Add(subObject.HostStopAsync());
            }

            await Task.WhenAll(tasks);

            await base.HostStopAsync();
        }



        /// <summary>
        /// This is a lazy iterator, so each enumeration reads the current lists again. It walks
        /// settings first, then values, and goes only one level deep: a HostObject or any
        /// HostObject items in an IList value are yielded, and everything else is skipped. Adding
        /// to or removing from NodeSettings or NodeValues while a caller is enumerating makes the
        /// List enumerator throw.
        /// </summary>
        public IEnumerable<HostObject> GetHostObjectsFromSettingsAndValues()
        {
            foreach (var item in NodeSettings)
            {
                if (item.Value is HostObject settingObject)
                {
                    yield return settingObject;
                }
                else if (item.Value is IList settingList)
                {
                    foreach (var setting in settingList)
                    {
                        if (setting is HostObject settingObj)
                        {
                            yield return settingObj;
                        }
                    }
                }
            }
            foreach (var item in NodeValues)
            {
                if (item.Value is HostObject valueObject)
                {
                    yield return valueObject;
                }
                else if (item.Value is IList valueList)
                {
                    foreach (var value in valueList)
                    {
                        if (value is HostObject valueObj)
                        {
                            yield return valueObj;
                        }
                    }
                }
            }
           
        }

        /// <summary>
        /// Only settings whose attribute has Translate set and whose value is not null add their
        /// ToString() text. After that, every sub-object registers its own translations.
        /// </summary>
        public override void RegisterTranslations()
        {
            foreach (var item in NodeSettings)
            {
                if (item.Attribute.Translate && item.Value != null)
                {
                    Host.RegisterTranslationString(item.Value.ToString());
                }
            }
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                subObject.RegisterTranslations();
            }
        }

        /// <summary>
        /// A null check is applied to each sub-object, although the iterator only yields objects
        /// that matched a type pattern.
        /// </summary>
        public override void RenameSubReferences(string oldPath, string newPath)
        {
            base.RenameSubReferences(oldPath, newPath);
            foreach (var subObject in GetHostObjectsFromSettingsAndValues())
            {
                subObject?.RenameSubReferences(oldPath, newPath);
            }
        }
        /// <summary>
        /// Lets outside code raise a change notification for any property name, going through the
        /// same OnPropertyChanged path that the setters use.
        /// </summary>
        public void ForcePropertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns the first setting whose Name matches. Returns null when nothing matches or when
        /// NodeSettings is null.
        /// </summary>
        public virtual NodeSettingData? GetSettingData(string name)
        {
            return NodeSettings?.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Returns whatever the setting's SetValue returns, or null when no setting has that name.
        /// </summary>
        [Obsolete]
        public object? SetSetting(string name, object? value)
        {
            return GetSettingData(name)?.SetValue(value);
        }

        /// <summary>
        /// Records local time on both the setting and the host before storing the value. When a
        /// server is attached and monitor logging is on, it also writes a Setting monitor entry.
        /// Unknown names are ignored.
        /// </summary>
        [Obsolete("Use ForcePropertyChange instead")]
        public void SettingChanged(string name, object? value)
        {
            var sd = GetSettingData(name);
            if (sd == null)
            {
                return;
            }
            sd.LastChange = DateTime.Now;
            sd.Value = value;

            Host.LastSettingChange = DateTime.Now;


            if (Host.Server != null && MonitorLog.LoggingEnabled)
            {
                string valueString = value?.ToString() ?? "";
                // Password settings are logged as "***", so their actual values never reach the
                // monitor log.
                if (sd.Attribute.PasswordField)
                {
                    valueString = "***";
                }

                Host.Server.LogMessage(new MonitorLog(MonitorLogSourceType.Setting, Host.Path, name, valueString));
            }
        }

        /// <summary>
        /// Unlike GetSettingData, there is no null-conditional here, so NodeValues must already be
        /// assigned.
        /// </summary>
        public virtual NodeValueData? GetValueData(string name)
        {
            return NodeValues.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Writes the value through the bound property, then reads it back. The caller therefore
        /// gets the value as the property stored it, or null if the name is unknown.
        /// </summary>
        [Obsolete]
        public object? SetValue(string name, object? value)
        {
            var valueData = GetValueData(name);
            valueData?.SetValueViaPropertyInfo(value);
            return valueData?.GetValueViaPropertyInfo();
        }

        [Obsolete("Use ForcePropertyChange instead")]
        public void ValueChanged(string name, object? value)
        {
            var valueData = GetValueData(name);
            if (valueData == null)
            {
                return;
            }
            
            valueData.ValueChanged(value);
            // ObjectValueChanged runs only while PropertiesSetterActionEnabled is true.
            // ValueChanged on the entry always runs.
            if (PropertiesSetterActionEnabled)
            {
                valueData.ObjectValueChanged(value);
            }

            if (Host.Server != null && MonitorLog.LoggingEnabled)
            {
                // A value appears in the monitor log only when its attribute has
                // IncludeInMonitorLog set. A null value is logged as an empty string.
                if (valueData.Attribute.IncludeInMonitorLog)
                {
                    Host.Server.LogMessage(new MonitorLog(MonitorLogSourceType.Value, Host.Path, name, value?.ToString() ?? ""));
                }
            }
        }

        /// <summary>
        /// SingleOrDefault throws when two functions share a name, instead of picking one of them.
        /// </summary>
        public virtual NodeFunctionData? GetFunctionData(string name)
        {
            return NodeFunctions.SingleOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Returns null both when the function does not exist and when Run itself returns null.
        /// </summary>
        public virtual object? RunFunction(string name, object?[]? arguments)
        {
            var funcData = GetFunctionData(name);
            return funcData?.Run(arguments);
        }

        /// <summary>
        /// Pulls timestamps back to the new clock. For example, a setting whose LastChange is five
        /// minutes after currentTime is set to currentTime, while earlier timestamps stay as they
        /// are. Values adjust their own timestamps through ClockSentBackInTime.
        /// </summary>
        public virtual void ClockSentBackInTime(DateTime currentTime)
        {
            foreach (var setting in NodeSettings)
            {
                if (setting.LastChange > currentTime)
                {
                    setting.LastChange = currentTime;
                }
            }

            foreach (var value in NodeValues)
            {
                value.ClockSentBackInTime(currentTime);
            }
          
        }

        public void DeviceException(string exceptionMessage, Exception ex = null)
        {

            if (!mLogDeviceExceptions)
            {
                return;
            }
            // Reached only after LogDeviceExceptions(true). Until then, device exceptions are
            // dropped without any output.
            Host.Exception(exceptionMessage, ex);

        }

        public void LogDeviceExceptions(bool log)
        {
            this.mLogDeviceExceptions = log;
        }


        /// <summary>
        /// Does nothing unless DebugLog.DebugEnabled is true. With an exception, msg becomes the
        /// title, and the data is the exception message, stack trace and inner exception text
        /// joined with no separators. Without one, the title is "Exception" and msg becomes the
        /// data.
        /// </summary>
        public void DebugException(string msg, Exception ex = null)
        {
            DebugLog logMessage;
            if (DebugLog.DebugEnabled)
            {
                if (ex != null)
                {
                    logMessage = new DebugLog(DebugLogSourceType.Exception, Host.Path, msg, ex.Message + ex.StackTrace + ex.InnerException);

                }
                else
                {
                    logMessage = new DebugLog(DebugLogSourceType.Exception, Host.Path, "Exception", msg);
                }
                Host.Server.LogMessage(logMessage);

            }
        }

        public void WriteDebug(DebugLogSourceType type, string msg)
        {
            if (DebugLog.DebugEnabled)
            {
                Host.Server.LogMessage(new DebugLog(type, Host.Path, "Debug", msg));
            }
        }

        public void WriteDebug(DebugLogSourceType type, string msg, string data)
        {
            if (DebugLog.DebugEnabled)
            {
                Host.Server.LogMessage(new DebugLog(type, Host.Path, msg, data));
            }
        }

        /// <summary>
        /// Nothing is logged when debugging is off or data is null. Bytes mode writes hex pairs
        /// joined by dashes, so {0x01, 0xAB} becomes "01-AB". ASCII and UTF8 decode the buffer as
        /// text. Any other DebugType value logs nothing.
        /// </summary>
        public void WriteDebug(DebugLogSourceType type, string msg, byte[] data, Drivers.Common.DebugType debugType = Drivers.Common.DebugType.Bytes)
        {
            if (!DebugLog.DebugEnabled) return;
            if (data == null)
            {
                return;
            }
            switch (debugType)
            {
                case Drivers.Common.DebugType.Bytes:
                    Host.Server.LogMessage(new DebugLog(type, Host.Path, msg, BitConverter.ToString(data)));
                    break;
                case Drivers.Common.DebugType.ASCII:
                    Host.Server.LogMessage(new DebugLog(type, Host.Path, msg, System.Text.Encoding.ASCII.GetString(data)));
                    break;
                case Drivers.Common.DebugType.UTF8:
                    Host.Server.LogMessage(new DebugLog(type, Host.Path, msg, System.Text.Encoding.UTF8.GetString(data)));
                    break;
            }

        }


        /// <summary>
        /// Lists only the top-level files in the host's data folder whose names end in .png, .jpg,
        /// .gif or .svg. The check is case-sensitive, so ".PNG" is skipped. With server set, only
        /// names are returned and the data is null; otherwise each file is read fully into memory.
        /// If the folder is missing, the result is an empty list.
        /// </summary>
        public List<Data.NodeFile> GetNodeFiles(bool server = false)
        {
            List<Data.NodeFile> nFiles = new List<Data.NodeFile>();
            if (Directory.Exists(Host.DataPath))
            {
                var allFiles = Directory.GetFiles(Host.DataPath);
                foreach (var file in allFiles)
                {
                    bool found = false;
                    foreach (var ext in new string[] { ".png", ".jpg", ".gif", ".svg" })
                    {
                        if (file.EndsWith(ext))
                        {
                            found = true;
                        }
                    }
                    
                    if (found)
                    {
                        if (server)
                        {
                            nFiles.Add(new Data.NodeFile(Path.GetFileName(file), null));
                        }
                        else
                        {
                            nFiles.Add(new Data.NodeFile(Path.GetFileName(file), File.ReadAllBytes(file)));
                        }
                    }
                }
                
            }
            return nFiles;
        }

        public void UploadNodeFiles(List<Data.NodeFile> files)
        {
            foreach (var file in files)
            {

                string basePath = Path.GetFullPath(Host.DataPath);
                // The trailing separator stops a sibling folder from passing the prefix test. For
                // example, a target in ".../data2" does not start with ".../data/".
                string baseWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
                string targetPath = Path.GetFullPath($"{Host.DataPath}{Path.DirectorySeparatorChar}{file.Name}");
                // Any name that resolves outside the data folder, such as "../x.png", is skipped
                // without notice.
                if (!targetPath.StartsWith(baseWithSeparator, StringComparison.Ordinal))
                {
                    continue;
                }

                if (!Directory.Exists(Host.DataPath))
                {
                    Directory.CreateDirectory(Host.DataPath);
                }
                // Creates the folder on first write if needed and overwrites any existing file
                // with the same name.
                File.WriteAllBytes(targetPath, file.Data);
            }
        }

        /// <summary>
        /// Does nothing if no value has that name; otherwise host settings are saved after any
        /// branch runs. "Reset" restores defaults. "Image" and "Template" cast the value to string.
        /// "Descriptions" assigns the property by reflection and also casts the value to a list of
        /// EnumItem for SetEnum, which throws on any other type. All other names are set by
        /// reflection and silently ignored when no writable property has that name.
        /// </summary>
        public void SetValueSetting(string valueName, string settingName, object value)
        {
            var v = NodeValues.FirstOrDefault(x => x.Name == valueName);
            if (v != null)
            {
                if (settingName == "Reset")
                {
                    v.SetDefaultSettings();

                }
                else if (settingName == "Image")
                {
                    v.Image = (string)value;
                }
                else if (settingName == "Descriptions")
                {
                    var prop = v.GetType().GetProperty(settingName);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(v, value, null);
                    }

                    v.SetEnum((List<MelviLix.ValueTypes.EnumItem>)value);
                }
                else if (settingName == "Template")
                {
                    v.SetTemplate((string)value);
                }
                else
                {
                    var prop = v.GetType().GetProperty(settingName);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(v, value, null);
                    }
                }

                Host.SaveSettings();
            }
        }

        /// <summary>
        /// Copies all six display fields at once, so fields not filled in the params object
        /// overwrite the old ones with their defaults. Host settings are saved only if the value
        /// exists.
        /// </summary>
        public void SetValueUnits(string valueName,  SetValueUnitsParams value)
        {
            var v = NodeValues.FirstOrDefault(x => x.Name == valueName);
            if (v != null)
            {

                v.TextTrue = value.TextTrue;
                v.TextFalse = value.TextFalse;
                v.Unit = value.Unit;
                v.DecimalPlaces = value.DecimalPlaces;
                v.MaxValue = value.MaxValue;
                v.MinValue = value.MinValue;
         
                Host.SaveSettings();
            }
        }

        /// <summary>
        /// These virtual hooks do nothing here, so subclasses override only the ones they need.
        /// </summary>
        public virtual void DisconnectDatabase()
        {
        }

        public virtual void ConnectDatabase()
        {

        }

        public virtual void SetLoggingLock(bool value)
        {
        }

        public virtual void MinuteTick(DateTime time)
        {
        }

        public virtual void OnConvert()
        {
        }

        public virtual void OnDeleted()
        {
        }

        /// <summary>
        /// Settings are checked before values. A setting with a PropertyInfo updates the node on
        /// the server and then records the change with the property's current value. A setting
        /// without a PropertyInfo falls through to the value lookup. A value is saved to the
        /// database only when its attribute asks for it, and then reports the change. Names that
        /// match neither list are ignored.
        /// </summary>
        protected override void OnPropertyChangedExtension(long hostId, NodeBase nodeObject, string propertyName)
        {

            var ns = NodeSettings.SingleOrDefault(s => s.Name == propertyName);
            if (ns != null)
            {
                var propertyInfo = ns.PropertyInfo;
                if (propertyInfo != null)
                {
                    NORSAVANServerInstance.Server.UpdateNode(hostId, nodeObject);
                    nodeObject.SettingChanged(propertyName, propertyInfo.GetValue(nodeObject));
                    return;
                }
            }
            var nv = NodeValues.SingleOrDefault(s => s.Name == propertyName);
            if (nv != null)
            {
                if (nv.Attribute.PersistToDatabase)
                {
                    NORSAVANServerInstance.Server.SaveValue(Host, propertyName);
                }

                nodeObject.ValueChanged(propertyName, nv.GetValueViaPropertyInfo());
                return;
            }

        }
    }
}

/*
 * Loads legacy building configurations saved with BinaryFormatter into a NodeHost tree and tidies
 * the result. Both loaders set up a formatter with the TypeNameConverter binder and a surrogate
 * selector for CultureInfo and GregorianCalendar, and can switch the streaming context to Other.
 * They then deserialize and walk the tree so that no two siblings share a name. ConvertNodeType
 * rewrites old assembly-qualified type names: it trims each name to a type-and-assembly key and
 * looks that key up in a case-insensitive table of old-to-new names, also handling a List`1
 * wrapper around a mapped type. The only shared state is that read-only table; the surrogate
 * selector is rebuilt on every read.
 */
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using static MelviLix.Helpers.ConfigurationValidators;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Utility for upgrading a <see cref="NodeHost"/> tree that has been deserialized from an old
    /// binary-formatted building configuration.
    /// </summary>
    public static class ConfigurationConverterHelper
    {

        /// <summary>
        /// Surrogate selector holding the serialization surrogates for <see cref="System.Globalization.CultureInfo"/>
        /// and <see cref="System.Globalization.GregorianCalendar"/>.
        /// </summary>
        [Obsolete("Leftover from binary serialization.")]
        public static SurrogateSelector SurrogateSelector
        {
            // Builds a fresh selector on every read, so each formatter set up from this property
            // gets its own instance and no selector is shared between loads.
            get
            {
                SurrogateSelector selector = new();
                // Both surrogates are registered under StreamingContextStates.All, the full set of
                // context flags, rather than a single state; the loaders may set the formatter's
                // context to Other before deserializing.
                selector.AddSurrogate(typeof(System.Globalization.CultureInfo), new StreamingContext(StreamingContextStates.All), new CultureInfoSurrogate());
                selector.AddSurrogate(typeof(System.Globalization.GregorianCalendar), new StreamingContext(StreamingContextStates.All), new GregorianCalendarSurrogate());

                return selector;
            }
        }

        /// <summary>
        /// Loads a legacy binary building file from disk.
        /// </summary>
        [Obsolete("Leftover from binary deserialization.")]
        public static NodeHost LoadFromFile(IServer server, string buildingPath, bool cmConversion)
        {
            // The file loader sets FilterLevel to Full, whereas LoadFromStreamBin uses Low; both
            // paths use the same binder class and the same surrogates.
            BinaryFormatter binaryFormatter = new()
            {
                Binder = new TypeNameConverter(),
                TypeFormat = FormatterTypeStyle.TypesWhenNeeded,
                FilterLevel = TypeFilterLevel.Full,
                SurrogateSelector = SurrogateSelector
            };

            // With cmConversion set, the context state becomes Other instead of the default. The
            // context is what ISerializable constructors and deserialization callbacks of the
            // loaded types receive, so they can tell this kind of load apart. The flag changes
            // nothing else in this method.
            if (cmConversion)
                binaryFormatter.Context = new StreamingContext(StreamingContextStates.Other);

            // The formatter is passed to ReliableSerialization.LoadBin together with the server
            // and path rather than used directly. A null result passes the cast, but any other
            // object that is not a NodeHost makes the cast throw InvalidCastException.
            NodeHost nodeHost = (NodeHost)ReliableSerialization.LoadBin(server, buildingPath, binaryFormatter);

            // Renaming runs only for a non-null tree, so a null load is returned to the caller as
            // it came back.
            if (nodeHost != null)
                MakeSiblingNamesUnique(nodeHost);

            return nodeHost;
        }

        /// <summary>
        /// Deserializes a <see cref="NodeHost"/> tree directly from a binary stream using
        /// <see cref="BinaryFormatter"/>.
        /// </summary>
        [Obsolete("Leftover from binary deserialization.")]
        public static NodeHost LoadFromStreamBin(Stream str, bool cmConversion)
        {
            // Reads from a stream the caller supplies instead of a path; the stream is read from
            // its current position and is not disposed here.
            BinaryFormatter nodeHostSerializer = new()
            {
                Binder = new TypeNameConverter(),
                TypeFormat = FormatterTypeStyle.TypesWhenNeeded
            };

            // Assigned outside the initializer, which makes no difference because nothing is read
            // before Deserialize.
            nodeHostSerializer.SurrogateSelector = SurrogateSelector;

            // Same context switch as in LoadFromFile.
            if (cmConversion)
                nodeHostSerializer.Context = new StreamingContext(StreamingContextStates.Other);

            // Set after the context, unlike the file path where it sits in the initializer; the
            // order does not matter because the formatter reads nothing until Deserialize.
            nodeHostSerializer.FilterLevel = TypeFilterLevel.Low;

            // Same cast rule as the file path: a result that is not a NodeHost throws
            // InvalidCastException.
            NodeHost nodeHost = (NodeHost)nodeHostSerializer.Deserialize(str);
            // Same sibling-name pass as the file loader, applied to the whole tree before it is
            // returned.
            MakeSiblingNamesUnique(nodeHost);

            return nodeHost;
        }

        /// <summary>
        /// Depth-first pass that keeps names unique only among a parent's direct children; the same
        /// name may still appear under different parents. The first child with a name keeps it and
        /// each later duplicate is renamed. Example: children named Lamp, Lamp, Fan leave the first
        /// Lamp and Fan alone, and the second Lamp gets whatever GetUniqueName returns for that
        /// parent and name.
        /// </summary>
        private static void MakeSiblingNamesUnique(NodeHost parent)
        {
            // Uses the default comparer, so comparison is ordinal and case-sensitive: Lamp and
            // lamp are not duplicates here, unlike the case-insensitive type table below.
            HashSet<string> siblingNames = [];

            // Iterates parent.Nodes while changing only child names, never the collection itself;
            // recursion depth equals the depth of the tree.
            foreach (NodeHost child in parent.Nodes)
            {
                // Children with a null name are skipped and never enter the set, so any number of
                // them may coexist. A false return from Add is what marks a duplicate; for a new
                // name the same call records it.
                if ((child.Name != null) && !siblingNames.Add(child.Name))
                {
                    // The parent, not the local set, is passed along to produce the replacement
                    // name.
                    child.Name = GetUniqueName(parent, child.Name);

                    // Recording the generated name means a later sibling whose original name
                    // equals it is treated as a duplicate and renamed in turn. The return value is
                    // not used.
                    siblingNames.Add(child.Name);
                }

                // Recurses for every child, renamed or not, and each level starts with its own
                // fresh set.
                MakeSiblingNamesUnique(child);
            }
        }

        /// <summary>
        /// Rewrites a legacy assembly-qualified type name into the current one using
        /// <see cref="NodeTypeMappings"/>. Matches the type name and assembly name (the first two
        /// comma-separated fragments); a <c>List&lt;Foo&gt;</c> wrapper is unwrapped so the inner
        /// type is mapped and the outer wrapper preserved.
        /// </summary>
        public static string ConvertNodeType(string rawTypeString)
        {
            // Anchored at the start only. The lazy group stops at the first ]], so for
            // List`1[[Foo, Asm, Version=...]], mscorlib the group is Foo, Asm, Version=... and the
            // outer assembly text after ]] is not captured. Only a List`1 wrapper is recognized;
            // other generic names take the plain path below.
            Regex listPattern = new(@"^System\.Collections\.Generic\.List`1\[\[(.*?)\]\]");
            Match listMatch = listPattern.Match(rawTypeString);

            if (listMatch.Success)
            {
                // Trimmed to the two-fragment key, for example RenriLia.HUE.HUEGroup,
                // RenriLia.HUE.
                string innerTypeFound = ExtractTypeToConvert(listMatch.Groups[1].Value);

                // On a match the result is rebuilt from the wrapper and the mapped inner name
                // alone. The example becomes
                // System.Collections.Generic.List`1[[RenriLia.HUE.Group, RenriLia.HUE]], with the
                // inner version data and the text after ]] dropped.
                if (NodeTypeMappings.TryGetValue(innerTypeFound, out string? listReplacement))
                    return $"{"System.Collections.Generic.List`1[["}{listReplacement}{"]]"}";

                // An unmapped inner type returns the original string untouched, including
                // everything after ]]. It never falls through to the plain lookup below.
                return rawTypeString;
            }

            // A generic name other than List, such as Dictionary`2[[...]], splits at the commas
            // inside its brackets. That yields a key containing [, which no table entry has, so
            // the name comes back unchanged.
            string typeToConvert = ExtractTypeToConvert(rawTypeString);

            // A single lookup: the replacement is not looked up again, so entries do not chain,
            // and it carries no Version, Culture or PublicKeyToken. Matching ignores case, so
            // renrilia.hue.huegroup, renrilia.hue also maps.
            if (NodeTypeMappings.TryGetValue(typeToConvert, out string? replacement))
                return replacement;

            // Unknown names, including names that are already current, are returned exactly as
            // given.
            return rawTypeString;
        }

        /// <summary>
        /// Splitting keeps the space after each comma, so the result matches keys written as Type,
        /// Assembly only when the input has exactly one space there. A name without commas comes
        /// back whole, and an empty string comes back empty. Example: MelviLix.Data.NodeHost,
        /// MelviLix, Version=... becomes MelviLix.Data.NodeHost, MelviLix.
        /// </summary>
        private static string ExtractTypeToConvert(string assemblyQualifiedName)
        {
            // Only the first two comma-separated fragments make up the lookup key (namespace.Class, AssemblyName).
            // Everything after (Version=..., PublicKeyToken=...) is noise for the lookup.
            return string.Join(",", assemblyQualifiedName.Split(',').Take(2));
        }

        /// <summary>
        /// Maps legacy type names found in old building files to their current equivalents.
        /// Keys are the two-fragment name (type name, assembly name).
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> NodeTypeMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // Zwave value holder types (flattened onto the command class nodes).
            ["RenriLia.Zwave.Values.BasicValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Basic, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.BatteryValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Battery, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.CentralSceneValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.CentralScene, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.ColorSwitchValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ColorSwitch, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.MeterValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Meter, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.MultilevelSwitchValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.MultilevelSwitch, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.NotificationValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Notification, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.ProtectionValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Protection, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.SceneActivationValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SceneActivation, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.SensorAlarmValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorAlarm, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.SensorBinaryValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorBinary, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.SensorMultilevelValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorMultilevel, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.SwitchValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Switch, RenriLia.Zwave",
            ["RenriLia.Zwave.Values.ThermostatSetpointValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ThermostatSetpoint, RenriLia.Zwave",

            // Zwave commands that moved into the Application namespace.
            ["RenriLia.Zwave.Commands.Basic, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Basic, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Battery, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Battery, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.CentralScene, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.CentralScene, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.KeyAttributes, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.CentralScene+KeyAttributes, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Clock, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Clock, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ColorSwitch, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ColorSwitch, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ColorSwitch+ColorId, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ColorSwitch+ColorId, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ColorId, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ColorSwitch+ColorId, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Meter, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Meter, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MeterType, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Meter+MeterTypes, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultilevelSwitch, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.MultilevelSwitch, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Notification, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Notification, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.NotificationType, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Notification+NotificationTypes, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Protection, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Protection, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SceneActivation, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SceneActivation, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SensorAlarm, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorAlarm, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SenzorAlarmSensorType, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorAlarm+SenzorAlarmSensorTypes, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SensorBinary, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorBinary, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SensorMultilevel, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorMultilevel, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SensorType, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.SensorMultilevel+SensorTypes, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Switch, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.Switch, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ThermostatSetpoint, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ThermostatSetpoint, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.SetpointType, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Application.ThermostatSetpoint+SetpointTypes, RenriLia.Zwave",

            // Zwave Encapsulation and Management namespaces.
            ["RenriLia.Zwave.Commands.CRC16Encap, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Encapsulation.CRC16Encap, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultiCmd, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Encapsulation.MultiCmd, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultiInstance, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Encapsulation.MultiInstance, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultiInstanceValue, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceValue, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultiInstanceVelueEndpoint, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceVelueEndpoint, RenriLia.Zwave",

            ["RenriLia.Zwave.Commands.Association, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Association, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.AssociationInfo, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Settings.AssociationInfo, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.AssociationGroupInfo, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Settings.AssociationGroupInfo, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.NodeItem, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Settings.NodeItem, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.AssociationGroupInformation, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.AssociationGroupInformation, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Configuration, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Configuration, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ParamValues, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Settings.ParamValues, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ManufacturerSpecific, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.ManufacturerSpecific, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.ManufacturerSpecificData, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Settings.ManufacturerSpecificData, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.MultiChannelAssociation, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.MultiChannelAssociation, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.Version, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.Version, RenriLia.Zwave",
            ["RenriLia.Zwave.Commands.WakeUp, RenriLia.Zwave"] = "RenriLia.Zwave.Commands.Management.WakeUp, RenriLia.Zwave",
            ["RenriLia.Zwave.Common.CommandClassNode, RenriLia.Zwave"] = "RenriLia.Zwave.Common.CommandClassInternal, RenriLia.Zwave",

            // DSC security renames.
            ["RenriLia.DSC.DSCSerial, RenriLia.DSC"] = "RenriLia.DSC.DSC, RenriLia.DSC",
            ["RenriLia.DSC.Devices.AlarmPartition, RenriLia.DSC"] = "RenriLia.DSC.Partition, RenriLia.DSC",
            ["RenriLia.DSC.Devices.AlarmZone, RenriLia.DSC"] = "RenriLia.DSC.Zone, RenriLia.DSC",

            // DSC enum rename.
            ["RenriLia.DSC.Common.DSCHardwareInterfacesEnum, RenriLia.DSC"] = "RenriLia.DSC.Common.InterfaceTypes, RenriLia.DSC",

            // Paradox namespace consolidation (.Devices -> root).
            ["RenriLia.Paradox.Devices.Partition, RenriLia.Paradox"] = "RenriLia.Paradox.Partition, RenriLia.Paradox",
            ["RenriLia.Paradox.Devices.Zone, RenriLia.Paradox"] = "RenriLia.Paradox.Zone, RenriLia.Paradox",

            // HUE renames.
            ["RenriLia.HUE.HUEGroup, RenriLia.HUE"] = "RenriLia.HUE.Group, RenriLia.HUE",
            ["RenriLia.HUE.Lights.ColorTemeratureLight, RenriLia.HUE"] = "RenriLia.HUE.Lights.ColorTemperatureLight, RenriLia.HUE",

            // Alexa renames (appliances and scenes -> endpoints).
            ["NORSAVANAlexa.Appliances, NORSAVANAlexa"] = "NORSAVANAlexa.Endpoints, NORSAVANAlexa",
            ["NORSAVANAlexa.Appliance, NORSAVANAlexa"] = "NORSAVANAlexa.Endpoint, NORSAVANAlexa",
            ["NORSAVANAlexa.Scene, NORSAVANAlexa"] = "NORSAVANAlexa.Endpoint, NORSAVANAlexa",

            // General SystemNode -> General.
            ["NORSAVANGeneral.SystemNode, NORSAVANGeneral"] = "NORSAVANGeneral.General, NORSAVANGeneral",

            // Graphics types previously borrowed from System.Drawing.
            ["System.Drawing.Color, System.Drawing"] = "MelviLix.Drawing.Color, MelviLix",
            ["System.Drawing.Size, System.Drawing"] = "MelviLix.Drawing.Size, MelviLix",
            ["System.Drawing.Point, System.Drawing"] = "MelviLix.Drawing.Point, MelviLix",

            // MQTT enum renamed off MQTTnet to our own.
            ["MQTTnet.Formatter.MqttProtocolVersion, MQTTnet"] = "RenriLia.MQTT.Common.MQTTVersionEnum, RenriLia.MQTT",

            // EIB renames.
            ["RenriLia.EIB.Common.KNXConnectionType, RenriLia.EIB"] = "RenriLia.EIB.Common.ConnectionTypes, RenriLia.EIB",
            ["RenriLia.EIB.Settings.KNXServerSetting, RenriLia.EIB"] = "RenriLia.EIB.Settings.RemoteProgramming, RenriLia.EIB",

            // GC100 model extraction.
            ["RenriLia.GC100.Helpers.ACIRCommand, RenriLia.GC100"] = "RenriLia.GC100.Common.ACIRCommand, RenriLia.GC100",

            // Computer power property mode renamed to PowerOffMode.
            ["RenriLia.Computer.PowerPropertyMode, RenriLia.Computer"] = "RenriLia.Computer.Common.PowerOffMode, RenriLia.Computer",

            // Data and reference types relocated within MelviLix.
            ["MelviLix.Data.NodeHost, MelviLix"] = "MelviLix.Node.Common.NodeHost, MelviLix",
            ["MelviLix.Data.FunctionData, MelviLix"] = "MelviLix.Node.Attributes.NodeFunctionData, MelviLix",
            ["MelviLix.Data.SettingData, MelviLix"] = "MelviLix.Node.Attributes.NodeSettingData, MelviLix",
            ["MelviLix.Data.ValueData, MelviLix"] = "MelviLix.Node.Attributes.NodeValueData, MelviLix",
            ["MelviLix.References.ReferenceBase, MelviLix"] = "MelviLix.References.Common.ReferenceBase, MelviLix",

            // Tasks interfaces replaced by concrete types.
            ["RenriLia.Tasks.Common.ITaskCommand, RenriLia.Tasks"] = "RenriLia.Tasks.Common.TaskCommandBase, RenriLia.Tasks",
            ["RenriLia.Tasks.Common.ITaskCommandHolder, RenriLia.Tasks"] = "RenriLia.Tasks.Common.TaskCommandHolderBase, RenriLia.Tasks",
            ["RenriLia.Tasks.Common.Schedule.IScheduleCommand, RenriLia.Tasks"] = "RenriLia.Tasks.Common.Schedule.ScheduleCommandBase, RenriLia.Tasks",
            ["RenriLia.Tasks.TaskTriggers.ITaskTrigger, RenriLia.Tasks"] = "RenriLia.Tasks.TaskTriggers.IfTrigger, RenriLia.Tasks",

            // Theme enum rename.
            ["NORSAVANTheme.Controls.PercentBarType, NORSAVANTheme"] = "NORSAVANTheme.Common.Enums.BarType, NORSAVANTheme",

            // NORSAVANConnect client data moved into MelviLix.
            ["NORSAVANConnect.Data.ConnectionProfile, NORSAVANConnect"] = "MelviLix.Client.Data.ConnectionProfile, MelviLix",
            ["NORSAVANConnect.Data.ConnectionPanelSettings, NORSAVANConnect"] = "MelviLix.Client.Data.ConnectionPanelSettings, MelviLix",

            // BACnet Common flattening: Devices subfolder removed, IP and MSTP classes merged.
            ["RenriLia.BACnet.Devices.BACnetIPDevice, RenriLia.BACnet"] = "RenriLia.BACnet.Common.BACnetDevice, RenriLia.BACnet",
            ["RenriLia.BACnet.Devices.BACnetMSTPDevice, RenriLia.BACnet"] = "RenriLia.BACnet.Common.BACnetDevice, RenriLia.BACnet",

            // MQTT, Http and Basic value parsers moved to the shared Tasks parsers.
            ["RenriLia.MQTT.Values.Boolean, RenriLia.MQTT"] = "RenriLia.Tasks.Parsers.Boolean, RenriLia.Tasks",
            ["RenriLia.MQTT.Values.Double, RenriLia.MQTT"] = "RenriLia.Tasks.Parsers.Double, RenriLia.Tasks",
            ["RenriLia.MQTT.Values.Integer, RenriLia.MQTT"] = "RenriLia.Tasks.Parsers.Integer, RenriLia.Tasks",
            ["RenriLia.MQTT.Values.String, RenriLia.MQTT"] = "RenriLia.Tasks.Parsers.String, RenriLia.Tasks",
            ["RenriLia.MQTT.Common.ReceiverBase, RenriLia.MQTT"] = "RenriLia.Tasks.Common.ReceiverBase, RenriLia.Tasks",

            ["RenriLia.Http.Values.Boolean, RenriLia.Http"] = "RenriLia.Tasks.Parsers.Boolean, RenriLia.Tasks",
            ["RenriLia.Http.Values.Double, RenriLia.Http"] = "RenriLia.Tasks.Parsers.Double, RenriLia.Tasks",
            ["RenriLia.Http.Values.Integer, RenriLia.Http"] = "RenriLia.Tasks.Parsers.Integer, RenriLia.Tasks",
            ["RenriLia.Http.Values.String, RenriLia.Http"] = "RenriLia.Tasks.Parsers.String, RenriLia.Tasks",
            ["RenriLia.Http.Common.ReceiverBase, RenriLia.Http"] = "RenriLia.Tasks.Common.ReceiverBase, RenriLia.Tasks",

            ["RenriLia.Basic.Values.Boolean, RenriLia.Basic"] = "RenriLia.Tasks.Parsers.Boolean, RenriLia.Tasks",
            ["RenriLia.Basic.Values.Double, RenriLia.Basic"] = "RenriLia.Tasks.Parsers.Double, RenriLia.Tasks",
            ["RenriLia.Basic.Values.Integer, RenriLia.Basic"] = "RenriLia.Tasks.Parsers.Integer, RenriLia.Tasks",
            ["RenriLia.Basic.Values.String, RenriLia.Basic"] = "RenriLia.Tasks.Parsers.String, RenriLia.Tasks",
            ["RenriLia.Basic.Common.ReceiverBase, RenriLia.Basic"] = "RenriLia.Tasks.Common.ReceiverBase, RenriLia.Tasks",

            // Cloud data moved into BrideRia.
            ["MelviLix.Data.License2, MelviLix"] = "BrideRia.Data.License2, BrideRia",
            ["MelviLix.Data.License2Status, MelviLix"] = "BrideRia.Data.License2Status, BrideRia",
            ["MelviLix.Cloud.Weather.WeatherData, MelviLix"] = "BrideRia.Data.Weather.WeatherData, BrideRia",
            ["MelviLix.Cloud.Weather.WeatherForecast, MelviLix"] = "BrideRia.Data.Weather.WeatherForecast, BrideRia",
            ["MelviLix.Cloud.Weather.WeatherUnit, MelviLix"] = "BrideRia.Data.Weather.WeatherUnit, BrideRia",
        };
    }
}

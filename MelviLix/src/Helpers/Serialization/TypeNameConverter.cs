/*
 * Maps type names read from serialized data onto types that resolve in the running program, so
 * stored objects still bind when a name no longer matches a loadable type. BindToType first strips
 * the public key token from non-system assembly names and from generic list names. It then handles
 * a few drawing and protocol types directly and otherwise asks the runtime for the name as given.
 * If that yields nothing, it walks a long ordered chain of old-to-new name pairs through
 * ChangeNameSpace and keeps the first hit. A name nothing resolves is appended to ErrorReport and
 * bound to object, so one instance collects every failure across all its calls.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Helpers.Serialization
{
    /// <summary>
    /// Set as a formatter's binder; the formatter calls BindToType with the assembly and type names
    /// it reads from the stream.
    /// </summary>
    public class TypeNameConverter : SerializationBinder
    {
        /// <summary>
        /// Starts empty and only grows: a header is added on the first failure, then one line per
        /// unresolved name, repeated if the same name fails again; nothing in this class clears it,
        /// so reusing one instance carries earlier entries forward.
        /// </summary>
        public string ErrorReport { get; set; }
        public TypeNameConverter()
        {
            // Empty rather than null, so the first-failure check in BindToType compares cleanly
            // and later appends need no null check.
            ErrorReport = "";
        }

        /// <summary>
        /// Binds to a type using the assemblyname of the type being
        /// deserialized and the type name. This one is a bit more clever
        /// </summary>
        /// <param name="assemblyName">Full assembly name with signme, culture, and public key.</param>
        /// <param name="typeName">Full name of the type, including namespace</param>
        /// <returns>A Type instance</returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only assembly names that carry a key token and do not begin with System are
            // rewritten; any other name passes through untouched.
            if (assemblyName.Contains(", PublicKeyToken") && !assemblyName.StartsWith("System"))
            {
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(", PublicKeyToken", StringComparison.Ordinal));

                // orgName is a working copy: for a generic list it ends as the element's qualified
                // name without its key, and for any other name it stays the plain type name.
                var orgName = typeName;
                if (orgName.StartsWith("System.Collections.Generic.List`1[["))
                {
                    orgName = orgName.Replace("System.Collections.Generic.List`1[[", "");
                    orgName = orgName.Replace("]]", "");
                }

                if (orgName.Contains(", PublicKeyToken"))
                {
                    orgName = orgName.Substring(0, orgName.IndexOf(", PublicKeyToken", StringComparison.Ordinal));
                }

                if (typeName.Contains("System.Collections.Generic.List`1[[" + orgName))
                {
                    typeName = "System.Collections.Generic.List`1[[" + orgName + "]]";
                }
            }

            // Stays null until a branch sets it; each later fallback runs only while it is still
            // null, so the first match wins and the order of the pairs below matters.
            Type type = null;
            // Drawing structures bind to the program's own Color, Size and Point types; the F
            // checks keep SizeF and PointF, whose names contain Size and Point, out of these
            // branches so they take the direct lookup in the final else.
            if (typeName.Contains("System.Drawing.Color"))
            {
                // If the name contains this text but is neither exactly the type nor a list of it,
                // ChangeNameSpace returns null and the direct lookup is skipped, leaving only the
                // fallback chain.
                type = ChangeNameSpace("System.Drawing.Color", typeName, "MelviLix.Drawing.Color", "MelviLix");
            }
            else if (typeName.Contains("System.Drawing.Size") && !typeName.Contains("System.Drawing.SizeF"))
            {
                type = ChangeNameSpace("System.Drawing.Size", typeName, "MelviLix.Drawing.Size", "MelviLix");
            }
            else if (typeName.Contains("System.Drawing.Point") && !typeName.Contains("System.Drawing.PointF"))
            {
                type = ChangeNameSpace("System.Drawing.Point", typeName, "MelviLix.Drawing.Point", "MelviLix");
            }
            else if (typeName.Contains("MQTTnet.Formatter.MqttProtocolVersion"))
            {
                // Any name containing the protocol version enum, whatever its form, binds to this
                // one enum type.
                type = Type.GetType("RenriLia.MQTT.Common.MQTTVersionEnum, RenriLia.MQTT");
            }
            else
            {
                // The ordinary path uses the name as sent plus the possibly shortened assembly
                // name; Type.GetType returns null when the type cannot be found, which hands
                // control to the fallbacks.
                type = Type.GetType(typeName + ", " + assemblyName);
            }
            // Each block from here pairs an old full name with its replacement; ChangeNameSpace
            // matches only the exact name or a list of it, so a block never fires on a name that
            // merely begins with its filter.
            if (type == null)
            {
                type = ChangeNameSpace("NORSAVANAlexa.Appliances", typeName, "NORSAVANAlexa.Endpoints", "NORSAVANAlexa");
            }
            if (type == null)
            {
                // The singular old namespace is tried after the plural one; because matches are
                // exact, a given name can satisfy only one of them.
                type = ChangeNameSpace("NORSAVANAlexa.Appliance", typeName, "NORSAVANAlexa.Endpoint", "NORSAVANAlexa");
            }
            if (type == null)
            {
                // A second old name maps to the same target as above, so data of either kind binds
                // to one type.
                type = ChangeNameSpace("NORSAVANAlexa.Scene", typeName, "NORSAVANAlexa.Endpoint", "NORSAVANAlexa");
            }

            if (type == null)
            {
                type = ChangeNameSpace("NORSAVANGeneral.SystemNode", typeName, "NORSAVANGeneral.General", "NORSAVANGeneral");
            }

            if (type == null)
            {
                // This group maps command classes into the Application sub-namespace.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Basic", typeName, "RenriLia.Zwave.Commands.Application.Basic", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Battery", typeName, "RenriLia.Zwave.Commands.Application.Battery", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.CentralScene", typeName, "RenriLia.Zwave.Commands.Application.CentralScene", "RenriLia.Zwave");
            }
            if (type == null)
            {
                // A plus sign names a nested type, so here a top-level old type is mapped into a
                // type nested inside its new containing class.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.KeyAttributes", typeName, "RenriLia.Zwave.Commands.Application.CentralScene+KeyAttributes", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Clock", typeName, "RenriLia.Zwave.Commands.Application.Clock", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ColorSwitch", typeName, "RenriLia.Zwave.Commands.Application.ColorSwitch", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ColorSwitch+ColorId", typeName, "RenriLia.Zwave.Commands.Application.ColorSwitch+ColorId", "RenriLia.Zwave");
            }
            if (type == null)
            {
                // Both the nested and the top-level old spelling of this name are listed, since
                // only exact names match.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ColorId", typeName, "RenriLia.Zwave.Commands.Application.ColorSwitch+ColorId", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Meter", typeName, "RenriLia.Zwave.Commands.Application.Meter", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MeterType", typeName, "RenriLia.Zwave.Commands.Application.Meter+MeterTypes", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultilevelSwitch", typeName, "RenriLia.Zwave.Commands.Application.MultilevelSwitch", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Notification", typeName, "RenriLia.Zwave.Commands.Application.Notification", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.NotificationType", typeName, "RenriLia.Zwave.Commands.Application.Notification+NotificationTypes", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Protection", typeName, "RenriLia.Zwave.Commands.Application.Protection", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SceneActivation", typeName, "RenriLia.Zwave.Commands.Application.SceneActivation", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SensorAlarm", typeName, "RenriLia.Zwave.Commands.Application.SensorAlarm", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SenzorAlarmSensorType", typeName, "RenriLia.Zwave.Commands.Application.SensorAlarm+SenzorAlarmSensorTypes", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SensorBinary", typeName, "RenriLia.Zwave.Commands.Application.SensorBinary", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SensorMultilevel", typeName, "RenriLia.Zwave.Commands.Application.SensorMultilevel", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SensorType", typeName, "RenriLia.Zwave.Commands.Application.SensorMultilevel+SensorTypes", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Switch", typeName, "RenriLia.Zwave.Commands.Application.Switch", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ThermostatSetpoint", typeName, "RenriLia.Zwave.Commands.Application.ThermostatSetpoint", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.SetpointType", typeName, "RenriLia.Zwave.Commands.Application.ThermostatSetpoint+SetpointTypes", "RenriLia.Zwave");
            }

            if (type == null)
            {
                // This group maps command classes into the Encapsulation sub-namespace, with the
                // value types one level deeper under Settings.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.CRC16Encap", typeName, "RenriLia.Zwave.Commands.Encapsulation.CRC16Encap", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultiCmd", typeName, "RenriLia.Zwave.Commands.Encapsulation.MultiCmd", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultiInstance", typeName, "RenriLia.Zwave.Commands.Encapsulation.MultiInstance", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultiInstanceValue", typeName, "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceValue", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultiInstanceVelueEndpoint", typeName, "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceVelueEndpoint", "RenriLia.Zwave");
            }

            if (type == null)
            {
                // This group maps into the Management sub-namespace; data holder types go under
                // Settings while command classes stay directly in Management.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Association", typeName, "RenriLia.Zwave.Commands.Management.Association", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.AssociationInfo", typeName, "RenriLia.Zwave.Commands.Management.Settings.AssociationInfo", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.AssociationGroupInfo", typeName, "RenriLia.Zwave.Commands.Management.Settings.AssociationGroupInfo", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.NodeItem", typeName, "RenriLia.Zwave.Commands.Management.Settings.NodeItem", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.AssociationGroupInformation", typeName, "RenriLia.Zwave.Commands.Management.AssociationGroupInformation", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Configuration", typeName, "RenriLia.Zwave.Commands.Management.Configuration", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ParamValues", typeName, "RenriLia.Zwave.Commands.Management.Settings.ParamValues", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ManufacturerSpecific", typeName, "RenriLia.Zwave.Commands.Management.ManufacturerSpecific", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.ManufacturerSpecificData", typeName, "RenriLia.Zwave.Commands.Management.Settings.ManufacturerSpecificData", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.MultiChannelAssociation", typeName, "RenriLia.Zwave.Commands.Management.MultiChannelAssociation", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Version", typeName, "RenriLia.Zwave.Commands.Management.Version", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.WakeUp", typeName, "RenriLia.Zwave.Commands.Management.WakeUp", "RenriLia.Zwave");
            }

            if (type == null)
            {
                // A class is mapped to a differently named class within the same namespace and
                // assembly.
                type = ChangeNameSpace("RenriLia.Zwave.Common.CommandClassNode", typeName, "RenriLia.Zwave.Common.CommandClassInternal", "RenriLia.Zwave");
            }

            if (type == null)
            {
                // These two targets are also reachable from the top-level names above; this pair
                // covers names already under Encapsulation but without Settings.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Encapsulation.MultiInstanceValue", typeName, "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceValue", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Encapsulation.MultiInstanceVelueEndpoint", typeName, "RenriLia.Zwave.Commands.Encapsulation.Settings.MultiInstanceVelueEndpoint", "RenriLia.Zwave");
            }

            if (type == null)
            {
                // Maps an old nested name to a differently named nested type inside the same
                // class.
                type = ChangeNameSpace("RenriLia.Zwave.Commands.Application.SensorAlarm+SenzorAlarmSensorType", typeName, "RenriLia.Zwave.Commands.Application.SensorAlarm+SenzorAlarmSensorTypes", "RenriLia.Zwave");
            }




            if (type == null)
            {
                // Enum and helper names in other assemblies: old and new types sit in the same
                // assembly, only the name or namespace differs.
                type = ChangeNameSpace("RenriLia.Computer.PowerPropertyMode", typeName, "RenriLia.Computer.Common.PowerOffMode", "RenriLia.Computer");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.DSC.Common.DSCHardwareInterfacesEnum", typeName, "RenriLia.DSC.Common.InterfaceTypes", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.EIB.Common.KNXConnectionType", typeName, "RenriLia.EIB.Common.ConnectionTypes", "RenriLia.EIB");
            }


            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.GC100.Helpers.ACIRCommand", typeName, "RenriLia.GC100.Common.ACIRCommand", "RenriLia.GC100");
            }

            if (type == null)
            {
                // The program's own data types bind to node-related namespaces of the same
                // assembly.
                type = ChangeNameSpace("MelviLix.Data.NodeHost", typeName, "MelviLix.Node.Common.NodeHost", "MelviLix");
            }
            if (type == null)
            {
                type = ChangeNameSpace("MelviLix.Data.FunctionData", typeName, "MelviLix.Node.Attributes.NodeFunctionData", "MelviLix");
            }
            if (type == null)
            {
                type = ChangeNameSpace("MelviLix.Data.SettingData", typeName, "MelviLix.Node.Attributes.NodeSettingData", "MelviLix");
            }
            if (type == null)
            {
                type = ChangeNameSpace("MelviLix.Data.ValueData", typeName, "MelviLix.Node.Attributes.NodeValueData", "MelviLix");
            }


            if (type == null)
            {
                type = ChangeNameSpace("MelviLix.References.ReferenceBase", typeName, "MelviLix.References.Common.ReferenceBase", "MelviLix");
            }


            if (type == null)
            {
                // Interface names bind to base classes here, so a stored interface name resolves
                // to a concrete type.
                type = ChangeNameSpace("RenriLia.Tasks.Common.ITaskCommand", typeName, "RenriLia.Tasks.Common.TaskCommandBase", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Tasks.Common.ITaskCommandHolder", typeName, "RenriLia.Tasks.Common.TaskCommandHolderBase", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Tasks.Common.Schedule.IScheduleCommand", typeName, "RenriLia.Tasks.Common.Schedule.ScheduleCommandBase", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // The trigger interface name binds to one specific trigger class.
                type = ChangeNameSpace("RenriLia.Tasks.TaskTriggers.ITaskTrigger", typeName, "RenriLia.Tasks.TaskTriggers.IfTrigger", "RenriLia.Tasks");
            }

            if (type == null)
            {
                // These two data types bind to types in a different assembly; passing the new
                // assembly name makes the lookup search there.
                type = ChangeNameSpace("NORSAVANConnect.Data.ConnectionProfile", typeName, "MelviLix.Client.Data.ConnectionProfile", "MelviLix");
            }
            if (type == null)
            {
                type = ChangeNameSpace("NORSAVANConnect.Data.ConnectionPanelSettings", typeName, "MelviLix.Client.Data.ConnectionPanelSettings", "MelviLix");
            }

            if (type == null)
            {
                // Two device class names, this one and the next, both bind to one common device
                // type.
                type = ChangeNameSpace("RenriLia.BACnet.Devices.BACnetIPDevice", typeName, "RenriLia.BACnet.Common.BACnetDevice", "RenriLia.BACnet");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.BACnet.Devices.BACnetMSTPDevice", typeName, "RenriLia.BACnet.Common.BACnetDevice", "RenriLia.BACnet");
            }


            if (type == null)
            {
                // Value classes from three separate namespaces in this and the next two groups all
                // bind to the same four parsers and one receiver base, so Boolean, Double, Integer
                // and String each have three source names.
                type = ChangeNameSpace("RenriLia.MQTT.Values.Boolean", typeName, "RenriLia.Tasks.Parsers.Boolean", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.MQTT.Values.Double", typeName, "RenriLia.Tasks.Parsers.Double", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.MQTT.Values.Integer", typeName, "RenriLia.Tasks.Parsers.Integer", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.MQTT.Values.String", typeName, "RenriLia.Tasks.Parsers.String", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.MQTT.Common.ReceiverBase", typeName, "RenriLia.Tasks.Common.ReceiverBase", "RenriLia.Tasks");
            }

            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Http.Values.Boolean", typeName, "RenriLia.Tasks.Parsers.Boolean", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Http.Values.Double", typeName, "RenriLia.Tasks.Parsers.Double", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Http.Values.Integer", typeName, "RenriLia.Tasks.Parsers.Integer", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Http.Values.String", typeName, "RenriLia.Tasks.Parsers.String", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Http.Common.ReceiverBase", typeName, "RenriLia.Tasks.Common.ReceiverBase", "RenriLia.Tasks");
            }

            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Basic.Values.Boolean", typeName, "RenriLia.Tasks.Parsers.Boolean", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Basic.Values.Double", typeName, "RenriLia.Tasks.Parsers.Double", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Basic.Values.Integer", typeName, "RenriLia.Tasks.Parsers.Integer", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Basic.Values.String", typeName, "RenriLia.Tasks.Parsers.String", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = ChangeNameSpace("RenriLia.Basic.Common.ReceiverBase", typeName, "RenriLia.Tasks.Common.ReceiverBase", "RenriLia.Tasks");
            }



            // Reached only when the direct lookup and every fallback pair failed.
            if (type == null)
            {
                // The header is written once, on the first failure seen by this instance.
                if (ErrorReport == "")
                {
                    ErrorReport = "Error deserializing types: \n";
                }
                // One newline-terminated line per failed name, so the report can be split into
                // names.
                ErrorReport = ErrorReport + typeName + "\n";
                Console.WriteLine("Error deserializing type: " + typeName);
                // Returns object rather than null; the failure is recorded here and written to the
                // console, not thrown.
                return typeof(object);
            }
            return type;
        }

        /// <summary>
        /// Rewrites one old type name, plain or as the element of a generic list, to the new name
        /// in the given assembly, and returns null when oldTypeName is neither form of filter; the
        /// assembly is named by its simple name only, with no version, culture or key.
        /// </summary>
        private Type ChangeNameSpace(string filter, string oldTypeName, string newTypeName, string newAssemblyName)
        {
            // The trailing comma requires the element name to end right after filter, so filter
            // A.B does not match a list of A.BC or of A.B+C.
            if (oldTypeName.Contains("System.Collections.Generic.List`1[[" + filter + ","))
            {
                // Builds a list of the new element type, e.g. List`1[[A.Old, Lib, …]] becomes
                // List`1[[A.New, NewLib]]; only the element's name and assembly change.
                return Type.GetType("System.Collections.Generic.List`1[[" + newTypeName + ", " + newAssemblyName + "]]");
            }
            else if (oldTypeName == filter)
            {
                // A plain name matches only when it equals filter exactly, with nothing before or
                // after it.
                return Type.GetType(newTypeName + ", " + newAssemblyName);
            }

            // Null tells BindToType to try the next pair in its chain.
            return null;
        }
    }

}

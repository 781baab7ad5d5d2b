/*
 * Refers to a named function on another node, and counts as empty unless both the node name and
 * FunctionName are set. ExecuteFunction calls the function synchronously and returns its result.
 * ExecuteFunctionNewThread runs it on the thread pool without returning anything. Both write
 * failures to the host's server log instead of throwing. GetFunctionParameters adapts a caller's
 * arguments to the target's declared parameter types, filling gaps and converting mismatches, so
 * its output can be passed on to ExecuteFunction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using MelviLix.Node.Object;
using MelviLix.Object.Attributes;
using MelviLix.References.Common;

namespace MelviLix.References
{
    [Serializable]
    [MelviLix.Object.Attributes.Editor("Tasks.TypeEditors.FunctionReferenceEditor")]
    public class FunctionReference : ReferenceBase
    {
        private string _functionName;

        public FunctionReference()
        {
            FunctionName = string.Empty;
        }

        public FunctionReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            if (!Error) return ObjectName + "." + FunctionName;
            return "[Error]" + ObjectName + "." + FunctionName;
        }

        [SettingInfo]
        public string FunctionName
        {
            get { return _functionName; }
            set
            {
                _functionName = value;
                OnPropertyChanged("FunctionName");
            }
        }

        public override bool IsEmpty()
        {
            return string.IsNullOrEmpty(ObjectName) || string.IsNullOrEmpty(FunctionName);
        }

        /// <summary>
        /// Returns null in three cases: the target is unresolved, the call throws (the exception is
        /// logged), or a ThreadAbortException occurs (it is ignored).
        /// </summary>
        public object ExecuteFunction(List<object> parameters)
        {
            if (ReferencedHost == null) return null;
            try
            {
                object[] parameter;
                if (parameters != null)
                {
                    parameter = new object[parameters.Count];
                    for (var i = 0; i < parameters.Count; i++)
                        parameter[i] = parameters[i];
                }
                else
                {
                    // A null list becomes an empty array rather than a null argument.
                    parameter = Array.Empty<object>();
                }

                return ReferencedHost.CallFunction(FunctionName, parameter);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                Host.Server.LogDeviceMessage(Log.Common.MessageType.Error, "MelviLix", Host.Path, "[ErrorRunning] " + ObjectName + "." + FunctionName + ". " + e, null);
            }

            return null;
        }

        public void ExecuteFunctionNewThread()
        {
            // The caller does not wait for this task and gets no result. Unlike ExecuteFunction,
            // this passes null as the argument array.
            Task.Run(() =>
            {
                try
                {
                    ReferencedHost?.CallFunction(FunctionName, null);
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    Host.Server.LogDeviceMessage(Log.Common.MessageType.Error, "MelviLix", Host.Path, "[ErrorRunning] " + ObjectName + "." + FunctionName + ". " + e, null);
                }
            });
        }

        /// <summary>
        /// Changes the given list in place and returns that same list whenever one was supplied.
        /// </summary>
        public List<object> GetFunctionParameters(List<object> parameters)
        {
            try
            {
                // If the target is unresolved, the input is returned untouched, which may be null.
                if (ReferencedHost == null) return parameters;
                var types = ReferencedHost.GetFunctionParameters(FunctionName);

                // No declared parameters means any supplied values are dropped.
                if (types == null)
                {
                    //we have no parameters but are supplied some
                    return new List<object>();
                }

                if (parameters == null) parameters = new List<object>();

                for (var i = 0; i < types.Length; i++)
                {
                    // If a declared type name cannot be loaded, processing stops and the list is
                    // returned as converted so far.
                    var t = Type.GetType(types[i].Type);
                    if (t == null) return parameters;

                    if (i >= parameters.Count)
                    {
                        //add missing parameters
                        var value = t == typeof(string) ? "" : Activator.CreateInstance(t);
                        // Missing trailing arguments become "" for strings, or otherwise the
                        // type's parameterless instance, for example 0 for int.
                        parameters.Add(value);
                    }
                    else
                    {
                        var paramType = parameters[i].GetType();
                        if (paramType != t)
                        {
                            //try convert by type convert
                            var converter = TypeDescriptor.GetConverter(t);
                            if (converter.CanConvertFrom(paramType))
                            {
                                parameters[i] = converter.ConvertFrom(parameters[i]);
                            }
                            else
                            {
                                // try convert from object name
                                if (parameters[i] is string objectName && typeof(ReferenceBase).IsAssignableFrom(t))
                                {
                                    // A string given for a ReferenceBase-derived parameter becomes
                                    // a new reference of that type whose ObjectName is the string.
                                    ReferenceBase newReference =
                                        (ReferenceBase)Activator.CreateInstance(t);
                                    newReference.ObjectName = objectName;
                                    parameters[i] = newReference;
                                }
                                else
                                {
                                    //default
                                    var value = t == typeof(string) ? "" : Activator.CreateInstance(t);
                                    parameters[i] = value;
                                }
                            }
                        }
                    }
                }

                if (parameters != null)
                    foreach (var o in parameters)
                    {
                        // Host objects among the parameters are initialised with this reference's
                        // Host, so any names they hold are resolved from here.
                        if (o is HostObject ho) ho.Init(Host, null);
                    }
                else
                    parameters = new List<object>();
            }
            catch (Exception e)
            {
                Host?.Server?.LogDeviceMessage(Log.Common.MessageType.Error, "MelviLix", Host.Path, "[ErrorRunning] " + ObjectName + "." + FunctionName + ". " + e, null);
            }

            // After an exception the partly converted list is returned.
            return parameters;
        }

        //this function is for projects to support changing api
        public void ConvertNames()
        {
            // If the target's object does not implement the interface, FunctionName is left
            // unchanged.
            if (ReferencedHost?.NodeObject is Obsolete.IConvertFunctionName c)
                FunctionName = c.ConvertFuntionName(FunctionName);
        }
    }
}

/*
 * Refers to one value of another node: ObjectName picks the node and PropertyName the value, and
 * both must be set. OnInit resolves the node, lets the target's object translate old property
 * names, and loads the value's metadata into ValueData. Error is set if the node or the metadata
 * is missing. Value reads and writes through the target, SetValue coerces input to the current
 * value's runtime type, and ConvertValue rebuilds enum values using the current status table.
 * Start and stop also register with ValueData.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using MelviLix.Drivers.Exceptions;
using MelviLix.Node.Attributes;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using MelviLix.References.Common;
using MelviLix.ValueTypes;

namespace MelviLix.References
{
    [Serializable]
    [Editor("Tasks.TypeEditors.PropertySelectorTypeEditor")]
    public class ValueReference : ReferenceBase
    {
        private string _propertyName;
        private NodeValueData _valueData;
        /// <summary>
        /// Raised only by ObjectValueChanged, and only for a change to this reference's
        /// PropertyName.
        /// </summary>
        public event ObjectPropertyChangedDelegate PropertyChanged;

        public string Temp = "ValueReference";

        public ValueReference()
        {
        }

        public ValueReference(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();
            PropertyName = "";
        }

        public override string ToString()
        {
            if (Empty) return "[Empty]";

            if (!Error) return ObjectName + "." + PropertyName;
            return "[Error]" + ObjectName + "." + PropertyName;
        }

        [SettingInfo]
        public string PropertyName
        {
            get => _propertyName;
            set
            {
                _propertyName = value;
                // Value is announced because it is read by this name.
                OnPropertyChanged("Value");
                OnPropertyChanged("PropertyName");
            }
        }

        [SettingInfo(Hidden = true, ClientOnly = true)]
        public string PropertyTypeName => ValueData?.ValueType == null
            ? ValueData?.Type : Reflector.GetTypeString(Nullable.GetUnderlyingType(ValueData?.ValueType) ?? ValueData?.ValueType);

        [JsonIgnore]
        public Type PropertyType => ValueData?.ValueType ?? ValueData?.Value?.GetType() ?? null;

        [JsonIgnore]
        public object Value
        {
            get
            {
                // Any read failure, an unresolved target or an empty PropertyName all give null.
                try
                {
                    if (ReferencedHost != null && !string.IsNullOrEmpty(PropertyName))
                    {
                        return ReferencedHost.GetValue(PropertyName);
                    }
                }
                catch (Exception)
                {
                }

                return null;
            }
            set

            {
                try
                {
                    ReferencedHost?.SetValue(PropertyName, value);

                }
                catch (NotConnectedException e)
                {
                    // A missing connection reports only the exception's text. Other failures pass
                    // the exception itself to the host.
                    Host.Exception("[ErrorSettingValue] " + ObjectName + "." + PropertyName + ". " + e.Text, null);
                }
                catch (Exception e)
                {
                    Host.Exception("[ErrorSettingValue] " + ObjectName + "." + PropertyName + ".", e);
                }

                // The change is announced even when the write failed.
                OnPropertyChanged("Value");
            }
        }

        [JsonIgnore]
        public NodeValueData ValueData
        {
            get => _valueData;
            set
            {
                _valueData = value;
                OnPropertyChanged("PropertyTypeName");
                OnPropertyChanged("PropertyType");
                OnPropertyChanged("ValueData");
            }
        }

        public override bool IsEmpty()
        {
            return string.IsNullOrEmpty(ObjectName) || string.IsNullOrEmpty(PropertyName);
        }

        protected override void OnInit()
        {
            base.OnInit();
            if (Empty) return;

            if (ReferencedHost != null && !string.IsNullOrEmpty(PropertyName))
            {
                // Names are translated before the metadata lookup, so the lookup uses the current
                // name.
                ConvertNames();
                ValueData = ReferencedHost.GetValueData(PropertyName);
            }

            // Also set when PropertyName is empty at this point, because ValueData is then never
            // loaded.
            Error = ReferencedHost == null || ValueData == null;
        }

        protected override async Task OnStartAsync()
        {
            await base.OnStartAsync();
            ValueData?.RegisterUsage(this);
        }

        protected override async Task OnStopAsync()
        {
            await base.OnStopAsync();
            ValueData?.ClearUsage(this);
        }

        public void SetValue(object value)
        {
            if (Value is double)
            {
                Value = Convert.ToDouble(value);
            }
            else if (Value is int)
            {
                Value = Convert.ToInt32(value);
            }
            else if (Value is bool)
            {
                Value = Convert.ToBoolean(value);
            }
            else
            {
                Value = value;
            }
        }

        public void ObjectValueChanged(string path, string propertyName, object value)
        {
            if (PropertyChanged != null && propertyName == PropertyName)
            {
                PropertyChanged?.Invoke(path, propertyName, value);
            }
        }

        public object ConvertValue(object value)
        {
            // Example: with a current enum value, the int 3 becomes a new NORSAVANEnum with Mode 3
            // and the current StatusValues. If the current value is null, the input is returned
            // unchanged.
            if (PropertyType == typeof(NORSAVANEnum) && (value is NORSAVANEnum || value is int))
            {
                var propVal = this.Value;
                if (propVal == null)
                    return value;

                if (value is NORSAVANEnum be)
                {
                    value = new NORSAVANEnum()
                    {
                        StatusValues = ((NORSAVANEnum)propVal).StatusValues,
                        Mode = be.Mode
                    };
                }

                if (value is int v)
                {
                    value = new NORSAVANEnum()
                    {
                        StatusValues = ((NORSAVANEnum)propVal).StatusValues,
                        Mode = v
                    };
                }
            }

            return value;
        }

        public void ConvertNames()
        {
            if (ReferencedHost?.NodeObject is Obsolete.IConvertValueName c)
                PropertyName = c.ConvertValueName(PropertyName);
        }

        /// <summary>
        /// Each assignment raises its own change notifications, and ReferencedHost is cleared last.
        /// </summary>
        public void Clear()
        {
            this.ObjectName = "";
            this.PropertyName = "";
            this.ValueData = null;
            this.ReferencedHost = null;
        }
    }
}

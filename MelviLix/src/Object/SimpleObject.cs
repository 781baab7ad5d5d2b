/*
 * Lightweight base for value-like objects that are cloned through a byte-array round trip. They
 * are written to JSON as a SimpleType entry followed by every setting, nulls included, and read
 * back by exact setting name.
 */
using System;
using System.Linq;
using System.Text.Json;
using MelviLix.Helpers;
using MelviLix.Object.Namespace;

namespace MelviLix.Object
{
    [Serializable]
    public abstract class SimpleObject
    {
        public SimpleObject Clone()
        {
            return (SimpleObject)ByteArrayUtil.GetObjectClone(this);
        }

        public string SimpleType
        {
            get { return Reflector.GetTypeString(GetType()); }
        }

        public virtual void Serialize(Utf8JsonWriter obj, JsonSerializerOptions jsonSerializerOptions)
        {
            // The type string comes before the settings; unlike GenericObject, null values and
            // client-only settings are written too.
            obj.WriteString("SimpleType", SimpleType);
            var settings = Reflector.GetSettings(GetType());
            foreach (var setting in settings)
            {
                setting.Serialize(obj, setting.GetValue(this), jsonSerializerOptions);
            }
        }

        public virtual bool Deserialize(String propName, ref Utf8JsonReader item, JsonSerializerOptions jsonSerializerOptions)
        {
            // Unlike GenericObject, there is no OldSerName fallback and no ConvertSetting hook.
            var setting = Reflector.GetSettings(this.GetType()).FirstOrDefault(x => x.Name == propName);
            if (setting != null)
            {
                setting.Deserialize(ref item, jsonSerializerOptions, this);
                return true;
            }

            return false;
        }
    }
}

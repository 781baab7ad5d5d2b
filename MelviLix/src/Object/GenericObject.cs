/*
 * Base for configurable objects whose settings are the SettingInfoAttribute-marked properties
 * Reflector finds on the runtime type. Binary serialization writes every writable, non-client-only
 * setting by name. Binary deserialization buffers the entries in the constructor and applies them
 * in OnDeserialization, after the whole graph exists. JSON goes through Serialize and Deserialize,
 * which hand each setting to its SettingInfoInfo and let subclasses adjust incoming values in
 * ConvertSetting. Both constructors run OnCreate and then OnInitialize before any stored value is
 * applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;

namespace MelviLix.Object
{
    [Serializable]
    [MelviLix.Object.Attributes.Editor("General.TypeEditors.GenericObjectEditor")]
    public abstract class GenericObject : ISerializable, IDeserializationCallback
    {
#pragma warning disable SYSLIB0050, CA1051
        /// <summary>
        /// Holds the raw entries between the deserialization constructor and OnDeserialization; it
        /// is null outside that window and once the values are applied.
        /// </summary>
        private Dictionary<string, object> mSerializationInfo;
#pragma warning restore SYSLIB0050, CA1051

        [Browsable(false)]
        public string TypeString => Reflector.GetTypeString(GetType());

        protected GenericObject()
        {
            Initialize();
        }

        protected GenericObject(SerializationInfo info, StreamingContext context)
        {
            Initialize();

#pragma warning disable SYSLIB0050
            // Copies every entry by name so it can be matched to settings later, when the
            // deserialization callback runs after the graph is complete.
            mSerializationInfo = new Dictionary<string, object>(info.MemberCount);
#pragma warning restore SYSLIB0050
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                mSerializationInfo.Add(entry.Name, entry.Value);
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (var setting in Reflector.GetSettings(GetType()))
            {
                // Read-only and client-only settings are not written, so they never reach the
                // binary stream.
                if (!setting.CanWrite || setting.ClientOnly)
                {
                    continue;
                }

                info.AddValue(setting.Name, setting.GetValue(this));
            }
        }

        public virtual void OnDeserialization(object sender)
        {
            // Objects built by the normal constructor have no buffered data, so there is nothing
            // to apply.
            if (mSerializationInfo == null)
            {
                return;
            }

            foreach (var setting in Reflector.GetSettings(GetType()).Where(x => x.CanWrite))
            {
                try
                {
                    // Each value passes through ConvertSetting before assignment, and an exception
                    // drops only that one setting; the loop continues with the rest.
                    object value = SerCheck.GetValue2(this, mSerializationInfo, setting.Name, setting.ValueType, setting.OldSerName);
                    object value2 = ConvertSetting(setting.Name, value);
                    setting.SetValueViaPropertyInfo(this, value2);
                }
                catch (Exception)
                { }
            }

            // Releases the buffer so a second call does nothing.
            mSerializationInfo = null;
        }

        protected void Initialize()
        {
            OnCreate();
            OnInitialize();
        }

        protected virtual void OnCreate() { }

        protected virtual void OnInitialize() { }

        protected virtual object ConvertSetting(string name, object item)
        {
            return item;
        }

        [JsonIgnore]
        [Browsable(false)]
        public List<SettingInfoInfo> Settings
        {
            get { return Reflector.GetSettings(GetType()); }
        }

        public virtual GenericObject Clone()
        {
            return (GenericObject)ByteArrayUtil.GetObjectClone(this);
        }

        public static GenericObject CreateObject(Type type)
        {
            return (GenericObject)Reflector.CreateInstance(type);
        }

        public virtual void Serialize(Utf8JsonWriter obj, JsonSerializerOptions jsonSerializerOptions, NORSAVANSerializerContextEnum context)
        {
            foreach (var setting in Settings)
            {
                // Client-only settings are skipped only for the Db context. Null values are never
                // written, so on reading the property keeps whatever the constructor gave it.
                if (setting.ClientOnly && context == NORSAVANSerializerContextEnum.Db)
                {
                    continue;
                }

                var value = setting.GetValue(this);
                if (value != null)
                {
                    setting.Serialize(obj, value, jsonSerializerOptions);
                }
            }
        }

        public virtual bool Deserialize(String propName, ref Utf8JsonReader reader, JsonSerializerOptions jsonSerializerOptions)
        {
            // Matches current setting names first, then each semicolon-separated entry of
            // OldSerName, e.g. OldSerName "A;B" accepts "B"; SingleOrDefault throws if two
            // settings match.
            var setting = Settings.SingleOrDefault(x => x.Name == propName) ?? Settings.SingleOrDefault(x => IsOldSerializedName(x.OldSerName, propName));
            if (setting != null)
            {
                setting.Deserialize(ref reader, jsonSerializerOptions, this, ConvertSetting);
                // False means no setting matched and the reader was not advanced here.
                return true;
            }

            return false;
        }

        private static bool IsOldSerializedName(string oldSerName, string propName)
        {
            if (string.IsNullOrEmpty(oldSerName))
            { return false; }

            return oldSerName.Split(';').Any(x => x == propName);
        }
    }
}

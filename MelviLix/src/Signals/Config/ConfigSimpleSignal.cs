/*
 * Wraps any object as its type string and its JSON text, both marked with SettingInfo.
 */
using MelviLix.Helpers.Serialization;
using MelviLix.Object;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using Newtonsoft.Json;

namespace MelviLix.Signals.Config
{
    public class ConfigSimpleSignal : SimpleObject
    {
        [SettingInfo]
        public string? ObjectFullType { get; set; }
        [SettingInfo]
        public string? ObjectJson { get; set; }
        
        public ConfigSimpleSignal()
        {
        }

        /// <summary>
        /// obj must not be null, since GetType is called on it; serialization uses the Default
        /// context.
        /// </summary>
        public ConfigSimpleSignal(object obj)
        {
            ObjectFullType = Reflector.GetTypeString(obj.GetType());
            ObjectJson = NorsavanSerializer.Serialize(obj, NORSAVANSerializerContextEnum.Default);
        }
    }
}

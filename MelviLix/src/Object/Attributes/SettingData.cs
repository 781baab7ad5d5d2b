/*
 * Binds one setting description to a specific object and mirrors the property's current value in
 * Value. Writes go to the object first and are then read back, so Value reflects any change the
 * setter made; every step swallows exceptions.
 */
using System;
using System.Text.Json.Serialization;
using MelviLix.Object.Namespace;

namespace MelviLix.Object.Attributes
{
    public class SettingData : SettingInfoInfo
    {
        [NonSerialized]
        [JsonIgnore]
        private readonly object mObject;

        public SettingData()
        {
        }

        public SettingData(SettingInfoInfo car, object nodeObject)
        {
            try
            {
                mObject = nodeObject;
                Init(car);
                UpdateValueFromPropertyInfo();
                // An unset property is filled with a default from Reflector.CreateInstance, e.g.
                // an empty string for a string setting.
                if (Value == null)
                {
                    SetValue(Reflector.CreateInstance(ValueType));
                }
            }
            catch (Exception)
            {
            }
        }

        public object Value { get; set; }

        public void SetValue(object value)
        {
            try
            {
                // Null is ignored, so this method cannot clear a property.
                if (value != null)
                {
                    Value = value;
                    SetValueViaPropertyInfo(mObject, value);
                    UpdateValueFromPropertyInfo();
                }
            }
            catch (Exception)
            {
                UpdateValueFromPropertyInfo();
            }
        }

        public void UpdateValueFromPropertyInfo()
        {
            try
            {
                Value = GetValue(mObject);
            }
            catch (Exception)
            {
            }
        }
    }
}

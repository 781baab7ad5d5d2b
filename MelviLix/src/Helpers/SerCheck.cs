using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace MelviLix.Helpers.Serialization
{
    /// <summary>
    /// Reads binary-serialized entries that older files may lack or may hold with another type.
    /// </summary>
    public static class SerCheck
    {
        /// <summary>
        /// True when the entry exists and holds a value of the given type.
        /// </summary>
        public static bool HasValue(SerializationInfo info, string name, Type type)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                {
                    return entry.Value != null ? type.IsInstanceOfType(entry.Value) : type.IsAssignableFrom(entry.ObjectType);
                }
            }
            return false;
        }

        /// <summary>
        /// The entry converted to the type; the type's default when the entry is missing or does not convert.
        /// </summary>
        public static object GetValue(SerializationInfo info, string name, Type type)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                {
                    return ConvertSettings(entry.Value, type) ?? DefaultOf(type);
                }
            }
            return DefaultOf(type);
        }

        /// <summary>
        /// The stored value of a setting of obj (under its name or, in older files, its old name), converted
        /// to the setting's type. A setting the file lacks keeps obj's current value. Throws when the stored
        /// value does not convert, so the caller drops that one setting.
        /// </summary>
        public static object GetValue2(object obj, Dictionary<string, object> info, string name, Type valueType, string oldSerName)
        {
            if (!info.TryGetValue(name, out object value) && (string.IsNullOrEmpty(oldSerName) || !oldSerName.Split(';').Any(x => info.TryGetValue(x, out value))))
            {
                return obj.GetType().GetProperty(name)?.GetValue(obj);
            }
            if (value == null)
            {
                return null;
            }
            return ConvertSettings(value, valueType) ?? throw new InvalidCastException($"Setting {name}: {value.GetType()} does not convert to {valueType}.");
        }

        /// <summary>
        /// Converts a stored setting value to the setting's type: as it is when it already fits, else enums
        /// from their name or number, IConvertible values, then the type's TypeConverter. Null when it does not convert.
        /// </summary>
        public static object ConvertSettings(object value, Type type)
        {
            if (value == null || type == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                {
                    return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                }
                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                }
            }
            catch (Exception)
            {
                // does not convert
            }
            return null;
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}

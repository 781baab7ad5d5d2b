using System.Text.Json;

namespace MelviLix.Helpers.Serialization
{
    public static class NumericTypes
    {
        /// <summary>
        ///     All supported numeric value types
        /// </summary>
        public static Type[] NumericValueTypes =>
        [
            typeof(sbyte), typeof(short), typeof(int), typeof(long),
            typeof(byte), typeof(ushort), typeof(uint), typeof(ulong),
            typeof(float), typeof(double), typeof(decimal)
        ];

        /// <summary>
        ///     Integer types that can be resized
        /// </summary>
        public static Type[] IntegerNumberTypes =>
        [
            typeof(sbyte), typeof(short), typeof(int), typeof(long),
            typeof(byte), typeof(ushort), typeof(uint), typeof(ulong)
        ];

        /// <summary>
        ///     Floating point types that can be resized
        /// </summary>
        public static Type[] DoubleNumberTypes =>
        [
            typeof(float), typeof(double), typeof(decimal)
        ];

        public static object ReadNumber(ref Utf8JsonReader reader, Type? typ)
        {
            if (typ == null || typ == typeof(object))
                return reader.GetDouble();

            if (typ.IsEnum)
            {
                var underlyingType = Enum.GetUnderlyingType(typ);
                return Enum.ToObject(typ, ReadNumber(ref reader, underlyingType));
            }

            if (typ == typeof(byte)) return reader.GetByte();
            if (typ == typeof(sbyte)) return reader.GetSByte();
            if (typ == typeof(short)) return reader.GetInt16();
            if (typ == typeof(ushort)) return reader.GetUInt16();
            if (typ == typeof(int)) return reader.GetInt32();
            if (typ == typeof(uint)) return reader.GetUInt32();
            if (typ == typeof(long)) return reader.GetInt64();
            if (typ == typeof(ulong)) return reader.GetUInt64();
            if (typ == typeof(float)) return reader.GetSingle();
            if (typ == typeof(double)) return reader.GetDouble();
            if (typ == typeof(decimal)) return reader.GetDecimal();

            // For any other numeric type, determine whether the number is integral.
            var value = reader.GetDouble();
            if (Math.Abs(value - (int)value) < double.Epsilon)
                return (int)value; // treat as integer if value is a whole number
            return value;
        }
    }
}

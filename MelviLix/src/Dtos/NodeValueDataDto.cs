/*
 * Carries node values: a full record holding a value with its type, change time and display
 * settings such as texts, unit, range and enum descriptions, plus a lean struct with only name,
 * type and value.
 */
using MelviLix.Helpers.Serialization;
using MelviLix.ValueTypes;
using System;
using System.Collections.Generic;

namespace MelviLix.Dtos
{
    /// <summary>
    /// Record equality compares fields, so two instances with separate Descriptions lists count as
    /// different even when the lists hold the same items.
    /// </summary>
    public record NodeValueDataDto
    {
        string _Name;
        Type _ValueType;
        object _Value;
        DateTime _LastChange;
        string _Template;
        string _Image;
        string _TextTrue;
        string _TextFalse;
        string _Unit;
        double _MinValue;
        double _MaxValue;
        int _DecimalPlaces;
        List<EnumItem> _Descriptions;
        bool _UnitEdit;
        public string Name { get => _Name; set => _Name = value; }
        /// <summary>
        /// TypeToStringConverter, not the serializer's default handling, produces and reads the
        /// JSON form of ValueType.
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(Helpers.Serialization.Converters.TypeToStringConverter))]
        public Type ValueType { get => _ValueType; set => _ValueType = value; }
        public object Value { get => _Value; set => _Value = value; }
        public DateTime LastChange { get => _LastChange; set => _LastChange = value; }
        public string Template { get => _Template; set => _Template = value; }
        public string Image { get => _Image; set => _Image = value; }
        public string TextTrue { get => _TextTrue; set => _TextTrue = value; }
        public string TextFalse { get => _TextFalse; set => _TextFalse = value; }
        public string Unit { get => _Unit; set => _Unit = value; }
        public double MinValue { get => _MinValue; set => _MinValue = value; }
        public double MaxValue { get => _MaxValue; set => _MaxValue = value; }
        public int DecimalPlaces { get => _DecimalPlaces; set => _DecimalPlaces = value; }
        public List<EnumItem> Descriptions { get => _Descriptions; set => _Descriptions = value; }
        public bool UnitEdit { get => _UnitEdit; set => _UnitEdit = value; }

        /// <summary>
        /// Descriptions starts as an empty list, so callers can add items without a null check
        /// unless the setter later assigns null.
        /// </summary>
        public NodeValueDataDto()
        {
            this.Descriptions = new List<EnumItem>();
        }
    }

    /// <summary>
    /// Positional record struct, so it is copied on assignment and cannot itself be null.
    /// </summary>
    public record struct NodeValueDataServiceDto(string Name, Type ValueType, object Value);
}

/*
 * Builds the nested property-grid rows for a NodeValueData. GetProperties chooses which fields to
 * show from the Controls type-name string and wraps each one in a ValueDataPropertyDescriptor.
 * Each descriptor holds a snapshot of its value, writes edits back through UpdateValue, and
 * supplies custom editors that it loads by assembly-qualified name. The tab count given to each
 * row becomes leading tab characters in its display name. ConvertTo gives the collapsed row its
 * ToString text.
 */
using MelviLix.Node.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace MelviLix.Data.Converters
{
    class ValueDataConverter : ExpandableObjectConverter
    {
        private class ValueDataPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// Snapshot taken when the row is built. SetValue refreshes it together with the node
            /// data, so the grid reads back what was last written.
            /// </summary>
            private object mValue;
            private readonly NodeValueData mValueData;
            private readonly string mKey;
            private readonly int mTab;

            internal ValueDataPropertyDescriptor(NodeValueData nvi, object value, string key, int tab) : base(key, null)
            {
                mValueData = nvi;
                mValue = value;
                mKey = key;
                mTab = tab;
            }

            /// <summary>
            /// Follows the runtime type of the stored value, so a null value is typed as object.
            /// </summary>
            public override Type PropertyType
            {
                get { return mValue != null ? mValue.GetType() : typeof(object); }
            }

            public override void SetValue(object component, object value)
            {
                mValue = value;
                // Passes the row's key and the node's Name along with the value, so NodeValueData
                // decides which field the key updates.
                mValueData.UpdateValue(mKey, mValueData.Name, value);
            }

            public override object GetValue(object component)
            {
                return mValue;
            }

            /// <summary>
            /// When rows are sorted by display name, tab characters sort before letters, so a
            /// higher tab count places a row earlier. For example, Value (11 tabs) comes before
            /// Template (10), and DecimalPlaces (0) comes last.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    string tabs = "";
                    for (int idx = 0; idx < mTab; idx++)
                    {
                        tabs += "\t";
                    }

                    return tabs + mKey;
                }
            }

            public override string Description
            {
                get { return mValueData.Attribute.Description; }
            }

            public override bool IsReadOnly
            {
                // Only the Value row honours the attribute's ReadOnly flag. All other rows stay
                // editable.
                get { return mKey == "Value" ? mValueData.Attribute.ReadOnly : false; }
            }

            public override Type ComponentType
            {
                get { return null; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            /// <summary>
            /// Three keys get editors resolved by type name at run time, so those editor assemblies
            /// must be loadable. Type.GetType returns null otherwise, and Activator.CreateInstance
            /// then throws.
            /// </summary>
            public override object? GetEditor(Type? editorBaseType)
            {
                if (mKey == "Template")
                {
                    var type = Type.GetType("NORSAVANConfig.Editors.Theme.TypeEditors.ValueTemplateTypeEditor, NORSAVANConfig");
                    return Activator.CreateInstance(type);
                }
                else if (mKey == "Image")
                {
                    var type = Type.GetType("NORSAVANConfig.Editors.TypeEditors.ImagePathTypeEditor, NORSAVANConfig");
                    return Activator.CreateInstance(type);
                }
                else if (mKey == "Descriptions")
                {
                    var type = Type.GetType("NORSAVANConfig.Editors.General.TypeEditors.NORSAVANEnumEditor, NORSAVANConfig");
                    return Activator.CreateInstance(type);
                }

                return base.GetEditor(editorBaseType);
            }
        }

        /// <summary>
        /// The value is cast to NodeValueData, and a null value yields an empty collection. For an
        /// Integer control with UnitEdit false, the rows are Value, Template, Image, Unit, MaxValue
        /// and MinValue. With UnitEdit true, only Unit, MaxValue and MinValue remain.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, object value, Attribute[] attributes)
        {
            List<PropertyDescriptor> cols = new List<PropertyDescriptor>();
            NodeValueData nvi = (NodeValueData)value;

            // UnitEdit true hides the Value, Template and Image rows. The control-specific rows
            // below are added regardless of it.
            if (nvi != null && nvi.UnitEdit == false)
            {
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Value, "Value", 11));

                if (nvi.Controls == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme" ||
                    nvi.Controls == "NORSAVANTheme.Controls.Integer, NORSAVANTheme" ||
                    nvi.Controls == "NORSAVANTheme.Controls.Double, NORSAVANTheme")
                {
                    cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Template, "Template", 10));
                    cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Image, "Image", 9));
                }
            }

            if (nvi != null && nvi.Controls == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme")
            {
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.TextTrue, "TextTrue", 8));
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.TextFalse, "TextFalse", 7));
            }

            if (nvi != null && nvi.Controls == "NORSAVANTheme.Controls.Integer, NORSAVANTheme")
            {
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Unit, "Unit", 6));
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.MaxValue, "MaxValue", 5));
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.MinValue, "MinValue", 4));
            }

            if (nvi != null && nvi.Controls == "NORSAVANTheme.Controls.Double, NORSAVANTheme")
            {
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Unit, "Unit", 3));
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.MaxValue, "MaxValue", 2));
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.MinValue, "MinValue", 1));
                // DecimalPlaces and the Mode row's Descriptions both use zero tabs, and they never
                // appear together.
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.DecimalPlaces, "DecimalPlaces", 0));
            }

            if (nvi != null && nvi.Controls == "NORSAVANTheme.Controls.Mode, NORSAVANTheme")
            {
                cols.Add(new ValueDataPropertyDescriptor(nvi, nvi.Descriptions, "Descriptions", 0));
            }


            return new PropertyDescriptorCollection(cols.ToArray());
        }

        /// <summary>
        /// A null value is shown as an empty string rather than passed to the base converter.
        /// </summary>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value?.ToString() ?? string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

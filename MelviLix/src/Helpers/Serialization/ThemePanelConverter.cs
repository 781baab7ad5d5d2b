/*
 * Reads an IThemePanel the same way ThemeControlConverter reads controls. A concrete target is
 * created up front, an abstract one waits for a "$type" property, and every property goes to the
 * panel's Deserialize or is skipped. Write hands the value to JsonSerializer under its runtime
 * type. The default CanConvert matches only IThemePanel, so that call does not come back here.
 */
using MelviLix.Interfaces;
using MelviLix.Object.Namespace;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization
{
    // The converter for IThemePanel
    public class ThemePanelConverter : JsonConverter<IThemePanel>
    {
        public override IThemePanel? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            IThemePanel? panel = null;

            if (!typeToConvert.IsAbstract)
            {
                // This resolves to the nested ThemeHelper at the bottom of this class, not the
                // namespace-level one, so the result is already an IThemePanel.
                panel = ThemeHelper.CreateObject(typeToConvert);
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return panel;
                }
                if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    return null; // unexpected token; abort
                }

                string propertyName = reader.GetString();
                reader.Read();

                // Only an abstract target is resolved from "$type". Properties before it are
                // skipped, and "$type" itself is also passed to the new panel's Deserialize.
                if (panel == null && propertyName == "$type")
                {
                    Type determinedType = Reflector.ResolveTypeString(reader.GetString());
                    if (determinedType != null)
                    {
                        panel = ThemeHelper.CreateObject(determinedType);
                    }
                }

                if (panel != null)
                {
                    if (!panel.Deserialize(propertyName, ref reader, options))
                    {
                        // A false result from Deserialize counts as an unhandled property; Skip
                        // consumes its value, including nested objects or arrays.
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            return null;
        }

        public override void Write(Utf8JsonWriter writer, IThemePanel value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                JsonSerializer.Serialize(writer, (IThemePanel?)null, options);
                return;
            }
            var type = value.GetType();
            JsonSerializer.Serialize(writer, value, type, options);
        }

        /// <summary>
        /// Declared inside the converter, this class hides the namespace-level ThemeHelper for code
        /// in ThemePanelConverter. Its CreateObject returns IThemePanel instead of IThemeControl,
        /// which lets Read assign the result to panel without a cast.
        /// </summary>
        public static class ThemeHelper
        {
            public static IThemePanel? CreateObject(Type type)
            {
                return (IThemePanel?)Reflector.CreateInstance(type);
            }
        }
    }
}

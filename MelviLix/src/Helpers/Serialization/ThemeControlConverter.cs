/*
 * Reads an IThemeControl from a JSON object by creating the control and letting it consume its own
 * properties. A concrete target is created before reading, while an abstract one waits for a
 * "$type" property that names the class. Each property goes to the control's Deserialize or is
 * skipped. Write hands the value to JsonSerializer under its runtime type. The default CanConvert
 * matches only IThemeControl itself, so that call is not routed back to this converter.
 */
using MelviLix.Interfaces;
using MelviLix.Object.Namespace;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization
{
    public class ThemeControlConverter : JsonConverter<IThemeControl>
    {
        public override IThemeControl? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            IThemeControl? control = null;

            // If we're reading into a specific non-abstract type, create it up front
            if (!typeToConvert.IsAbstract)
            {
                // ThemeHelper casts the created object to IThemeControl, so a type that does not
                // implement it throws here.
                control = ThemeHelper.CreateObject(typeToConvert);
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return control;
                }
                if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    return null; // unexpected token; abort
                }

                string? propertyName = reader.GetString();
                reader.Read();

                // If we don't have a control yet and this property is "$type",
                // create the control based on the type string.
                if (control == null && propertyName == "$type")
                {
                    // Properties that come before "$type" are skipped, and the "$type" property
                    // itself is then also offered to the new control's Deserialize.
                    Type? determinedType = Reflector.ResolveTypeString(reader.GetString());
                    if (determinedType != null)
                    {
                        control = ThemeHelper.CreateObject(determinedType);
                    }
                }

                if (control != null)
                {
                    // A false result counts as an unhandled property, and Skip consumes its value
                    // so the loop stays on property names.
                    if (!control.Deserialize(propertyName, ref reader, options))
                    {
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

        public override void Write(Utf8JsonWriter writer, IThemeControl value, JsonSerializerOptions options)
        {
            try
            {
                if (value == null)
                {
                    JsonSerializer.Serialize(writer, (IThemeControl?)null, options);  // Handle null explicitly
                }
                else
                {
                    Type type = value.GetType();
                    // Read needs "$type" to choose a class for abstract targets. This method does
                    // not add one, so it has to come from the concrete type's own serialization.
                    JsonSerializer.Serialize(writer, value, type, options);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}

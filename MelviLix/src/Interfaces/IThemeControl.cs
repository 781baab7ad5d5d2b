/*
 * Base contract for theme UI controls: identity, placement, size, optional holder and host, plus
 * per-property JSON reading.
 */
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Interfaces
{
    /// <summary>
    /// System.Text.Json routes any member typed as this interface through ThemeControlConverter,
    /// because an interface cannot be instantiated directly.
    /// </summary>
    [JsonConverter(typeof(ThemeControlConverter))]
    public interface IThemeControl : ISerializable
    {
        IThemeControl Holder { get; }
        [JsonIgnore] NodeHost Host { get; set; }
        string ID { get; set; }
        Drawing.Point Location { get; set; }
        Drawing.Size Size { get; set; }
        string UIControlType { get; }
        string Name { get; set; }

        void UpdateTemplate();
        void ResetStyle();
        /// <summary>
        /// The reader is passed by ref so an implementation can advance it past the named
        /// property's value; the bool reports the outcome per property.
        /// </summary>
        bool Deserialize(string propName, ref Utf8JsonReader reader, JsonSerializerOptions jsonSerializerOptions);
    }
}

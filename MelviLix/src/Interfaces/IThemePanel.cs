/*
 * Theme container that also plays sounds, speaks text, shows an image, and keeps lists of value
 * updates and watched node names.
 */
using MelviLix.Client.Actions;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.References;
using MelviLix.References.Common;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace MelviLix.Interfaces
{
    /// <summary>
    /// A separate converter from the one on IThemeControl, so panels use ThemePanelConverter when
    /// serialized through this interface type.
    /// </summary>
    [JsonConverter(typeof(ThemePanelConverter))]
    public interface IThemePanel: IThemeContainer, IThemeControl, ISerializable
    {
        void PlaySound(PlaySound sound);
        void SpeakText(ValueTypes.CMString text);
        string Text { get; }
        ImageReference Image { get; set; }
        List<PropertyUpdateClass> ValueUpdates { get; }
        List<string> WatchNodes { get; set; }

        /// <summary>
        /// Accepts any ReferenceBase, not only theme value references, despite the parameter name.
        /// </summary>
        void RegisterReference(ReferenceBase themeValueReference);
    }
}

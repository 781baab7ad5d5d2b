/*
 * Theme control that holds child controls, with lookup by ID and bulk refresh of ids and templates
 * across its children.
 */
using MelviLix.Drawing;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace MelviLix.Interfaces
{
    public interface IThemeContainer: IThemeControl, ISerializable
    {
        List<IThemeControl> Controls { get; set; }
        List<IThemeControl> AllControls { get; }
        IThemeControl GetControlByID(string controlId);
        void UpdateIds();
        void UpdateTemplates();
    }
}

/*
 * Value control contract: an AutoStyle flag plus a template set from a theme control.
 */
using MelviLix.Interfaces;

namespace MelviLix.Node.Attributes
{
    public interface IValueDataControl
    {
        bool AutoStyle { get; }

        void SetTemplate(IThemeControl ctl, bool image);
        bool HasTemplate { get; }
    }
}

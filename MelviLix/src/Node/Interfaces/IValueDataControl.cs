/*
 * Styling contract for value controls: automatic style flag, template presence, and applying
 * templates to a theme control.
 */
using MelviLix.Interfaces;

namespace MelviLix.Node.Interfaces
{
    public interface IValueDataControl
    {
        bool AutoStyle { get; }
        void SetTemplate(IThemeControl ctl, bool image);
        bool HasTemplate { get; }
    }
}

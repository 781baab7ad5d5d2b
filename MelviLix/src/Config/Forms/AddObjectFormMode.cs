/*
 * Three modes for the add-object form: devices, tasks or themes.
 */
namespace MelviLix.Config.Forms
{
    public enum AddObjectFormMode
    {
        Devices,
        Tasks,
        Themes
    }
}

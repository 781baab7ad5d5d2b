/*
 * Kinds of administrative log entries: logins, value and setting changes, and node tree editing
 * steps.
 */
namespace MelviLix.Log.Data
{
    public enum AdminLogSourceType
    {
        Login,
        LoginError,
        SetSetting,
        SetValue,
        ConfigChanged,
        SetValueError,
        Info,
        Exception,
        SetFile,
        Undo,
        Redo,
        Add,
        SetValueSetting,
        Rename,
        Delete,
        Move,
        Drag,
        Replace,
        Drop,
        SetValueUnits
    }
}

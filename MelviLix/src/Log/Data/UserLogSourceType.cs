/*
 * Kinds of user log entries: session events and value changes with their errors.
 */
namespace MelviLix.Log.Data
{
    public enum UserLogSourceType
    {
        Login,
        LoginError,
        Logout,
        SessionExpired,
        SetValue,
        SetValueError
    }
}

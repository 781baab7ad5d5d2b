/*
 * Severity categories for device log messages, from ordinary events through alerts to errors.
 */
namespace MelviLix.Log.Common
{

    public enum MessageType
    {
        Event,
        Alert,
        Error
    }
}

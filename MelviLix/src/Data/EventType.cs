/*
 * Event kinds, from plain event to critical alert; Event is zero and the default.
 */
namespace MelviLix.Data
{
    public enum EventType
    {
        Event,
        Alert,
        Message,
        CriticalAlert
    }
}

/*
 * Sorts a push notification into one of three kinds: Alert, CriticalAlert or Event.
 */
namespace BrideRia.Data;

public enum PushNotificationType
{
    Alert, CriticalAlert, Event
}

/*
 * Static holder whose nested PortType picks TCP or UDP.
 */
namespace MelviLix.Helpers.Hardware
{
    public static class Firewall
    {
        public enum PortType
        {
            TCP,
            UDP
        }
    }
}

/*
 * How debug data is shown: raw bytes, ASCII or UTF-8 text.
 */
namespace MelviLix.Drivers.Common
{
    public enum DebugType
    {
        Bytes,
        ASCII,
        UTF8
    }
}

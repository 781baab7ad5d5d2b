/*
 * Byte-order choice; LittleEndian is first, so it is the default value.
 */
namespace MelviLix.Common
{
    public enum EndiannessEnum
    {
        LittleEndian,
        BigEndian
    }
}

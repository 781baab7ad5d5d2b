/*
 * Backup outcomes; Created is zero, so an unset result reads as Created.
 */
namespace MelviLix.Interfaces
{
    public enum BackupResult
    {
        Created,
        Cancelled,
        Failed,
        ConnectionLost,
        ServerBusy,
    }
}

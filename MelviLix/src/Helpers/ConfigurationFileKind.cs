/*
 * File kinds recognised for configuration; Unknown is zero and the default.
 */
namespace MelviLix.Helpers
{
    public enum ConfigurationFileKind
    {
        Unknown,
        Backup,
        Export,
        LegacyBackup,
        LegacyExport,
        Zip
    }
}

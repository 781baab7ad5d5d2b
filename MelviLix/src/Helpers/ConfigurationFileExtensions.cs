using System;
using System.IO;

namespace MelviLix.Helpers;

/// <summary>
/// File extensions used by configuration transfer flows.
/// </summary>
public static class ConfigurationFileExtensions
{
    /// <summary>Backup archive extension.</summary>
    public const string Backup = ".ccbackup";

    /// <summary>Export archive extension.</summary>
    public const string Export = ".ccexport";

    /// <summary>Alternative backup archive extension.</summary>
    public const string BetaBackup = ".norsavanArchive";

    /// <summary>Alternative export archive extension.</summary>
    public const string BetaExport = ".norsavanExport";

    /// <summary>Legacy backup archive extension.</summary>
    public const string LegacyBackup = ".norsavanBackup";

    /// <summary>Legacy export archive extension.</summary>
    public const string LegacyExport = ".norsavan";

    /// <summary>Plain zip archive extension.</summary>
    public const string Zip = ".zip";

    /// <summary>
    /// Inspects the extension on <paramref name="path"/> and classifies the archive flavor.
    /// </summary>
    public static ConfigurationFileKind GetKind(string path)
    {
        string extension = Path.GetExtension(path) ?? string.Empty;

        if (Is(extension, Backup) || Is(extension, BetaBackup))
            return ConfigurationFileKind.Backup;

        if (Is(extension, Export) || Is(extension, BetaExport))
            return ConfigurationFileKind.Export;

        if (Is(extension, LegacyBackup))
            return ConfigurationFileKind.LegacyBackup;

        if (Is(extension, LegacyExport))
            return ConfigurationFileKind.LegacyExport;

        if (Is(extension, Zip))
            return ConfigurationFileKind.Zip;

        return ConfigurationFileKind.Unknown;
    }

    /// <summary>True if <paramref name="path"/> is a current or beta backup archive.</summary>
    public static bool IsBackup(string path)
        => GetKind(path) == ConfigurationFileKind.Backup;

    /// <summary>True if <paramref name="path"/> is a current or beta export archive.</summary>
    public static bool IsExport(string path)
        => GetKind(path) == ConfigurationFileKind.Export;

    /// <summary>True if <paramref name="path"/> is a legacy backup archive (.norsavanBackup).</summary>
    public static bool IsLegacyBackup(string path)
        => GetKind(path) == ConfigurationFileKind.LegacyBackup;

    /// <summary>True if <paramref name="path"/> is a legacy export archive (.norsavan).</summary>
    public static bool IsLegacyExport(string path)
        => GetKind(path) == ConfigurationFileKind.LegacyExport;

    /// <summary>True if <paramref name="path"/> is a plain zip archive.</summary>
    public static bool IsZip(string path)
        => GetKind(path) == ConfigurationFileKind.Zip;

    private static bool Is(string extension, string expected)
        => extension.Equals(expected, StringComparison.OrdinalIgnoreCase);
}

using System.Collections.Generic;

using MelviLix.Helpers.Instance;

namespace MelviLix.Dtos
{
    public abstract record ConfigurationMetadataDto
    {
        public ConfigurationMetadataDto()
        {
            NorsavanVersion = GlobalVariables.GetNorsavanBuildVersionString().ToString();
            CreatedUtc = System.DateTime.UtcNow;
        }

        /// <summary>
        /// NORSAVAN build version/codename.
        /// </summary>
        public string NorsavanVersion { get; set; }

        /// <summary>
        /// Datetime in UTC this was created.
        /// </summary>
        public System.DateTime CreatedUtc { get; set; }

        /// <summary>
        /// Remarks about this file.
        /// </summary>
        public string Comment { get; set; }
    }

    public record ConfigurationMetadataBackupDto : ConfigurationMetadataDto
    {
        public ConfigurationMetadataBackupDto()
        {
            Containers = new List<ContainerMetadataBackupDto>();
        }

        /// <summary>
        /// Type of backup: full or partial or what controller. Optionally record more context about the process that took it.
        /// </summary>
        public string BackupType { get; set; }

        /// <summary>
        /// Entered server name.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Current license ID.
        /// </summary>
        public int LicenseId { get; set; }

        /// <summary>
        /// Controller serial number.
        /// </summary>
        public string ControllerSerial { get; set; }

        /// <summary>
        /// Controller version/hardware type.
        /// </summary>
        public string ControllerType { get; set; }

        /// <summary>
        /// Controller hardware version identified by system.
        /// </summary>
        public int HardwareVersion { get; set; }

        /// <summary>
        /// Whether or not this is a Linux system.
        /// </summary>
        public bool IsLinux { get; set; }

        /// <summary>
        /// Linux distro: raspian, etc..
        /// </summary>
        public string LinuxDistro { get; set; }

        /// <summary>
        /// Linux version number: 11 (bullseye) etc..
        /// </summary>
        public int LinuxVersion { get; set; }

        /// <summary>
        /// List of metadata per container.
        /// </summary>
        public List<ContainerMetadataBackupDto> Containers { get; set; }
    }

    public record ExportConfigurationMetadataDto : ConfigurationMetadataDto
    {
        public bool ValuesIncluded { get; set; }

        public string ExportedNodePath { get; set; }
    }

    public record ContainerMetadataBackupDto
    {
        public string Name { get; set; }

        public string Image { get; set; }
    }
}

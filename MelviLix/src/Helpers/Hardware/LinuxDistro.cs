namespace MelviLix.Helpers.Hardware
{
    public enum LinuxDistro
    {
        Unknown,
        /// <summary>
        /// Arch Linux or Arch Linux derivatives
        /// </summary>
        ArchLinux,
        /// <summary>
        /// Debian or debian derivatives, including Ubuntu flavours
        /// </summary>
        Debian
    }
}

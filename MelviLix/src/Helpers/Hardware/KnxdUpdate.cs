/*
 * Updates the KNX daemon package on a pacman-based Linux system. It deletes a leftover tmpfiles
 * config and installs fmt. It then extracts a package embedded in the entry assembly to a
 * TempInstall folder beside it and swaps the installed package for that one. The KNX settings are
 * read before the old package is removed and written back after the install, so they carry over.
 * Progress messages go to LinuxUpdate.LogMessage.
 */
using System;
using System.IO;
using System.Reflection;
using MelviLix.Helpers.Hardware;

namespace MelviLix.Helpers.Hardware
{
    /// <summary>
    /// KnxdUpdate helps for updating KNX interface.
    /// </summary>
    public static class KnxdUpdate
    {
        /// <summary>
        /// Start KNX interface update
        /// </summary>
        public static void Start()
        {
            // Any exception ends the update with only a logged failure message and is not
            // rethrown, so Start returns normally either way.
            try
            {
                LinuxUpdate.LogMessage($"Updating KNX interface.");

                if (File.Exists("/etc/tmpfiles.d/eibd.conf"))
                {
                    Console.WriteLine("Removing /etc/tmpfiles.d/eibd.conf.");
                    File.Delete("/etc/tmpfiles.d/eibd.conf");
                }

                LinuxUpdate.LogMessage($"Installing fmt.");
                OS.StartProcessSync2("pacman", $"-Syu fmt --noconfirm", "");

                string baseDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "TempInstall");
                if (!Directory.Exists(baseDir))
                {
                    Directory.CreateDirectory(baseDir);
                }

                string packageName = "knxd-git-1844.r9929ed6-1-armv7h.pkg.tar.xz";

                LinuxUpdate.LogMessage($"Reading old settings.");
                // The settings are read here, before the package is removed, so they can be
                // restored at the end.
                JigsawKNXSettings settings = JigsawHelper.GetJigsawKNXSettings();

                LinuxUpdate.LogMessage($"Name: {settings.PhysicalName}, Address:{settings.PhysicalAddress}");


                using (Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream("NORSAVANServerLinux.Packages." + packageName))
                {
                    LinuxUpdate.LogMessage($"Extracting KNX interface package");
                    // The package is written to disk because the install below passes only its
                    // file name together with baseDir.
                    using (Stream outputStream = File.Create(Path.Combine(baseDir, packageName)))
                    {
                        stream.CopyTo(outputStream);
                    }

                    LinuxUpdate.LogMessage($"Removing old version of KNX interface.");
                    OS.StartProcess("pacman", "-R --noconfirm knxd-git", baseDir);
                   
                    LinuxUpdate.LogMessage($"Installing new version of KNX interface.");

                    OS.StartProcess("pacman", "-U --noconfirm " + packageName, baseDir);
                }
                
                JigsawHelper.SetJigsawKNXSettings(settings);

                LinuxUpdate.LogMessage($"KNX interface updated.");


            }
            catch (Exception)
            {
                LinuxUpdate.LogMessage($"KNX interface update filed, please try again!");
            }



        }
    }
}

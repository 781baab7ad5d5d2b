/*
 * Reads and rewrites the knxd configuration at /etc/knxd.conf, which both methods take as the
 * Jigsaw KNX interface settings. GetJigsawKNXSettings scans the lines containing KNXD_OPTS and
 * pulls out the quoted -n name and the -e address. SetJigsawKNXSettings rebuilds the KNXD_OPTS=
 * line from a settings object and then restarts knxd so the new options take effect. A failed read
 * yields partly filled settings, while a failed write is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace MelviLix.Helpers.Hardware
{
    public static class JigsawHelper
    {
        /// <summary>
        /// IsJigsawKNX returns true if config file for knxd present.
        /// </summary>
        /// <returns></returns>
        public static bool IsJigsawKNX()
        {
            return File.Exists("/etc/knxd.conf");
        }
        /// <summary>
        /// Retrieve Jigsaw KNX Interface Config
        /// </summary>
        public static JigsawKNXSettings GetJigsawKNXSettings()
        {
            JigsawKNXSettings settings = new JigsawKNXSettings();
            try
            {
                using (StreamReader reader = new StreamReader("/etc/knxd.conf"))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains("KNXD_OPTS"))
                        {
                            // set name
                            if (line.Contains("-n '"))
                            {
                                int start = line.IndexOf("-n '", StringComparison.Ordinal) + ("-n '").Length;
                                // The name runs up to the next single quote, so "-n 'abc' -e"
                                // gives "abc". With no closing quote the length goes negative,
                                // Substring throws and the catch below ends the scan.
                                int length = line.IndexOf("'", start, StringComparison.Ordinal) - start; 
                                settings.PhysicalName = line.Substring(start, length);
                            }

                            // set address
                            if (line.Contains("-e "))
                            {
                                int start = line.IndexOf("-e ", StringComparison.Ordinal) + ("-e ").Length;
                                // The address ends at the next space, so "-e 1.1.128 -E" gives
                                // "1.1.128". It needs a space after the address, which the line
                                // written by SetJigsawKNXSettings always has because -E follows.
                                int length = line.IndexOf(" ", start, StringComparison.Ordinal) - start;
                                settings.PhysicalAddress = line.Substring(start, length);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // Whatever fields were set before an exception stay set; the others keep their
            // defaults.
            return settings;
        }

        /// <summary>
        /// Set Jigsaw KNX Interface Config
        /// </summary>
        public static void SetJigsawKNXSettings(JigsawKNXSettings settings)
        {
            try
            {
                List<string> lines = new List<string>();
                // The whole file is read into memory first because opening the StreamWriter on the
                // same path truncates it.
                using (StreamReader reader = new StreamReader("/etc/knxd.conf"))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);      
                    }
                }

                using (StreamWriter writer = new StreamWriter("/etc/knxd.conf"))
                {
                    foreach (string line in lines)
                    {
                        // Only lines that begin with KNXD_OPTS= are replaced, each with the same
                        // fixed option string; every other line is copied unchanged.
                        if (line.StartsWith("KNXD_OPTS="))
                        {
                            string newLine = "KNXD_OPTS=\"-n '"+ settings.PhysicalName+ "' -e "+settings.PhysicalAddress+" -E "+ settings.GetAddressRange() + " -D -T -S -b tpuarts:/dev/ttyKNX1\"";
                            writer.WriteLine(newLine);
                        }
                        else
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
                // This runs after the writer is disposed, so knxd restarts with the flushed file.
                OS.StartProcessSync("systemctl", "restart knxd.service", "");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Unlike the read path, failures here reach the caller.
                throw;
            }
        }
    }
}

/*
 * Decides whether one dotted version string is strictly newer than another by comparing the first
 * three numeric parts in order.
 */
using System;

namespace MelviLix.Helpers.Instance
{
    public static class VersionComparer
    {
        public static bool VersionNewer(string version, string compareToVersion)
        {
            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(compareToVersion))
            {
                return false;
            }
            try
            {
                var verParts = version.Split('.');
                var compareToVerParts = compareToVersion.Split('.');
                var v1 = int.Parse(verParts[0]);
                var v2 = int.Parse(verParts[1]);
                var v3 = int.Parse(verParts[2]);
                var v4 = int.Parse(compareToVerParts[0]);
                var v5 = int.Parse(compareToVerParts[1]);
                var v6 = int.Parse(compareToVerParts[2]);
                if (v1 > v4)
                {
                    return true;
                }
                if (v1 == v4 && v2 > v5)
                {
                    return true;
                }
                if (v1 == v4 && v2 == v5 && v3 > v6)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

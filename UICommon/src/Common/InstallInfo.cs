/*
 * Carries the server version and an app name string chosen from the enum. The string equals the
 * enum member's name, and Install matches on exactly these strings to pick its download and
 * install folder.
 */
using NuGet.Versioning;

namespace UICommon.Common
{
    public class InstallInfo : IInstall
    {
        public enum AppNameEnum
        {
            NORSAVANConfig,
            NORSAVANClient
        }

        public InstallInfo(SemanticVersion serverVersion, AppNameEnum appName)
        {
            ServerVersion = serverVersion;
            switch (appName)
            {
                case AppNameEnum.NORSAVANConfig:
                    AppName = "NORSAVANConfig";
                    break;

                case AppNameEnum.NORSAVANClient:
                    AppName = "NORSAVANClient";
                    break;

                // Reached only for values cast from outside the enum, and then AppName stays null.
                default:
                    break;
            }
        }

        public SemanticVersion ServerVersion { get; set; }
        public string AppName { get; }
    }
}

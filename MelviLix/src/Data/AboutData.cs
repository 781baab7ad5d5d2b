/*
 * Gathers what an about view shows: the server's license and version, the brand, website and API
 * address from NORSAVANUrls, and per-platform lists of downloadable setup files. The constructor
 * reads everything once from the supplied host, and nothing refreshes it afterwards.
 */
#region
using MelviLix.Helpers;
using BrideRia.Data;
using MelviLix.Node.Common;
using MelviLix.References;
#endregion

namespace MelviLix.Data
{
    public class AboutData
    {
        /// <summary>
        /// Returns the stored Version string itself, so it shows whatever the constructor copied
        /// from the server.
        /// </summary>
        public string? InstalledVersion
        {
            get => Version.ToString();
        }

        public BrideRia.Data.License2 License { get; set; }
        public string? Brand { get; set; } = "";
        public string? Website { get; set; } = "";
        public string? Url { get; set; } = "";
        public string? Version { get; set; } = "";
        public List<ApplicationSetupFile> DownloadsWindows { get; set; }
        public List<ApplicationSetupFile> DownloadsAndroid { get; set; }


        public AboutData(NodeHost host)
        {
            License = host.Server.GetLicense();
            Url = NORSAVANUrls.APIUrl;
            Brand = NORSAVANUrls.Brand;
            Website = NORSAVANUrls.Website;
            // Version must be assigned before the download lists below are built, because each
            // file URL embeds it as a path segment. Built earlier, every URL would carry an empty
            // version segment.
            Version = host.Server.Version;
            // Two Windows entries and one Android entry. Each pairs a display name, a
            // version-specific download URL and an icon path resolved through SystemImagePath.
            DownloadsWindows = new()
            {
                new ApplicationSetupFile("norsaVan Client", "https://downloads.example/bosbuild/" + Version + "/NORSAVANClientBundle.exe", SystemImagePath.GetImagePath("Apps.Client.svg")),
                new ApplicationSetupFile("norsaVan Configurator", "https://downloads.example/bosbuild/" + Version + "/NORSAVANConfigBundle.exe", SystemImagePath.GetImagePath("Apps.Config.svg"))
            };
            DownloadsAndroid = new()
            {
                new ApplicationSetupFile("norsaVan Client", "https://downloads.example/bosbuild/" + Version + "/NORSAVANClient.apk", SystemImagePath.GetImagePath("Apps.Client.svg"))
            };
        }
    }
    /// <summary>
    /// Plain holder for one downloadable installer, with a display name, download URL and icon
    /// path. All three are public fields, set once by the constructor.
    /// </summary>
    public class ApplicationSetupFile
    {
        public string? Name;
        public string? Url;
        public string? Icon;
        public ApplicationSetupFile(string? name, string? url, string icon)
        {
            Name = name;
            Url = url;
            Icon = icon;
        }
    }
}

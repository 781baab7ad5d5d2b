/*
 * Holds one speed test result. ToString prints ping, download and upload rounded to two decimals,
 * e.g. "Ping: 12.30 ms", and leaves out ErrorMessage.
 */
namespace MelviLix.Data
{
    public class SpeedTestData
    {
        public double PingMs { get; set; }
        public double DownloadSpeedMbps { get; set; }
        public double UploadSpeedMbps { get; set; }
        public string? ErrorMessage { get; set; }

        public override string ToString()
        {
            return $"Ping: {PingMs:F2} ms, DownloadSpeed: {DownloadSpeedMbps:F2} Mbps, UploadSpeed: {UploadSpeedMbps:F2} Mbps";
        }
    }
}

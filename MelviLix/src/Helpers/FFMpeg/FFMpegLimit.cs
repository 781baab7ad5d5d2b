namespace MelviLix.Helpers.FFMpeg
{
    /// <summary>
    /// Counts the ffmpeg streams running in this process; no new one starts while Limit of them run
    /// (one per processor unless set otherwise).
    /// </summary>
    public static class FFMpegLimit
    {
        public static int Limit { get; set; } = System.Environment.ProcessorCount;

        public static int Streamers { get; set; }
    }
}

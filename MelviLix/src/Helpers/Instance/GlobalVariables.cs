namespace MelviLix.Helpers.Instance
{
    /// <summary>
    /// Paths and names of the running program, read from its entry assembly (AssemblyInfo).
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// Data folder of this program (AppData\Trademark\Description).
        /// </summary>
        public static string ApplicationDataPath => AssemblyInfo.GetApplicationDataPath();

        /// <summary>
        /// Data folder the programs of the product share (AppData\Trademark\NORSAVAN4).
        /// </summary>
        public static string ApplicationCommonDataPath => AssemblyInfo.GetApplicationCommonDataPath();

        public static string AssemblyTitle => AssemblyInfo.GetAssemblyTitle();

        /// <summary>
        /// Build version of the library with its commit, e.g. "4.12.2+a75cf1fc78".
        /// </summary>
        public static string GetNorsavanBuildVersionString()
        {
            return ThisAssembly.AssemblyInformationalVersion;
        }
    }
}

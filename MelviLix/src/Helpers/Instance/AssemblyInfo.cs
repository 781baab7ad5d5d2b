using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace MelviLix.Helpers.Instance
{
    /// <summary>
    /// This class contains the application informations.<br />
    /// </summary>
    public static class AssemblyInfo
    {

        /// <summary>
        /// This method returns a strings with the the Fileversion of the executing file same
        /// as in explorer "Details".
        /// </summary>
        public static string GetInstalledVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// This method returns a string with the Title of the executing assembly.
        /// </summary>
        public static string GetAssemblyTitle()
        {
            return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
        }

        /// <summary>
        /// This method returns a string with the Description of the executing assembly.
        /// </summary>
        public static string GetAssemblyDescription()
        {
            return ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyDescriptionAttribute), false)).Description;
        }

        /// <summary>
        /// This method returns a string with the Trademark of the executing assembly.
        /// </summary>
        public static string GetAssemblyTrademark()
        {
            return ((AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTrademarkAttribute), false)).Trademark;
        }

        /// <summary>
        /// This method returns a string with the Product of the executing assembly.
        /// </summary>
        public static string GetAssemblyProduct()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute), false)).Product;
        }

        /// <summary>
        /// This method returns a string with the website name of the application.
        /// </summary>
        public static string GetAssemblyWebsiteName()
        {
            return "www.renrilia.com";
        }

        /// <summary>
        /// This method returns a string with the website URL of the application.
        /// </summary>
        public static string GetAssemblyWebsiteUrl(bool debug = false)
        {
            if (Development.LocalCloud)
            {
                return "http://localhost:49876/";
            }
            else
            {
                return "https://www.renrilia.com/";
            }
        }

        /// <summary>
        /// This method returns a string with the Local Application data path for the application.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + GetAssemblyTrademark() + Path.DirectorySeparatorChar + GetAssemblyDescription();
        }

        public static string GetApplicationCommonDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + GetAssemblyTrademark() + Path.DirectorySeparatorChar + "NORSAVAN4";
        }

    }
}

using System;
using System.IO;
using System.Reflection;
using MelviLix.Client.Common;
using UICommon.Common;
using MelviLix.Helpers;
using MelviLix.Helpers.Namespace;

namespace UICommon.Helpers
{
    public static class PluginDownloader
    {
        public static bool DownloadPlugins(WebClient configClassServer, IConnection connection)
        {
            String folder;
            if (Development.InDevelopment)
            {
                folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                folder = Path.GetTempPath() + "RenriLia" + Path.DirectorySeparatorChar + "Plugins";
                if(!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
            }
            int downloaded = 0;
            foreach (PluginInfo plugin in configClassServer.GetPluginList())
            {
                if (plugin.FileName.Contains("MelviLix") || plugin.FileName.Contains("NORSAVANGeneral") || plugin.FileName.Contains("NORSAVANTheme") ||
                    plugin.FileName.Contains("RenriLia.Tasks"))
                    continue;

                bool download = false;
                bool exists = false;
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)))
                {
                    if (plugin.FileName == Path.GetFileName(file))
                    {
                        exists = true;
                        FileInfo localFile = new FileInfo(file);
                        DateTime lastLocalFileUpdateTime = localFile.LastWriteTimeUtc;
                        if (plugin.CreationTime > lastLocalFileUpdateTime)
                            download = true;
                    }
                }

                if (download || !exists)
                {
                    try
                    {
                        string destinationPath = GetDestinationPath(folder, plugin.FileName);
                        using (Stream sourceStream = configClassServer.GetPlugin(plugin.ServerPath))
                        using (Stream destinationStream = File.Create(destinationPath))
                        {
                            connection.WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, "Downloading plugin: " + plugin.FileName + ".");
                            CopyStream(sourceStream, destinationStream);
                            downloaded++;
                        }
                    }
                    catch (Exception)
                    {
                        connection.WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, "Error updating plugin: " + plugin.FileName + ".");
                    }
                }
            }

            return Development.InDevelopment ? false : downloaded > 0;
        }

        private static string GetDestinationPath(string folder, string fileName)
        {
            string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            if (!path.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || path.Length == baseFolder.Length)
                throw new IOException("Plugin file name does not refer to a file in the plugin folder: " + fileName);
            return path;
        }

        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }
    }
}

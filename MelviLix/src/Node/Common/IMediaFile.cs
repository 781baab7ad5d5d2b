/*
 * Defines a media file that holds a data stream and a path, plus an extension that records a new
 * path on the server before changing Path locally.
 */
using System;
using System.IO;

namespace MelviLix.Node.Common
{
    public interface IMediaFile
    {
        void SetDataFile(Stream ms);
        Stream GetDataFile();
        void DeleteDataFile();
        void MoveData(string path);

        string Path { get; set; }
    }

    public static class MediaFileExtensions
    {
        public static void UpdateMediaPath(this IMediaFile file, long? id, string path)
        {
            if (id != null)
            {
                long imageId = id.GetValueOrDefault();
                try
                {
                    // Blocks on the async call; if it throws, Path keeps its old value and the
                    // error is sent to the server's Exception when a server exists.
                    Helpers.Instance.NORSAVANServerInstance.Server.UpdateMediaPathAsync(imageId, path).GetAwaiter().GetResult();
                    file.Path = path;
                }
                catch(Exception ex)
                {
                    Helpers.Instance.NORSAVANServerInstance.Server?.Exception(ex, "Error updating media path " + path);
                }
            }
        }

    }
}

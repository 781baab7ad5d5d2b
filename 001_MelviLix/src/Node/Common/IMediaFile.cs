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

        public void UpdateMediaPath(long? id, string path)
        {
            if (id != null)
            {
                long imageId = id.GetValueOrDefault();
                try
                {
                    Helpers.Instance.NORSAVANServerInstance.Server.UpdateMediaPathAsync(imageId, path).GetAwaiter().GetResult();
                    Path = path;
                }
                catch(Exception)
                {

                }
            }
        }

    }
}

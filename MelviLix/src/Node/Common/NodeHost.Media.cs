using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelviLix.Helpers.Instance;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// Files, media and the look of the node (icon, colour, theme control).
    /// </summary>
    public partial class NodeHost
    {
        [NonSerialized]
        private bool mMediaRequested;

        /// <summary>
        /// Bytes of the node's media file (e.g. the picture of an image node); null when not
        /// loaded.
        /// </summary>
        public byte[] MediaFile { get; set; }

        /// <summary>
        /// Files of the node received from the controller.
        /// </summary>
        public List<Data.NodeFile> NodeFiles { get; set; }

        /// <summary>
        /// Folder of the node's data files on the controller.
        /// </summary>
        public string DataPath
        {
            get
            {
                string root = Server?.GetAppDataDir() ?? AssemblyInfo.GetApplicationDataPath();
                string key = Guid != Guid.Empty ? Guid.ToString() : Id?.ToString() ?? Path.Replace(PathSeparator, '_');
                return System.IO.Path.Combine(root, "NodeData", key);
            }
        }

        /// <summary>
        /// Stores <paramref name="stream"/> as the node's media file, on the controller too.
        /// </summary>
        public void SetMediaFile(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                MediaFile = ms.ToArray();
            }

            var remote = Config?.AspClient;
            if (remote != null && Id.HasValue)
            {
                using (var upload = new MemoryStream(MediaFile))
                {
                    System.Threading.Tasks.Task.Run(() => remote.SetMediaFileAsync(Id.Value, upload)).GetAwaiter().GetResult();
                }
            }

            if (Server != null && NodeObject is IMediaFile mediaFile)
            {
                using (var ms = new MemoryStream(MediaFile))
                {
                    mediaFile.SetDataFile(ms);
                }

                mediaFile.UpdateMediaPath(Id, Path);
            }

            LastSettingChange = DateTime.Now;
        }

        /// <summary>
        /// Loads the media files of this subtree, this node's from <paramref name="path"/> and
        /// each subnode's from the path below it.
        /// </summary>
        public void DownloadMediaFile(string path)
        {
            mMediaRequested = true;
            Stream stream = null;
            if (Config != null)
            {
                stream = Config.GetMediaFile(path);
            }
            else if (NodeObject is IMediaFile mediaFile)
            {
                stream = mediaFile.GetDataFile();
            }

            if (stream != null)
            {
                using (stream)
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    MediaFile = ms.ToArray();
                }
            }

            foreach (NodeHost node in mNodes)
            {
                node.DownloadMediaFile(string.IsNullOrEmpty(path) ? node.Name : path + PathSeparator + node.Name);
            }
        }

        /// <summary>
        /// The node's picture: its media file when it has one, else the icon of its type.
        /// </summary>
        public System.Drawing.Image GetIcon(int size)
        {
            IConfig config = Config;
            if (config == null)
            {
                return null;
            }

            if (MediaFile == null && !mMediaRequested && NodeObject is IMediaFile)
            {
                mMediaRequested = true;
                using (Stream stream = config.GetMediaFile(Path))
                {
                    if (stream != null)
                    {
                        using (var ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            MediaFile = ms.ToArray();
                        }
                    }
                }
            }

            if (MediaFile != null)
            {
                return config.GetImageFromArray(MediaFile, Name, size);
            }

            var typeInfo = NodeTypeInfo;
            return typeInfo == null ? null : config.GetIcon(typeInfo.Assembly, typeInfo.Icon, size);
        }

        /// <summary>
        /// The colour a colour node holds (its first colour setting or value); null otherwise.
        /// </summary>
        public Drawing.Color GetColor()
        {
            return GetSettingOrValue<Drawing.Color>();
        }

        /// <summary>
        /// The theme control a template node holds; null otherwise.
        /// </summary>
        public IThemeControl GetControl()
        {
            if (NodeObject is IThemeControl control)
            {
                return control;
            }

            return GetSettingOrValue<IThemeControl>();
        }

        private T GetSettingOrValue<T>() where T : class
        {
            if (NodeObject == null)
            {
                return null;
            }

            foreach (NodeSettingData setting in NodeObject.NodeSettings ?? new List<NodeSettingData>())
            {
                if (typeof(T).IsAssignableFrom(setting.ValueType) || setting.Value is T)
                {
                    if (GetSetting(setting.Name) is T value)
                    {
                        return value;
                    }
                }
            }

            foreach (NodeValueData valueData in NodeObject.NodeValues ?? new List<NodeValueData>())
            {
                if (typeof(T).IsAssignableFrom(valueData.ValueType) || valueData.Value is T)
                {
                    if (GetValue(valueData.Name) is T value)
                    {
                        return value;
                    }
                }
            }

            return null;
        }
    }
}

/*
 * A serializable integer width and height pair, stored under "width" and "height". ToString gives
 * "Width; Height", such as "640; 480", the form SizeConverter reads back.
 */
#region
using System.ComponentModel;
using System.Runtime.Serialization;
#endregion

namespace MelviLix.Drawing
{
    [Serializable]
    [TypeConverter(typeof(SizeConverter))]
    public struct Size : ISerializable
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
        /// <summary>
        /// Both dimensions start at 0. A failed read is swallowed and keeps any value already read,
        /// so data lacking "height" gives a height of 0.
        /// </summary>
        public Size(SerializationInfo info, StreamingContext context)
        {
            Width = 0;
            Height = 0;
            try
            {
                Width = (int)info.GetValue("width", typeof(int));
                Height = (int)info.GetValue("height", typeof(int));
            }
            catch (Exception) { }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("width", Width);
            info.AddValue("height", Height);
        }
        public override string ToString()
        {
            return Width + "; " + Height;
        }

        public int Width { get; set; }
        public int Height { get; set; }

    }
}

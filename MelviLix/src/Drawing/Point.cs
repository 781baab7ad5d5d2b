/*
 * A serializable integer X/Y pair, written and read under the entry names "x" and "y". ToString
 * gives "X; Y", such as "10; 20", the form PointConverter parses.
 */
#region
using System.ComponentModel;
using System.Runtime.Serialization;
#endregion

namespace MelviLix.Drawing
{
    [Serializable]
    [TypeConverter(typeof(PointConverter))]
    public struct Point : ISerializable
    {
        /// <summary>
        /// left becomes X and top becomes Y.
        /// </summary>
        public Point(int left, int top)
        {
            X = left;
            Y = top;
        }
        /// <summary>
        /// Starts at (0, 0). A failed read is swallowed and keeps any value already read, so data
        /// lacking "y" leaves Y at 0.
        /// </summary>
        public Point(SerializationInfo info, StreamingContext context)
        {
            X = 0;
            Y = 0;
            try
            {
                X = (int)info.GetValue("x", typeof(int));
                Y = (int)info.GetValue("y", typeof(int));
            }
            catch (Exception) { }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("x", X);
            info.AddValue("y", Y);
        }

        public override string ToString()
        {
            return X + "; " + Y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}

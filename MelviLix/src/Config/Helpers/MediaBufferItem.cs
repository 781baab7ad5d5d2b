/*
 * One bitmap kept in BitmapGet.MediaBuffer: the media image's web path, the pixel size it was drawn
 * at and the drawn bitmap.
 */
using System.Drawing;

namespace MelviLix.Config.Helpers
{
    public class MediaBufferItem
    {
        public string Key { get; set; }
        public int Size { get; set; }
        public Bitmap Bitmap { get; set; }
    }
}

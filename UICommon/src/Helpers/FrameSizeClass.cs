using System.Windows.Forms;

namespace UICommon.Helpers
{
    /// <summary>
    /// Lays out the centred frame of the full-size panels when their container is resized. The
    /// frame gets at most MaxFrameWidth and fills the height, both less a margin, and is centred
    /// horizontally. When a search box and its label panel are given, they are placed on one row
    /// over the frame's width: the label panel at the frame's left edge, as wide as the label plus
    /// its padding, and the box filling the rest up to the frame's right edge.
    /// </summary>
    public static class FrameSizeClass
    {
        public const int MaxFrameWidth = 420;
        public const int Margin = 10;

        public static void SetPanelSize(int width, int height, Control frame, Control searchBox = null, Control searchLabel = null, int labelWidth = 0)
        {
            if (frame == null)
            {
                return;
            }

            int frameWidth = Math.Max(1, Math.Min(MaxFrameWidth, width - 2 * Margin));
            int frameHeight = Math.Max(1, height - 2 * Margin);

            frame.SetBounds((width - frameWidth) / 2, Margin, frameWidth, frameHeight);

            if (searchLabel != null)
            {
                searchLabel.Left = frame.Left;
                searchLabel.Width = labelWidth + searchLabel.Padding.Horizontal;
            }

            if (searchBox != null)
            {
                searchBox.Left = searchLabel != null ? searchLabel.Right : frame.Left;
                searchBox.Width = Math.Max(1, frame.Right - searchBox.Left);
            }
        }
    }
}

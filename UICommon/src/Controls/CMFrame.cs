/*
 * A panel that paints itself as a rounded rectangle filled with BackgroundColor and outlined in a
 * border color derived from it. The double-buffering styles set in the constructor reduce flicker.
 * ResizeBitmap is a separate scaling helper that painting does not use.
 */
using MelviLix.Config.Helpers;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UICommon.Controls
{
    [Serializable]
    public class CMFrame : Panel
    {
        public CMFrame()
        {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint |
                        ControlStyles.OptimizedDoubleBuffer, true);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // CMFrame
            BackColor = Color.Transparent;
            BackgroundImageLayout = ImageLayout.None;
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 238);
            ForeColor = SystemColors.ControlDarkDark;
            Size = new Size(231, 89);
            ResumeLayout(false);
        }

        /// <summary>
        /// Hidden from designer serialization, so the fill color must be set in code; left unset it
        /// is Color.Empty.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Returns a new bitmap stretched to the given size, which the caller owns and must
        /// dispose. Sizes below 1 are raised to 1, because a Bitmap cannot have a zero or negative
        /// size.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
        {
            if (nWidth < 1)
            {
                nWidth = 1;
            }
            if (nHeight < 1)
            {
                nHeight = 1;
            }
            Bitmap result = new Bitmap(nWidth, nHeight);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(b, 0, 0, nWidth, nHeight);
            }
            return result;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // AddArc takes the size of the bounding box, so 10 is the corner diameter, which
                // gives a 5-pixel corner radius.
                int radius = 10;
                int x = 0;
                int y = 0;

                // Too small to fit the four corner arcs, so nothing is painted.
                if (Width < 10 || Height < 10)
                {
                    return;
                }

                // The right and bottom arcs start radius+1 in from the edges so the 1-pixel border
                // stays inside the control; at 231x89 they start at x=220 and y=78.
                int width = Width - (radius + 1);
                int height = Height - (radius + 1);

                GraphicsPath path = new GraphicsPath();
                path.AddArc(x, y, radius, radius, 180, 90);
                path.AddArc(width, y, radius, radius, 270, 90);
                path.AddArc(width, height, radius, radius, 360, 90);
                path.AddArc(x, height, radius, radius, 90, 90);
                // Closing the figure joins the four arcs with straight edges.
                path.CloseAllFigures();

                SolidBrush solidBrush = new SolidBrush(BackgroundColor);
                e.Graphics.FillPath(solidBrush, path);
                using (Pen p = new Pen(ColorFunctions.GetBorderColor(BackgroundColor), 1))
                {
                    e.Graphics.DrawPath(p, path);
                }
                path.Dispose();
                solidBrush.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}

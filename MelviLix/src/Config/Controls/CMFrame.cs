/*
 * Paints a Panel as a rounded rectangle filled with BackgroundColor and outlined with a border
 * color that ColorFunctions.GetBorderColor derives from it. The constructor sets the default
 * appearance and turns on double buffering for the custom OnPaint. ResizeBitmap is a separate
 * helper that returns a scaled copy of a bitmap.
 */
using MelviLix.Config.Helpers;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    [Serializable()]
    public class CMFrame : Panel
    {
        public CMFrame()
        {
            this.InitializeComponent();
            // With double buffering and AllPaintingInWmPaint, the background and OnPaint draw into
            // one buffer, so repaints don't flicker.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            BackColor = Color.Transparent;
            BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            ForeColor = SystemColors.ControlDarkDark;
            Size = new Size(231, 89);
            this.ResumeLayout(false);
        }

        #region frame
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// resize image
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
        {
            // Sizes are clamped to at least 1 pixel because the Bitmap constructor rejects zero or
            // negative dimensions.
            if (nWidth < 1)
            {
                nWidth = 1;
            }
            if (nHeight < 1)
            {
                nHeight = 1;
            }
            Bitmap result = new Bitmap(nWidth, nHeight);
            // The caller owns the new bitmap, and the source bitmap is not changed.
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(b, 0, 0, nWidth, nHeight);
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
                //set the corner radius, required to draw rounded corner 
                int cornerRadius = 10;
                int x = 0;
                int y = 0;
                // Panels under 10 pixels in either direction keep only the base background.
                if (Width < 10 || Height < 10)
                {
                    return;
                }
                // These are the left and top edges of the far arcs. For a 231x89 panel they are
                // 220 and 78, so the outline ends at 230 and 88, inside the client area.
                int width = Width - (cornerRadius + 1);
                int height = Height - (cornerRadius + 1);
                //create graphic path
                GraphicsPath graphPath = new GraphicsPath();
                // The arcs run clockwise from the top-left corner, and CloseAllFigures joins them
                // with straight edges.
                graphPath.AddArc(x, y, cornerRadius, cornerRadius, 180, 90);
                graphPath.AddArc(width, y, cornerRadius, cornerRadius, 270, 90);
                graphPath.AddArc(width, height, cornerRadius, cornerRadius, 360, 90);
                graphPath.AddArc(x, height, cornerRadius, cornerRadius, 90, 90);
                graphPath.CloseAllFigures();
                //fill the rounded corner panel
                SolidBrush roundedCornerPanelBrush = new SolidBrush(BackgroundColor);
                e.Graphics.FillPath(roundedCornerPanelBrush, graphPath);
                using (Pen pen = new Pen(ColorFunctions.GetBorderColor(BackgroundColor), 1))
                {//border
                    e.Graphics.DrawPath(pen, graphPath);
                }
                graphPath.Dispose();
                roundedCornerPanelBrush.Dispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}

/*
 * Owner-drawn list used as the drop-down of StandardValuesUIEditor. When the owning editor can
 * paint values, each row gets a framed preview. In preview-only mode the preview fills the whole
 * row; otherwise it is a 20-pixel box left of the value's text. Without value painting only the
 * text is drawn.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    internal class StandardValuesListBox : ListBox
    {
        public StandardValuesListBox(GenericValueEditor control)
        {
            editor = control;
            BorderStyle = BorderStyle.None;
            IntegralHeight = false;
            DrawMode = DrawMode.OwnerDrawVariable;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // A draw request can come with no valid item, e.g. index -1 for an empty list; only
            // the background is drawn then.
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }
            var item = Items[e.Index];
            var bounds = e.Bounds;
            if (editor.paintValueSupported)
            {
                var pen = new Pen(ForeColor);
                try
                {
                    var bounds2 = e.Bounds;
                    // One pixel less height keeps the frame's bottom edge inside the row.
                    bounds2.Height--;
                    if (editor.ShowPreviewOnly)
                    {
                        bounds2.X += 2;
                        bounds2.Width -= 5;
                    }
                    else
                    {
                        bounds2.Width = 20;
                        bounds2.X += 2;
                        // The text starts 22 pixels to the right: 2 pixels of margin plus the
                        // 20-pixel box.
                        bounds.X += 22;
                        bounds.Width -= 22;
                    }
                    editor.Editor.PaintValue(item, e.Graphics, bounds2);
                    e.Graphics.DrawRectangle(pen, bounds2);
                }
                finally
                {
                    pen.Dispose();
                }
            }
            if (editor.ShowPreviewOnly && editor.paintValueSupported)
            {
                return;
            }
            var brush = new SolidBrush(e.ForeColor);
            var stringFormat = new StringFormat();
            try
            {
                e.Graphics.DrawString(editor.GetValueAsText(item), Font, brush, bounds, stringFormat);
            }
            finally
            {
                brush.Dispose();
                stringFormat.Dispose();
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            // Adds one pixel to the default item height, giving space for the preview frame.
            e.ItemHeight++;
        }

        private readonly GenericValueEditor editor;
    }
}

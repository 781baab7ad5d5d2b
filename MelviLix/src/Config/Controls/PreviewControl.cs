/*
 * Paints a preview of the owning editor's current value in place of normal button content, on the
 * editor's background colour and framed by a border.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    internal class PreviewControl : Button
    {
        public PreviewControl(GenericValueEditor editor)
        {
            this.editor = editor;
            Cursor = Cursors.Default;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            var clientRectangle = ClientRectangle;
            var brush = new SolidBrush(editor.BackColor);
            pe.Graphics.FillRectangle(brush, clientRectangle);
            brush.Dispose();
            editor.Editor.PaintValue(editor.Value, pe.Graphics, clientRectangle);
            // Width and height minus one keep the right and bottom border edges inside the client
            // area.
            pe.Graphics.DrawRectangle(SystemPens.WindowText, clientRectangle.X, clientRectangle.Y, clientRectangle.Width - 1, clientRectangle.Height - 1);
        }

        private readonly GenericValueEditor editor;
    }
}

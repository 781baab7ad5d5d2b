/*
 * Small button that draws itself either as a drop-down arrow or, when IsDialog is set, as a
 * standard button with three dots along its bottom. Left mouse down and up set and clear a pushed
 * flag that only the drop-down style reads, and each change repaints the button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    internal class EditorButton : Button
    {
        public EditorButton()
        {
            // It is selectable, yet it stays out of the tab order, so Tab moves past it.
            SetStyle(ControlStyles.Selectable, true);
            BackColor = SystemColors.Control;
            ForeColor = SystemColors.ControlText;
            TabStop = false;
            IsDefault = false;
            dialog = false;
            Cursor = Cursors.Default;
        }

        public bool IsDialog
        {
            get => dialog;
            set
            {
                dialog = value;
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs arg)
        {
            base.OnMouseDown(arg);
            if (arg.Button == MouseButtons.Left)
            {
                pushed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs arg)
        {
            base.OnMouseUp(arg);
            if (arg.Button == MouseButtons.Left)
            {
                pushed = false;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            var graphics = pe.Graphics;
            var clientRectangle = ClientRectangle;
            if (dialog)
            {
                base.OnPaint(pe);
                // Three 2-pixel dots spaced 4 apart span 10 pixels, so starting 5 left of the
                // centre centres them; e.g. width 20 puts dots at x 5, 9 and 13, 5 pixels above
                // the bottom.
                var num = clientRectangle.X + clientRectangle.Width / 2 - 5;
                var num2 = clientRectangle.Bottom - 5;
                var brush = new SolidBrush(Enabled ? SystemColors.ControlText : SystemColors.GrayText);
                graphics.FillRectangle(brush, num, num2, 2, 2);
                graphics.FillRectangle(brush, num + 4, num2, 2, 2);
                graphics.FillRectangle(brush, num + 8, num2, 2, 2);
                brush.Dispose();
            }
            else
            {
                // The disabled state is checked before pushed, so a disabled button never shows as
                // pressed.
                ControlPaint.DrawComboButton(graphics, ClientRectangle, !Enabled ? ButtonState.Inactive : pushed ? ButtonState.Pushed : ButtonState.Normal);
            }
        }

        private bool dialog;

        private bool pushed;
    }
}

/*
 * List box that prefixes each item with its zero-based index, e.g. "2: " before the third item's
 * text, in an 8-point sans-serif font, white on selected rows and black otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    public class IndexedListBox : ListBox
    {
        public IndexedListBox()
        {
            DrawMode = DrawMode.OwnerDrawVariable;
            DrawItem += DrawItemHandler;
            MeasureItem += MeasureItemHandler;
        }

        protected override bool IsInputKey(Keys key)
        {
            // Treating Return as an input key sends it to the list's own key handling, where a
            // form's accept button would otherwise take it.
            return key == Keys.Return || base.IsInputKey(key);
        }

        private static void MeasureItemHandler(object sender, MeasureItemEventArgs e)
        {
            // Every row is a fixed 13 pixels high.
            e.ItemHeight = 13;
        }

        private void DrawItemHandler(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();
            if (e.Index >= Items.Count || e.Index < 0)
            {
                return;
            }
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                using (Font font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular))
                    e.Graphics.DrawString(e.Index + ": " + Items[e.Index], font, Brushes.White, e.Bounds);
                return;
            }
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular))
                e.Graphics.DrawString(e.Index + ": " + Items[e.Index], font, Brushes.Black, e.Bounds);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new System.Drawing.Size(120, 95);
            this.ResumeLayout(false);
        }
    }
}

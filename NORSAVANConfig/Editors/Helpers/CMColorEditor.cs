/*
 * Editor of MelviLix.Drawing.Color settings: a drop-down list of the configuration's named
 * colours (the colour nodes under the colours folder, NodeHost.ColorsHost) and "Custom...", which
 * opens the colour dialog for an ARGB colour. A named colour is a reference to its node
 * (SystemColor) carrying the node's current colour. The value's colour is painted beside it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CMColor = MelviLix.Drawing.Color;

namespace NORSAVANConfig.Editors.Helpers
{
    public class CMColorEditor : ConfigEditorBase
    {
        public const string Custom = "Custom...";

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value is CMColor color && !color.IsEmpty)
            {
                using (var brush = new SolidBrush(color.ToWindowsColor()))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
            {
                return value;
            }

            var list = new ListBox { BorderStyle = BorderStyle.None, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 18, IntegralHeight = false };
            list.Items.Add(Custom);
            var colors = HostOf(context)?.ColorsHost;
            foreach (var node in colors?.GetSubnodes().Where(n => n != colors && n.GetColor() != null) ?? Enumerable.Empty<MelviLix.Node.Common.NodeHost>())
            {
                list.Items.Add(new CMColor(node.GetColor()) { ObjectName = node.Path.Substring(colors.Path.Length + 1), SystemColor = true });
            }
            list.DrawItem += (s, e) =>
            {
                if (e.Index < 0) return;
                e.DrawBackground();
                object item = list.Items[e.Index];
                var swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 24, e.Bounds.Height - 4);
                if (item is CMColor c)
                {
                    using (var brush = new SolidBrush(c.ToWindowsColor())) e.Graphics.FillRectangle(brush, swatch);
                    e.Graphics.DrawRectangle(Pens.Gray, swatch);
                }
                TextRenderer.DrawText(e.Graphics, item is CMColor named ? named.ObjectName : item.ToString(), e.Font, new Point(swatch.Right + 4, e.Bounds.Y + 2), e.ForeColor);
            };
            list.Height = Math.Min(list.Items.Count, 12) * list.ItemHeight + 2;
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);

            if (list.SelectedItem is CMColor picked)
            {
                return picked;
            }
            if (Equals(list.SelectedItem, Custom))
            {
                using (var dialog = new ColorDialog { FullOpen = true })
                {
                    if (value is CMColor old && !old.IsEmpty) dialog.Color = old.ToWindowsColor();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        return CMColor.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                    }
                }
            }
            return value;
        }
    }
}

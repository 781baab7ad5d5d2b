/*
 * Type editor that shows the owning GenericValueEditor's standard values in a drop-down list and
 * returns the one picked. The list box is built once and reused. Each EditValue call refills it,
 * sizes it to fit the widest text plus any preview strip, and hands it to the editor service.
 * Picking an item closes the drop-down through the SelectedIndexChanged handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace MelviLix.Config.Controls
{
    internal class StandardValuesUIEditor : UITypeEditor
    {
        public StandardValuesUIEditor(GenericValueEditor editor)
        {
            this.editor = editor;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The editor service is looked up from the first provider that supplies one and then
            // kept; while there is none, the value comes back unchanged.
            if (edSvc == null)
            {
                edSvc = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
            }
            if (edSvc == null)
            {
                return value;
            }
            if (listbox == null)
            {
                listbox = new StandardValuesListBox(editor);
                listbox.SelectedIndexChanged += OnListBoxChanged;
            }
            var standardValues = editor.GetStandardValues();
            listbox.Items.Clear();
            var num = 0;
            var font = listbox.Font;
            using (var graphics = listbox.CreateGraphics())
            {
                foreach (var item in standardValues)
                {
                    // A standard value that appears more than once is listed once.
                    if (!listbox.Items.Contains(item))
                    {
                        var valueAsText = editor.GetValueAsText(item);
                        if (!editor.ShowPreviewOnly)
                        {
                            // In preview-only mode no text is measured, so the width comes from
                            // the preview strip and the editor's bounds.
                            num = (int) Math.Max(num, graphics.MeasureString(valueAsText, font).Width);
                        }
                        listbox.Items.Add(item);
                    }
                }
            }
            if (editor.paintValueSupported)
            {
                // Adds room for the preview box, which StandardValuesListBox draws ahead of the
                // text, moving the text 22 pixels to the right.
                num += 24;
            }
            var bounds = editor.Bounds;
            listbox.SelectedItem = value;
            // Preferred height capped at 200 but never below one text line; e.g. a preferred 350
            // gives 200.
            listbox.Height = Math.Max(font.Height + 2, Math.Min(200, listbox.PreferredHeight));
            listbox.Width = Math.Max(num, bounds.Width);
            // Blocks until the drop-down closes; a selected item then replaces the value,
            // otherwise the original is returned.
            edSvc.DropDownControl(listbox);
            if (listbox.SelectedItem != null)
            {
                return listbox.SelectedItem;
            }
            return value;
        }

        private void OnListBoxChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }

        private readonly GenericValueEditor editor;

        private StandardValuesListBox listbox;

        private IWindowsFormsEditorService edSvc;
    }
}

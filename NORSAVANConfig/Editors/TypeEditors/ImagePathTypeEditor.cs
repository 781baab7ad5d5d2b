/*
 * Editor of ImageReference settings: the library's ImagesEditor picks an image of the
 * configuration's image folder; "No image" gives an empty reference.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Config.Media;
using MelviLix.References;

namespace NORSAVANConfig.Editors.TypeEditors
{
    public class ImagePathTypeEditor : ConfigEditorBase
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var config = ConfigOf(context);
            if (config == null)
            {
                return value;
            }
            using (var editor = new ImagesEditor())
            {
                editor.ShowData(config, value as ImageReference, null);
                return ShowDialog(provider, editor) == DialogResult.OK && editor.SelectedItem != null ? editor.SelectedItem : value;
            }
        }
    }
}

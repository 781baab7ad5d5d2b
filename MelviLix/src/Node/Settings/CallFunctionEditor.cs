/*
 * Property-grid editor whose modal edit runs a function on the node host instead of changing the
 * value; the grid's instance must be a SettingsInfoGridAdapter and the value a CallFunction.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Config.SettingsAdapters;
using MelviLix.Node.Common;

namespace MelviLix.Node.Settings
{
    public class CallFunctionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            {
                if (context != null)
                {
                    NodeHost host = ((SettingsInfoGridAdapter)context.Instance).Host;
                    CallFunction call = (CallFunction)value;
                    if (call == null)
                        return null;

                    // A non-empty Warning is shown with Text as the caption, and the function runs
                    // only if OK is chosen.
                    if (!string.IsNullOrEmpty(call.Warning))
                    {
                        if (MessageBox.Show(call.Warning, call.Text, MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            host.CallFunction(call.FunctionName, call.Parameters);
                        }
                    }
                    else
                        host.CallFunction(call.FunctionName, call.Parameters);
                }

            }
            // The value comes back unchanged, so using this editor never alters the property.
            return value;
        }
    }
}

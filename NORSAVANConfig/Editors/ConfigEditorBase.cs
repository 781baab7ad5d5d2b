/*
 * Base of the program's type editors that the library names through [Editor("...")] (resolved in
 * NORSAVANConfig.Editors). The node edited comes from the property grid's adapter (its Host) or,
 * in a GenericValueEditor, from EditorBase.Host; dialogs open through the grid's editor service.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MelviLix.Config.Editors;
using MelviLix.Interfaces;
using MelviLix.Node.Common;

namespace NORSAVANConfig.Editors
{
    public abstract class ConfigEditorBase : EditorBase
    {
        protected NodeHost HostOf(ITypeDescriptorContext context)
        {
            object instance = context?.Instance;
            return instance?.GetType().GetProperty("Host")?.GetValue(instance) as NodeHost ?? Host;
        }

        protected IConfig ConfigOf(ITypeDescriptorContext context)
        {
            object instance = context?.Instance;
            return instance?.GetType().GetProperty("Config")?.GetValue(instance) as IConfig ?? HostOf(context)?.Config;
        }

        protected static DialogResult ShowDialog(IServiceProvider provider, Form form)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            return service != null ? service.ShowDialog(form) : form.ShowDialog();
        }
    }
}

/*
 * Abstract UITypeEditor base that exposes a NodeHost and a PropertyDescriptor as public fields for
 * subclasses.
 */
using System.ComponentModel;
using System.Drawing.Design;
using MelviLix.Node.Common;

namespace MelviLix.Config.Editors
{
    public abstract class EditorBase : UITypeEditor
    {
        public NodeHost Host;

        public PropertyDescriptor Property;

        protected EditorBase() { }
    }
}

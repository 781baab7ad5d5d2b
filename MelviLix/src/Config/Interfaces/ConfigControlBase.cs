/*
 * User control base for editing one NodeSettingData of a NodeHost. LoadControl stores the
 * configuration, host and value, then locks the value's config. RefreshControl reloads from
 * NewObjectState, and OnAfterNodeEdited writes that state's value back to the host under
 * EditedData's name.
 */
using System.Windows.Forms;

using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Interfaces;

namespace MelviLix.Config.Interfaces
{
    public class ConfigControlBase : UserControl
    {
        public NodeSettingData EditedData;
        public NodeHost Host;
        public IConfig Config;

        public NodeSettingData LastObjectState;
        public NodeSettingData NewObjectState;

        public virtual bool Docked
        {
            get { return false; }
        }

        public virtual void LoadControl(IConfig configuration, NodeHost selectedObject, NodeSettingData value)
        {
            Config = configuration;
            Host = selectedObject;
            value.LockConfig = true;
            EditedData = value;
            NewObjectState = value;
            OnBeforeNodeEdited();
        }

        public void RefreshControl()
        {
            // Config stays null until LoadControl or a caller sets it, so a refresh before then
            // does nothing.
            if (Config != null)
                LoadControl(Config, Host, NewObjectState);
        }

        public void OnBeforeNodeEdited()
        {
            
        }


        public virtual void OnAfterNodeEdited()
        {
            // Host must already be set, because a null Host here throws NullReferenceException.
            if (NewObjectState != null)
                Host.SetSetting(EditedData.Name, NewObjectState.Value, false);
        }
    }
}

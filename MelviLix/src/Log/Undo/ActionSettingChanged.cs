/*
 * Keeps the old and new setting data for the node at Path and reports
 * AdminLogSourceType.SetSetting. Its text names the setting and shows the new value.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using System;

namespace MelviLix.Log.Undo
{
    /// <summary>
    /// These provide undo/redo functionality.
    /// </summary>
    public class ActionSettingChanged : IAdminAction
    {
        public string Path { get; set; }
        public NodeSettingData NewSetting { get; set; }
        public NodeSettingData OldSetting { get; set; }

        public override string ToString()
        {
            return "Set setting (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            string data = this.NewSetting.Value.ToString();
            // Password settings show *** instead of the value. This keeps the password out of the
            // text that UndoBuffer caches for its undo and redo labels.
            if (this.NewSetting.Attribute.PasswordField)
            {
                data = "***";
            }
            return "Path: " + Path + ", Setting: " + NewSetting.Name +
                ", Data: " + data;
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.SetSetting; }
    }
}

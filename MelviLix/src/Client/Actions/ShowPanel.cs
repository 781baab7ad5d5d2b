/*
 * Serializable action carrying a panel path; ActionName is preset to its kind, and ToString
 * returns the path, which is null until set.
 */
using System;

namespace MelviLix.Client.Actions
{
    [Serializable]
    public class ShowPanel
    {
        public string ActionName = "ShowPanel";
        public string PanelPath { get; set; }

        public ShowPanel()
        {
            ActionName = "ShowPanel";
        }
        
        public override string ToString()
        {
            return PanelPath;
        }        
    }
}

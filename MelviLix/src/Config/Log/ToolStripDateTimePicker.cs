/*
 * Tool strip item that hosts a CheckedDayTime control. Its CheckedDayTime property returns the
 * hosted control, or null when the hosted control is another type.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MelviLix.Config.Log
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripDateTimePicker : ToolStripControlHost
    {
        private Panel controlPanel;

        public CheckedDayTime CheckedDayTime
        {
            get { return Control as CheckedDayTime; }
        }


        public ToolStripDateTimePicker() : base(new CheckedDayTime())
        {

        }
    }


}

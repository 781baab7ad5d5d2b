/*
 * Tab control for wizard pages. Outside design mode it answers window message 4904 itself with a
 * result of 1. Ctrl+Tab is kept from the base key handling, so it cannot change the page.
 */
using System.Windows.Forms;

namespace MelviLix.Config.Controls
{
    public class TabControlWizard : TabControl
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 4904 && !DesignMode)
            {
                m.Result = (System.IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs ke)
        {
            if (ke.Control && ke.KeyCode == Keys.Tab)
            {
                return;
            }
            base.OnKeyDown(ke);
        }
    }
}

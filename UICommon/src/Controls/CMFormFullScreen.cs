using System.Drawing;
using System.Windows.Forms;

namespace UICommon.Controls
{
    /// <summary>
    /// Base of the client's full-size screens (such as ConnectionStatus): a control that fills
    /// the whole client area of its host. Derived classes call InitCMForm after their
    /// InitializeComponent.
    /// </summary>
    public class CMFormFullScreen : UserControl
    {
        /// <summary>
        /// Docks the screen over its host, paints it double-buffered and gives it the white
        /// background of the other panels.
        /// </summary>
        public void InitCMForm()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            Dock = DockStyle.Fill;
        }
    }
}

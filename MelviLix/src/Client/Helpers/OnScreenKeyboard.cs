using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace MelviLix.Client.Helpers
{
    /// <summary>
    /// Opens the system's on-screen keyboard for touch screens: osk.exe on Windows, onboard on
    /// Linux desktops.
    /// </summary>
    public static class OnScreenKeyboard
    {
        public static void ShowOsk()
        {
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            string program = windows ? "osk.exe" : "onboard";

            try
            {
                Process.Start(new ProcessStartInfo(program) { UseShellExecute = windows });
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show("On-screen keyboard (" + program + ") could not be started: " + ex.Message);
            }
        }
    }
}

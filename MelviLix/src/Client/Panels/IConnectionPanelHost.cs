/*
 * Supplies settings and about panels, can close, and holds a read-write Reconnect flag.
 */
using MelviLix.Client.Data;

namespace MelviLix.Client.Panels
{
    public interface IConnectionPanelHost
    {
        IConnectionPanelForm GetSettingsPanel();

        IConnectionPanelForm GetAboutPanel();

        void Close();

        bool Reconnect { get; set; } 
    }
}

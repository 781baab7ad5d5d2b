/*
 * Host contract offering settings and about panels, closing, a reconnect flag, opening the
 * configurator for a profile and a type string.
 */
using MelviLix.Client.Data;

namespace UICommon.Common
{
    public interface IConnectionPanelHost
    {
        IConnectionPanelForm GetSettingsPanel();
        IConnectionPanelForm GetAboutPanel();
        void Close();
        bool Reconnect { get; set; }
        void OpenConfigurator(ConnectionProfile profile);
        string Type { get; }
    }
}

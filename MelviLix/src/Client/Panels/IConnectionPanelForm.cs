/*
 * Lets a panel show itself inside a given ProfilePanel host.
 */
using MelviLix.Client.Data;

namespace MelviLix.Client.Panels
{
    public interface IConnectionPanelForm
    {
        void ShowPanel(ProfilePanel host);
    }
}

/*
 * Contract for a panel form that shows itself inside a given ProfilePanel host.
 */
using UICommon.Panels;

namespace UICommon.Common
{
    public interface IConnectionPanelForm
    {
        void ShowPanel(ProfilePanel host);
    }
}

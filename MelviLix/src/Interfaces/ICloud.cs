/*
 * Groups the cloud calls: hardware data, email, Android and iOS notifications, API access sync,
 * update lookup and license registration. Only RegisterController is asynchronous and returns a
 * Task of License2.
 */
using MelviLix.Cloud;
using MelviLix.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelviLix.Interfaces
{
    public interface ICloud
    {
        HardwareData GetHardwareData();

        SendMessageResult SendEmail(string to, string subject, string text);

        SendMessageResult SendNotificationAndroid(string token, string text);

        SendMessageResult SendNotificationiOS(string token, string text);

        SendMessageResult SyncAPIAccesses(List<ApiAccess> apiAccesses);

        Task<License2> RegisterController(License2 serverLicenseLicense);

        UpdateData GetUpdates(string getInstalledVersion, string type, bool mono);
    }
}

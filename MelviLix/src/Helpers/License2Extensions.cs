using BrideRia.Data;
using MelviLix.Data;
using MelviLix.Node.Common;
using MelviLix.Helpers.Serialization;
using System.Text;

namespace MelviLix.Helpers
{
    public static class License2Extensions
    {
        /// <summary>
        /// Counts the users and nodes of the configuration into the licence, then verifies it.
        /// </summary>
        public static void VerifyLicense(this License2 license, NodeHost configuration)
        {
            if (configuration != null)
            {
                license.UserCount = configuration.UsersHost?.GetNodeCount() ?? 0;
                license.NodeCount = configuration.Count<NodeHost>();
            }
            license.VerifyLicense();
        }

        public static string GetProfileUrl(this License2 license, string user, string password)
        {
          ProfileUrlData data = new ProfileUrlData()
          {
            AccessID = license.AccessID,
            Username = user,
            Password = password
          };
          string value = JSSer.Serialize(data);
          byte[] bytes = UTF8Encoding.UTF8.GetBytes(value);
          string base64 = Convert.ToBase64String(bytes);
          return "<a href=\"norsavan://profile?data=" + base64 + "\">Open</a>";
        }
        public static string GetWindowsApp(this License2 license)
        {
          string webAddress = BridgeUrl.Url + "NORSAVAN/Software/NORSAVANClient";
          return "<a href=\"" + webAddress + "\">Downloads</a>";
        }
    }
}

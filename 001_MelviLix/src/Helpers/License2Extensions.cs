using BrideRia.Data;
using MelviLix.Node.Common;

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
    }
}

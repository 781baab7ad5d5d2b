/*
 * Holds two process-wide boolean switches, both off by default and settable from any code.
 */
using MelviLix.Node.Common;
using System.Collections.Concurrent;

namespace MelviLix.Helpers
{
    public static class GlobalFlags
    {
        public static bool BypassAuthentication { get; set; } = false;

        public static bool PreventMessaging { get; set; } = false;
    }
}

/*
 * Setting with no data of its own: the Editor attribute names the editor used for it, and ToString
 * supplies its display text.
 */
using System;
using MelviLix.Object.Attributes;

namespace MelviLix.Drivers.Discovery
{
    [Serializable]
    [Editor("Common.Discovery.DiscoverySettingEditor")]
    public class DiscoverySetting
    {
        public override string ToString()
        {
            return "Device discovery...";
        }
    }
}

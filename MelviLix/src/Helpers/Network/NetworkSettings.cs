using System.Collections.Generic;

namespace MelviLix.Services.Network
{
    /// <summary>
    /// Network settings of the controller (IServer.NetworkSettings): its host name and the settings of each adapter.
    /// </summary>
    public class NetworkSettings
    {
        public string HostName { get; set; }

        public List<NetworkAdapterSettings> Adapters { get; set; } = new List<NetworkAdapterSettings>();
    }
}

/*
 * Plain serializable record of a name, a NetworkInterfaceType and an unsigned index.
 */
using System;
using System.Runtime.ConstrainedExecution;

namespace MelviLix.Services.Network;

[Serializable]
public class NetworkInterface
{
    public string Name { get; set; }
    public NetworkInterfaceType Type { get; set; }
    public uint Index { get; set; }
}

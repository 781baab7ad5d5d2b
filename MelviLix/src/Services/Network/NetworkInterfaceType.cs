/*
 * The two network interface kinds known here: wired Ethernet and WiFi.
 */
namespace MelviLix.Services.Network
{
    public enum NetworkInterfaceType
    {
        Ethernet,
        WiFi
    }
}

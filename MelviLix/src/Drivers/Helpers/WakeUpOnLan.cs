/*
 * Node function that builds a Wake-on-LAN magic packet from a MAC address and broadcasts it over
 * UDP. The address is checked, split on '-' or ':', and parsed as hex into six bytes. The packet
 * is six 0xFF bytes followed by the MAC repeated 16 times. Errors go to host.Exception instead of
 * being thrown.
 */
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace MelviLix.Drivers.Helpers;

public static class WakeUpOnLan
{
    /// <summary>
    /// Destination port for the broadcast.
    /// </summary>
    const int UDP_PORT = 7;
    
    [NodeFunction(DisplayName = "Wake Up", Description = "Shutdown the remote computer.")]
    public static void WakeUp(NodeHost host, string macAddress)
    {
        try
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                host.Exception("MAC Address must be specified", null);
                return;
            }

            // Expects pairs of hex digits joined by '-' or ':', for example "01-23-45-67-89-AB".
            Regex checkMac = new Regex("([\\dA-Fa-f]{2})((-|:)[A-Fa-f\\d]{2}){5}");
            if (!checkMac.IsMatch(macAddress))
            {
                host.Exception("MAC Address must contain 6 bytes separated by colon.", null);
                return;
            }
            
            string[] mac;
            // Any '-' in the string selects '-' as the separator for the whole address.
            if (macAddress.Contains('-'))
            {
                mac = macAddress.Split('-');
            }
            else
            {
                mac = macAddress.Split(':');
            }

            byte[] macBytes = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                // Only the first six parts are parsed, each as hex; for example, "AB" becomes 171.
                macBytes[i] = (byte)(int.Parse(mac[i], NumberStyles.AllowHexSpecifier));
            }

            var packet = new List<byte>();
            for (int i = 0; i < 6; i++)
            {
                packet.Add(255);
            }

            // Sixteen copies of the 6-byte MAC after the 6-byte header give 6 + 96 = 102 bytes.
            for (int i = 0; i < 16; i++)
            {
                packet.AddRange(macBytes);
            }

            using (UdpClient client = new UdpClient())
            {
                client.Connect(System.Net.IPAddress.Broadcast, UDP_PORT);
                client.Send(packet.ToArray(), packet.Count);
            }
        }
        catch (Exception e)
        {
            host.Exception("Error executing WakeUpOnLAN command.", e);
        }
    }
}

/*
 * Checks text for IPv4 and IPv6 address form, dotted subnet masks and IPv6 prefix lengths; each
 * method stands alone and no state is shared.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace MelviLix.Helpers.Network
{
    public static class NetworkAddressValidation
    {
        public static bool IsValidIPv4(string address)
        {
            return IPAddress.TryParse(address, out var parsed) && parsed.AddressFamily == AddressFamily.InterNetwork;
        }

        public static bool IsValidIPv6(string address)
        {
            return IPAddress.TryParse(address, out var parsed) && parsed.AddressFamily == AddressFamily.InterNetworkV6;
        }

        public static bool IsValidSubnetMask(string subnet)
        {
            if (string.IsNullOrWhiteSpace(subnet))
                return false;

            var octets = subnet.Split('.');
            if (octets.Length != 4)
                return false;

            uint mask = 0;

            foreach (var octetText in octets)
            {
                // Any octet that is not a number from 0 to 255 fails the whole mask.
                if (!byte.TryParse(octetText, out var octet))
                    return false;

                mask = (mask << 8) | octet;
            }

            uint inverted = ~mask;
            return mask == 0 || ((inverted & (inverted + 1)) == 0);
        }

        public static bool IsValidIPv6PrefixLength(int prefixLength)
        {
            return prefixLength >= 0 && prefixLength <= 128;
        }

        public static AddressFamily? GetAddressFamily(string address)
        {
            // Unparseable text yields null instead of an exception.
            if (!IPAddress.TryParse(address, out var parsed))
                return null;

            return parsed.AddressFamily;
        }
    }
}

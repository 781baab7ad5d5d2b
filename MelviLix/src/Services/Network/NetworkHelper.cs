/*
 * Picks the platform-specific network code for each call. Every method checks OS.Mono and forwards
 * its arguments unchanged to NetworkHelperLinux when it is true, otherwise to
 * NetworkHelperWindows. It passes back whatever that class returns. No state is kept here, and the
 * flag is read again on each call.
 */
using System.Collections.Generic;
using MelviLix.Helpers.Hardware;

namespace MelviLix.Services.Network
{
    public static class NetworkHelper
    {
        // Get default network adapter
        public static NetworkAdapterSettings GetDefaultAdapter()
        {
            // OS.Mono decides the branch: only a true value reaches the Linux helper, and any
            // other case falls through to Windows.
            if (OS.Mono)
            {
                return NetworkHelperLinux.GetDefaultAdapter();
            }

            return NetworkHelperWindows.GetDefaultAdapter();
        }

        // Get all network interfaces
        public static List<NetworkInterface> GetInterfaces()
        {
            if (OS.Mono)
            {
                return NetworkHelperLinux.GetInterfaces();
            }

            return NetworkHelperWindows.GetInterfaces();
        }

        // Check if an interface is enabled
        public static bool IsEnabled(string interfaceName)
        {
            if (OS.Mono)
            {
                return NetworkHelperLinux.IsEnabled(interfaceName);
            }

            return NetworkHelperWindows.IsEnabled(interfaceName);
        }

        // Enable an interface by name
        public static void EnableInterface(string interfaceName)
        {
            if (OS.Mono)
            {
                NetworkHelperLinux.EnableInterface(interfaceName);
                // Without this return, the Windows call below would also run after the Linux one.
                return;
            }

            NetworkHelperWindows.EnableInterface(interfaceName);
        }

        // Disable an interface by name
        public static void DisableInterface(string interfaceName)
        {
            if (OS.Mono)
            {
                NetworkHelperLinux.DisableInterface(interfaceName);
                return;
            }

            NetworkHelperWindows.DisableInterface(interfaceName);
        }

        // Get network interface settings
        public static NetworkAdapterSettings GetSettings(string interfaceName)
        {
            if (OS.Mono)
            {
                return NetworkHelperLinux.GetSettings(interfaceName);
            }

            return NetworkHelperWindows.GetSettings(interfaceName);
        }
        
        // Set network interface settings
        public static void SetSettings(NetworkAdapterSettings ns)
        {
            if (OS.Mono)
            {
                // ns goes to the Linux helper unchanged, including a null reference, since nothing
                // here checks it.
                NetworkHelperLinux.SetSettings(ns);
                return;
            }

            NetworkHelperWindows.SetSettings(ns);
        }

        // Get all wifi interfaces
        public static List<NetworkInterface> GetWifiInterfaces()
        {
            if (OS.Mono)
            {
                return NetworkHelperLinux.GetWifiInterfaces();
            }

            return NetworkHelperWindows.GetWifiInterfaces();
        }

        // Get all wifi networks
        public static List<string> Scan(string interfaceName)
        {
            if (OS.Mono)
            {
                // The Linux helper's list is returned directly, so an empty or null result reaches
                // the caller unchanged.
                return NetworkHelperLinux.Scan(interfaceName);
            }

            return NetworkHelperWindows.Scan(interfaceName);
        }

        // Connect to a wifi network
        public static void Connect(string interfaceName, string ssid, string password)
        {
            if (OS.Mono)
            {
                // The password is passed as given, with no null or empty check here, so what an
                // empty password means is decided by the platform class.
                NetworkHelperLinux.Connect(interfaceName, ssid, password);
                return;
            }

            NetworkHelperWindows.Connect(interfaceName, ssid, password);
        }

        // Disconnect from a wifi network
        public static void Disconnect(string interfaceName)
        {
            if (OS.Mono)
            {
                NetworkHelperLinux.Disconnect(interfaceName);
                // This is the same early return as in the other void methods, and it keeps the
                // Windows disconnect from running after the Linux one.
                return;
            }

            NetworkHelperWindows.Disconnect(interfaceName);
        }

        // Get currently connected wifi network
        public static string GetWifiNetwork(string interfaceName)
        {
            if (OS.Mono)
            {
                // Whatever string the Linux helper gives back is returned unchanged.
                return NetworkHelperLinux.GetWifiNetwork(interfaceName);
            }

            return NetworkHelperWindows.GetWifiNetwork(interfaceName);
        }
    }
}

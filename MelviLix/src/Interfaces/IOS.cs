/*
 * Host operating-system calls: serial port names, reboot and shutdown, CPU, storage and memory
 * usage as integers, CPU temperature, free space, and Start paired with StopAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelviLix.Interfaces
{
    public interface IOS
    {
        List<string> GetSerialPortNames();
        void RebootServer();
        void ShutdownServer();
        int GetCpuUsage();
        int GetStorageUsage();
        int GetMemoryUsage();
        double GetCpuTemperature();
        long GetTotalFreeSpace();
        void Start();
        Task StopAsync();
    }
}

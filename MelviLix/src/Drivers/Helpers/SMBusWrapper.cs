using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace MelviLix.Drivers.Helpers;

/// <summary>
/// Access to an SMBus/I2C adapter through the Linux i2c-dev interface (/dev/i2c-N): the bus is
/// a file descriptor, the slave is chosen with the I2C_SLAVE ioctl and plain read/write calls
/// carry the telegrams. Write and read results are the byte count, or -errno on failure.
/// </summary>
public static class SMBusWrapper
{
    private const int O_RDWR = 2;
    private const uint I2C_SLAVE = 0x0703;

    [DllImport("libc", EntryPoint = "open", SetLastError = true)]
    private static extern int NativeOpen(string path, int flags);

    [DllImport("libc", EntryPoint = "close", SetLastError = true)]
    private static extern int NativeClose(int fd);

    [DllImport("libc", EntryPoint = "ioctl", SetLastError = true)]
    private static extern int NativeIoctl(int fd, UIntPtr request, IntPtr argument);

    [DllImport("libc", EntryPoint = "read", SetLastError = true)]
    private static extern IntPtr NativeRead(int fd, byte[] buffer, UIntPtr count);

    [DllImport("libc", EntryPoint = "write", SetLastError = true)]
    private static extern IntPtr NativeWrite(int fd, byte[] buffer, UIntPtr count);

    /// <summary>Opens the bus device (e.g. /dev/i2c-1) and returns its handle.</summary>
    public static int OpenBus(string busFileName)
    {
        if (Environment.OSVersion.Platform != PlatformID.Unix)
            throw new PlatformNotSupportedException("SMBus access needs the Linux i2c-dev interface.");
        if (string.IsNullOrEmpty(busFileName))
            throw new ArgumentException("No SMBus device selected.", nameof(busFileName));

        var handle = NativeOpen(busFileName, O_RDWR);
        if (handle < 0)
            throw new IOException($"Cannot open {busFileName}: {new Win32Exception(Marshal.GetLastWin32Error()).Message}");
        return handle;
    }

    public static void CloseBus(int handle)
    {
        if (handle >= 0)
            NativeClose(handle);
    }

    /// <summary>Sends <paramref name="length"/> bytes of <paramref name="data"/> to the slave at <paramref name="address"/>.</summary>
    public static int WriteBytes(int handle, int address, byte[] data, int length)
    {
        var status = SelectSlave(handle, address);
        if (status < 0)
            return status;
        var written = (int)NativeWrite(handle, data, (UIntPtr)(uint)length);
        return written < 0 ? -Marshal.GetLastWin32Error() : written;
    }

    /// <summary>Reads <paramref name="length"/> bytes from the slave at <paramref name="address"/> into <paramref name="buffer"/>.</summary>
    public static int ReadBytes(int handle, int address, byte[] buffer, int length)
    {
        var status = SelectSlave(handle, address);
        if (status < 0)
            return status;
        return Read(handle, buffer, length);
    }

    /// <summary>
    /// Reads the status register of the slave last addressed on this bus (one byte, returned as
    /// 0..255).
    /// </summary>
    public static int ReadStatusRegister(int handle)
    {
        var buffer = new byte[1];
        var read = Read(handle, buffer, 1);
        if (read < 0)
            return read;
        return read == 1 ? buffer[0] : -(int)Errno.EIO;
    }

    private static int SelectSlave(int handle, int address)
    {
        var result = NativeIoctl(handle, (UIntPtr)I2C_SLAVE, (IntPtr)address);
        return result < 0 ? -Marshal.GetLastWin32Error() : 0;
    }

    private static int Read(int handle, byte[] buffer, int length)
    {
        var read = (int)NativeRead(handle, buffer, (UIntPtr)(uint)length);
        return read < 0 ? -Marshal.GetLastWin32Error() : read;
    }

    private enum Errno
    {
        EIO = 5
    }
}

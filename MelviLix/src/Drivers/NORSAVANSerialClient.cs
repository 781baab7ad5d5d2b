/*
 * Drives a serial port as a connection: opening builds and opens a SerialPort from the stored
 * settings, then starts a read loop that keeps one BeginRead pending on the port's base stream at
 * a time. Each completed read hands the bytes to the attached Parser, or to OnReceiveAsync as a
 * trimmed copy, and only then issues the next read. Any failure in the loop goes through Reconnect
 * with a 3000 ms delay. Writes go synchronously to the same base stream. Static helpers list and
 * check ports on Linux and Windows and throw on any other platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using System.IO.Ports;
using MelviLix.Helpers.Hardware;
using System.Runtime.InteropServices;

namespace MelviLix.Drivers
{
    public abstract partial class NORSAVANSerialClient : DriverBaseParser
    {
        private readonly NodeBase _device;

        // Must be a field so we can dispose it and prevent leaks on retries
        private SerialPort _serialPort;

        /// <summary>
        /// Port name as used by SerialPort and by SerialPortExists; on Linux this is a device path,
        /// and a null value makes OpenAsync log and return without opening anything.
        /// </summary>
        private readonly string _port;
        private readonly int _baudRate;
        private readonly int _dataBits;
        private readonly Parity _parity;
        private readonly StopBits _stopBits;
        private readonly Handshake _handshake;

        private readonly int _reconnectTimeout = 30_000;

        /// <summary>
        /// Single 64 KiB receive buffer shared by every read; the parser receives this buffer
        /// directly, so its contents stay valid only until the next BeginRead is issued.
        /// </summary>
        private readonly byte[] _recBuffer = new byte[1024 * 64];

        protected NORSAVANSerialClient(NodeBase device, string serialPort, int baudRate, int dataBits, Parity parity,
            StopBits stopBits, Handshake handshake) : base(device)
        {
            _device = device;
            _port = serialPort;
            _baudRate = baudRate;
            _dataBits = dataBits;
            _parity = parity;
            _stopBits = stopBits;
            _handshake = handshake;
        }

        protected override async Task OpenAsync()
        {
            if (_port != null)
            {
                try
                {
                    // Handshake is set through the initializer because the SerialPort constructor
                    // used here takes no handshake argument.
                    _serialPort = new SerialPort(_port, _baudRate, _parity, _dataBits, _stopBits)
                    {
                        Handshake = _handshake
                    };
                    _serialPort.Open();
                }
                catch (Exception ex)
                {
                    // The half-built port is disposed and cleared so a later retry starts from a
                    // fresh instance; errors from Dispose are discarded so the original exception
                    // is the one reported.
                    try { _serialPort?.Dispose(); } catch { }
                    _serialPort = null;

                    string msg;
                    // Presence is checked first, so a missing device wins over an access error: a
                    // port that vanished and also raised UnauthorizedAccessException is reported
                    // as not available. The chosen message is thrown as an IOException with the
                    // original as inner exception.
                    if (!SerialPortExists(_port))
                        msg = $"Port {_port} is not available.";
                    else if (ex is UnauthorizedAccessException)
                        msg = $"Port {_port} access denied (check permissions / dialout group). {ex.Message}";
                    else
                        msg = $"Port {_port} could not be opened: {ex.Message}";

                    throw new System.IO.IOException(msg, ex);
                }

                // The read loop is armed before base.OpenAsync and ConnectionEstablished, so bytes
                // arriving during the rest of the open are already captured.
                WaitForData();
                await base.OpenAsync();
                ConnectionEstablished();
            }
            else
            {
                _device.Host.Server.Debug("Serial port not selected, aborting connection.");
            }
        }

        protected override async Task CloseAsync()
        {
            // Base close runs first, then the port is torn down; the field is set to null in
            // finally even if teardown throws, so WaitForData and the read callback see no port
            // afterwards.
            await base.CloseAsync();

            if (_serialPort != null)
            {
                try
                {
                    if (_serialPort.IsOpen)
                    {
                        // Attempt to drain/clear buffers before teardown
                        try
                        {
                            _serialPort.DiscardInBuffer();
                            _serialPort.DiscardOutBuffer();
                            _serialPort.BaseStream?.Close();
                            _serialPort.BaseStream?.Dispose();
                        }
                        catch
                        {
                        }

                        _serialPort.Close();
                    }

                    // Dispose runs whether or not the port was still open, so a port that closed
                    // on its own is released as well.
                    _serialPort.Dispose();
                }
                catch (Exception ex)
                {
                    _device.WriteDebug(DebugLogSourceType.Exception, ex.ToString());
                }
                finally
                {
                    _serialPort = null;
                }
            }
        }

        /// <summary>
        /// Writes the whole item synchronously; nothing in the method awaits, so the returned task
        /// is already complete and ct is not consulted.
        /// </summary>
        protected override async Task WriteItemAsync(QueueItem item, CancellationToken ct)
        {
            try
            {
                _serialPort.BaseStream.Write(item.Data, 0, item.Data.Length); // Mono's port stream runs one async call at a time: WriteAsync would wait behind the pending BeginRead
            }
            catch (Exception)
            {
                // Ignore errors during send (e.g., port already closed) to avoid unobserved exceptions
            }
        }

        private void WaitForData()
        {
            try
            {
                // Returning here leaves no read pending, which is how the loop stops once
                // CloseAsync has cleared the port.
                if(_serialPort == null) return;

                if (_serialPort.IsOpen)
                {
                    _serialPort.BaseStream.BeginRead(_recBuffer, 0, _recBuffer.Length, OnDataReceived, null);
                }
            }
            catch (Exception ex)
            {
                // A failure to start a read, for example on a stream that has just been closed,
                // schedules a reconnect after 3000 ms.
                Reconnect("WaitForData: " + ex, 3000);
            }
        }

        /// <summary>
        /// Asynchronous callback method called when data is received Serial port.
        /// </summary>
        /// <param name="asyncResult">Asynchronous result.</param>
        private void OnDataReceived(IAsyncResult asyncResult)
        {
            try
            {
                // The port is checked before EndRead: a cleared field, a closed port or a vanished
                // device path all lead to a reconnect and end this iteration of the loop.
                if ((_serialPort == null) || (!_serialPort.IsOpen) || !SerialPortExists(_port))
                {
                    Reconnect($"Open: Port {(_port)} is no longer available.", 3000);
                    return;
                }

                var bytesBuffered = _serialPort.BaseStream.EndRead(asyncResult);

                if (bytesBuffered <= 0) return;

                try
                {
                    // Prefer batched parsing when a parser is attached
                    if (Parser != null)
                    {
                        // Parsing is awaited synchronously on the callback thread, so the next
                        // BeginRead is not issued until the parser is done with _recBuffer;
                        // issuing it earlier would let new bytes overwrite data still being
                        // parsed.
                        Parser.ParseAsync(this, _recBuffer, bytesBuffered).GetAwaiter().GetResult();
                    }
                    else
                    {
                        // Copy once to provide server-side parsing with a tight-sized array
                        var receivedBytes = new byte[bytesBuffered];
                        // Only the first bytesBuffered bytes are valid; a 12-byte read, for
                        // example, yields a 12-element array instead of the 64 KiB buffer.
                        Array.Copy(_recBuffer, receivedBytes, bytesBuffered);
                        OnReceiveAsync(receivedBytes).GetAwaiter().GetResult();
                    }

                    // Keep the single-flight async read loop alive only on success
                    WaitForData();
                }
                catch (Exception ex)
                {
                    // Route processing errors through the reconnect policy; don't loop silently
                    Reconnect($"{nameof(OnDataReceived)}: {ex}", 3000);
                }
            }
            catch (Exception ex)
            {
                Reconnect($"{nameof(OnDataReceived)}: {ex}", 3000);
            }
        }

        private static List<string> GetPortNamesLinux()
        {
            // Runs ls on the by-path directory and prefixes each output line with that directory,
            // so an entry X becomes /dev/serial/by-path/X; these full paths are what
            // SerialPortExists later checks with File.Exists.
            return OS.StartProcessLines("ls", $"/dev/serial/by-path/", "")
                .Select(line => $"/dev/serial/by-path/{line}").ToList();
        }

        /// <summary>
        /// Get available ports
        /// </summary>
        /// <returns>A list of available port names.</returns>
        public static List<string> GetPortNames()
        {
            List<string> ports;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                ports = GetPortNamesLinux();
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                ports = GetPortNamesWindows();
            else
                throw new PlatformNotSupportedException("Serial ports are supported only on Linux and Windows.");

            // Names are sorted in place after enumeration, so callers get them in ordinal string
            // order on both platforms, not in the order the OS listed them.
            ports.Sort();
            return ports;
        }

        /// <summary>
        /// Checks if provided COM Port exists
        /// </summary>
        /// <param name="comPort">ComPort to check</param>
        /// <returns>true if exists, false if not</returns>
        public static bool SerialPortExists(string comPort)
        {
            // On Linux existence is a file check on the path itself, so a port name must be a full
            // device path; on Windows the name must equal one of the enumerated names exactly,
            // compared case-sensitively.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return System.IO.File.Exists(comPort);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return GetPortNamesWindows().Any(x => x == comPort);

            throw new PlatformNotSupportedException("Serial ports are supported only on Linux and Windows.");
        }
    }
}

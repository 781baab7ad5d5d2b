using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace MelviLix.Drivers
{
    public abstract partial class NORSAVANSerialClient
    {
        /// <summary>
        /// COM port names the system reports (COM1, COM3, ...), each once.
        /// </summary>
        private static List<string> GetPortNamesWindows()
        {
            return SerialPort.GetPortNames().Distinct().ToList();
        }
    }
}

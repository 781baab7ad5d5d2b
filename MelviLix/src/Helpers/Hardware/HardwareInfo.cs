namespace MelviLix.Helpers.Hardware
{
    /// <summary>
    /// The controller hardware the server runs on (IServer.HardwareInfo).
    /// </summary>
    public class HardwareInfo
    {
        public string MachineID { get; set; }

        public string ControllerType { get; set; }

        public string ControllerSerial { get; set; }

        public string OSSerial { get; set; }
    }
}

using System;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class DevicesLog : Log.Common.LogDataCommon
    {
        public DevicesLog()
        {
        }

        public DevicesLog(Common.MessageType type, string assembly, string device, string message) :
            base(type, assembly, message)
        {
            this.Device = device;
        }
        public string Device { get; set; }
        public string TimeString { get { return Time.ToShortDateString() + " " + Time.ToShortTimeString(); } }

        public static string TableName { get { return "Devices"; } }
        public override string ToString()
        {
            return TableName + " : " + Time.ToString() + " : " + Type.ToString() + " : " + Device + " : " + Message;
        }
    }
}

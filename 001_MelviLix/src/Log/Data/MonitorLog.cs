using System;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class MonitorLog : Log.Common.LogDataCommon
    {
        public MonitorLog(MonitorLogSourceType type, string path, string name, string value) :
            base(Common.MessageType.Event, "MelviLix", "")
        {
            this.SourceType = type;
            this.Path = path;
            this.Name = name;
            this.Value = value;
        }

        public MonitorLog()
        {
        }

        public MonitorLogSourceType SourceType
        {
            get;
            set;
        }
        public string Path { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public static string TableName { get { return "Monitor"; } }
        public static bool LoggingEnabled { get; set; }

        public override string ToString()
        {
            return TableName + " : " + Time.ToString() + " : " + Path + " : "
                + Name + " : " + Value;
        }
    }
}

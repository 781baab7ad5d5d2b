using System;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class AdminLog : Log.Common.LogDataCommon
    {
        public AdminLog()
        {
        }

        public AdminLog(AdminLogSourceType type, string user, string message) :
            base(Common.MessageType.Event, "MelviLix", message)
        {
            this.SourceType = type;
            this.User = user;
        }
        public string User { get; set; }

        public static string TableName { get { return "Admin"; } }

        public AdminLogSourceType SourceType
        {
            get;
            set;
        }
        public byte[]? Data
        {
            get;
            set;
        }

        public override string ToString()
        {
            return TableName + " : " + Time.ToString() + " : " + User + " : " +
                SourceType.ToString() + " : " + Message;
        }
    }
}

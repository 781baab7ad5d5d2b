using System;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class UsersLog : Log.Common.LogDataCommon
    {
        public UsersLog(UserLogSourceType type, string user, string message) :
            base(Common.MessageType.Event, "MelviLix", message)
        {
            this.SourceType = type;
            this.User = user;
        }

        public UsersLog()
        {
        }

        public UserLogSourceType SourceType
        {
            get;
            set;
        }
        public string User { get; set; }

        public static string TableName { get { return "Users"; } }

        public override string ToString()
        {
            return TableName + " : " + Time.ToString() + " : " + User + " : " +
                SourceType.ToString() + " : " + Message;
        }
    }
}

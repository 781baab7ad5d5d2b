using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelviLix.Drivers.Matter
{
    public class CommandMessage
    {
        public CommandMessage(string messageId, string command, Dictionary<string, object> args = null, CommandMessage onSuccessCommand = null)
        {
            MessageId = messageId;
            Command = command;
            Args = args;
            OnSuccessCommand = onSuccessCommand;
        }
        
        /// <summary>
        /// a unique message identifier. The server MUST send the result to the command to the client, so this message_id can be used to associate a result with a command
        /// </summary>
        [JsonProperty("message_id", Required = Required.Always)]
        public string MessageId { get; set; }

        /// <summary>
        /// command to execute on the server
        /// </summary>
        [JsonProperty("command", Required = Required.Always)]
        public string Command { get; set; }

        /// <summary>
        /// (optional) dictionary of arguments to send along with the command
        /// </summary>
        [JsonProperty("args", Required = Required.AllowNull, NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> Args { get; set; }

        [JsonIgnore] public CommandMessage OnSuccessCommand { get; set; }
    }
}

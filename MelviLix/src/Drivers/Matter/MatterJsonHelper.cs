using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelviLix.Drivers.Matter
{
    public static class MatterJsonHelper
    {
        public static string AssembleJsonPackage(CommandMessage serverCommandMessage)
        {
            // Special Exception for Set Config for Core Commands, because the Matter Python server workes with these null values
            // this fix should not affect usage of other packages in the future.
            if (serverCommandMessage.Args != null && serverCommandMessage.Args.TryGetValue("payload", out var argument) && argument == null)
            {
                serverCommandMessage.Args["payload"] = new Newtonsoft.Json.Linq.JObject();
            }
            
            return JsonConvert.SerializeObject(serverCommandMessage, Formatting.Indented);
        }
        
        public static Dictionary<string, object> ObjectToDictionary(object obj)
        {
            if (obj == null)
                return null;

            var dict = new Dictionary<string, object>();
            var props = obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (var prop in props)
            {
                string key = char.ToLower(prop.Name[0]) + prop.Name.Substring(1);
                dict[key] = prop.GetValue(obj);
            }
            return dict;
        }
    }
}

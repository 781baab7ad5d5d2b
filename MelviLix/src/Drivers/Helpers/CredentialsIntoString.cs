/*
 * Expands the %u, %p and %ip placeholders in a URL template. A null or empty URL gives an empty
 * string.
 */
using System;

namespace MelviLix.Drivers.Helpers;

public static class CredentialsIntoString
{
    public static string BuildString(string url, string userName, string password, string ip)
    {
        //replace simple credential parapmeteres in URL
        if (String.IsNullOrEmpty(url)) return "";
        
        var tmpStr = url;
        if (tmpStr.Contains("%u") && !String.IsNullOrEmpty(userName)) tmpStr = tmpStr.Replace("%u", userName);
        if (tmpStr.Contains("%p") && !String.IsNullOrEmpty(password)) tmpStr = tmpStr.Replace("%p", password);
        if (tmpStr.Contains("%ip") && !String.IsNullOrEmpty(ip)) tmpStr = tmpStr.Replace("%ip", ip);

        return tmpStr;
    }
}

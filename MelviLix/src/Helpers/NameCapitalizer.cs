/*
 * Upper-cases the first character, then inserts spaces at word boundaries, turning
 * "parseHTTPResponse2" into "Parse HTTP Response 2".
 */
using System.Text.RegularExpressions;

namespace MelviLix.Helpers;

public static class NameCapitalizer
{
    /// <summary>
    /// An empty source makes Substring(0, 1) throw.
    /// </summary>
    public static string SplitCamelCase(string source)
    {
        // Make the first letter uppercase
        source = source.Substring(0, 1).ToUpper() + source.Substring(1);

        Regex _regex = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

        return _regex.Replace(source, " ");
    }
}

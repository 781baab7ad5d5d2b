/*
 * Treats a buffer as complete once it holds at least one '{' and as many '}', counting only braces
 * outside JSON strings.
 */
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.Parsers
{
    public class JsonObjectParser : ParserBase
    {
        public override bool IsCommandComplete(byte[] buffer, int length)
        {
            var open = 0;
            var close = 0;
            var inString = false;
            var escape = false;
            for (var i = 0; i < length; i++)
            {
                var el = buffer[i];
                if (escape) { escape = false; continue; }
                // Inside a string a backslash skips the next byte, so an escaped quote does not
                // end the string.
                if (inString && el == '\\') { escape = true; continue; }
                if (el == '"') { inString = !inString; continue; }
                if (inString) continue;
                if (el == '{') open++;
                if (el == '}') close++;
            }
            // Only counts matter, not nesting order: {"a":"}"} counts one open and one close,
            // because the brace in the string is ignored.
            return open > 0 && open == close;
        }
    }
}

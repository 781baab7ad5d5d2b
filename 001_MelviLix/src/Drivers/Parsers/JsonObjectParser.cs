using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.Parsers
{
    public class JsonObjectParser : ParserBase
    {
        public override bool IsCommandComplete(byte[] buffer, int length)
        {
            var open = 0;
            var close = 0;
            for (var i = 0; i < length; i++)
            {
                var el = buffer[i];
                if (el == '{') open++;
                if (el == '}') close++;
            }
            return open > 0 && open == close;
        }
    }
}

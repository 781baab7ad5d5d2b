/*
 * Reports a command complete by passing the stored terminator and the length to the base EndsWith
 * check.
 */
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.Parsers
{
    public class LineParser : ParserBase
    {
        private readonly byte[] mEndsWith;

        public LineParser(byte[] endsWith)
        {
            mEndsWith = endsWith;
        }

        public override bool IsCommandComplete(byte[] buffer, int length)
        {
            return EndsWith(buffer, mEndsWith, length);
        }
    }
}

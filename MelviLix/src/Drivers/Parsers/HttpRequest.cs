/*
 * Decides whether a growing byte buffer holds a whole HTTP message. When the buffer ends with a
 * blank line, the header size and any Content-Length are kept in public fields across calls. A
 * later call whose length reaches header plus body returns true and resets both fields.
 */
using System.Linq;
using System.Text;
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.Parsers
{
    public class HttpRequest : ParserBase
    {
        private readonly byte[] mHeaderEnd = { 0x0D, 0x0A, 0x0D, 0x0A };
        public static string EOL = "\r\n";

        public int HeaderLength = 0;
        public int ContentLength = 0;

        public override bool IsCommandComplete(byte[] buffer, int length)
        {
            var foundEnd = 0;
            if (length >= mHeaderEnd.Length)
            {
                // Compares the last four bytes with the terminator, back to front; only a count of
                // four means the buffer ends exactly at the blank line.
                foundEnd += mHeaderEnd.Where((t, i) => buffer[length - 1 - i] == mHeaderEnd[mHeaderEnd.Length - 1 - i]).Count();
            }

            if (foundEnd == mHeaderEnd.Length)
            {
                HeaderLength = length;
                var str = Encoding.ASCII.GetString(buffer, 0, length);
                var headers = str.Split(new string[] { EOL }, System.StringSplitOptions.None);
                foreach (var header in headers)
                {
                    // Matching ignores case and the value after the first colon is used; an
                    // unparsable value leaves ContentLength unchanged.
                    if (header.ToLower().Contains("content-length"))
                    {
                        var colon = header.IndexOf(':');
                        int value;
                        if (colon >= 0 && int.TryParse(header.Substring(colon + 1).Trim(), out value))
                        {
                            ContentLength = value;
                        }
                    }
                }
            }

            // For example, a 60-byte header with Content-Length: 10 returns false until a call
            // with length 70; with no Content-Length, the same call completes.
            if (length == HeaderLength + ContentLength)
            {
                HeaderLength = 0;
                ContentLength = 0;
                return true;
            }

            return false;
        }
    }
}

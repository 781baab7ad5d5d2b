using System;

namespace MelviLix.Services.Network
{
    public class ConsoleHelpers
    {
        public static string StringExtract(string text, string starString, string endString = null)
        {
            // extract a segment of text with starting and ending markers
            if (text == null)
            {
                return null;
            }
            try
            {
                if (text.IndexOf(starString, StringComparison.Ordinal) == -1) return null;
                int startIndex = text.IndexOf(starString, StringComparison.Ordinal) + starString.Length;
                int endMinusStart = (endString == null ? text.Length : text.IndexOf(endString, startIndex, StringComparison.Ordinal)) - startIndex;
                return text.Substring(startIndex, endMinusStart);
            }
            catch
            {
                return null;
            }
        }
    }
}

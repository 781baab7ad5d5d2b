/*
 * Cuts out the text between a start marker and an optional end marker, or returns null.
 */
using System;

namespace MelviLix.Services.Network
{
    public class ConsoleHelpers
    {
        public static string StringExtract(string text, string startString, string endString = null)
        {
            // extract a segment of text with starting and ending markers
            if (text == null)
            {
                return null;
            }
            try
            {
                if (text.IndexOf(startString, StringComparison.Ordinal) == -1) return null;
                int startIndex = text.IndexOf(startString, StringComparison.Ordinal) + startString.Length;
                // E.g. "a=[5]", "[", "]": start 3, end 4, length 1 gives "5"; a missing end gives
                // -1 and a negative length, so Substring throws and the catch returns null.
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

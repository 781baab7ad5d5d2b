// STAND-IN for SIPSorcery.Sys string helpers (SIPSorcery is not served on NuGet); only the
// member MelviLix calls: string.IsNullOrBlank().
namespace SIPSorcery.Sys
{
    public static class StringExtensions
    {
        /// <summary>True for null, empty or whitespace-only text.</summary>
        public static bool IsNullOrBlank(this string text)
        {
            return text == null || text.Trim().Length == 0;
        }
    }
}

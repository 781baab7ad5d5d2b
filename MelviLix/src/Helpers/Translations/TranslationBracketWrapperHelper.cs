/*
 * Marks text as a translation key by wrapping it in double brackets, optionally with a fallback
 * text after a double colon. Unwrap strips that marking back to the bare key.
 */
namespace MelviLix.Helpers.Translations;

public static class TranslationBracketWrapperHelper
{
    private const string StartBracket = "[[";
    private const string EndBracket = "]]";
    private const string FallbackTextDelimiter = "::";

    public static string Wrap(string input, string? fallbackText = null)
    {
        if (string.IsNullOrWhiteSpace(input))
            return input;

        // Input that is already marked, or any text containing the delimiter, is returned
        // unchanged, so wrapping twice does nothing and a given fallback is dropped.
        if ((input.StartsWith(TranslationBracketWrapperHelper.StartBracket) && input.EndsWith(TranslationBracketWrapperHelper.EndBracket)) ||
            input.Contains(FallbackTextDelimiter))
            return input;

        if (!string.IsNullOrEmpty(fallbackText))
            return $"{StartBracket}{input}{FallbackTextDelimiter}{fallbackText}{EndBracket}";

        return StartBracket + input + EndBracket;
    }

    public static string Unwrap(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;

        if (input.StartsWith(TranslationBracketWrapperHelper.StartBracket) && input.EndsWith(TranslationBracketWrapperHelper.EndBracket) && input.Length > 2)
        {
            // For example, "[[Save::Store]]" gives the inner text "Save::Store" and returns
            // "Save", while "[[Save]]" returns "Save".
            var innerText = input.Substring(StartBracket.Length, input.Length - (StartBracket.Length + EndBracket.Length));
            int delimiterIndex = innerText.IndexOf(FallbackTextDelimiter);
            return delimiterIndex < 0 ? innerText : innerText.Substring(0, delimiterIndex);
        }

        return input;
    }
}

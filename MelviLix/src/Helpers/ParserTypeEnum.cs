/*
 * Parsing formats: plain text, JSON or XML; Text is the default.
 */
namespace MelviLix.Helpers
{
    public enum ParserTypeEnum
    {
        Text,
        Json,
        Xml
    }
}

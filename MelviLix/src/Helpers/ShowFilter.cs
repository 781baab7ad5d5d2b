/*
 * Member selections to show, combining functions with readable or writable properties.
 */
namespace MelviLix.Helpers
{
    public enum ShowFilter
    {
        Functions,
        ReadableProperties,
        WritableProperties,
        ReadableAndWritableProperties,
        FunctionsAndWritableProperties
    }
}

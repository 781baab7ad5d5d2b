/*
 * Maps one value name string to another during conversion of stored names.
 */
namespace MelviLix.Obsolete
{
    public interface IConvertValueName
    {
        string ConvertValueName(string name);
    }
}

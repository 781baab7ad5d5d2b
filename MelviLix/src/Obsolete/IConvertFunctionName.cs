/*
 * Maps one function name string to another; the member name keeps its spelling.
 */
namespace MelviLix.Obsolete
{
    public interface IConvertFunctionName
    {
        string ConvertFuntionName(string name);
    }
}

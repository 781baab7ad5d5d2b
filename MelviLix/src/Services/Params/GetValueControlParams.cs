/*
 * Plain class without serialization attributes, holding an object name and a control name.
 */
namespace MelviLix.Services.Params;

public class GetValueControlParams
{
    public string objectName;
    public string controlName;
}

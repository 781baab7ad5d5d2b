/*
 * Carries an object name and a value name with display metadata: texts for true and false, a unit,
 * minimum and maximum as doubles, decimal places, and a list of EnumItem descriptions. Nothing
 * here checks that MinValue stays below MaxValue.
 */
using System.Runtime.Serialization;
using MelviLix.ValueTypes;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class SetValueUnitsParams
{
    [DataMember] public string objectName;
    [DataMember] public string valueName;
    [DataMember] public string TextTrue;
    [DataMember] public string TextFalse;
    [DataMember] public string Unit;
    [DataMember] public double MaxValue;
    [DataMember] public double MinValue;
    [DataMember] public int DecimalPlaces;
    [DataMember] public System.Collections.Generic.List<EnumItem> Descriptions;
}

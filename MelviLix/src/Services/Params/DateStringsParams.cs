/*
 * Data contract with Year, Month and Day as plain ints, none of them range-checked.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class DateStringsParams
{
    [DataMember] public int Year;
    [DataMember] public int Month;
    [DataMember] public int Day;
}

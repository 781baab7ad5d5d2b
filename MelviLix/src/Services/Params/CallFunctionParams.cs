/*
 * Names an object and a function, carries a string array, and nests further CallFunctionParams so
 * calls can form a tree.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[DataContract(Namespace = "WebService")]
public class CallFunctionParams
{
    [DataMember] public string objectName;
    [DataMember] public string functionName;
    [DataMember] public string[] value;
    [DataMember] public CallFunctionParams[] parameters;
}

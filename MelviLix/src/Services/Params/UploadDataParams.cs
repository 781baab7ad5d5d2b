/*
 * Holds a byte array with long offset and length members; unlike its siblings, its contract sets
 * no namespace.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Services.Params;

[Serializable]
[DataContract]
public class UploadDataParams
{
    [DataMember] public long length;
    [DataMember] public long offset;
    [DataMember] public byte[] bytes;
}

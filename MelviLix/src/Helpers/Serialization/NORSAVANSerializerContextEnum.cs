/*
 * Two serializer contexts, Default and Db; Default is zero.
 */
namespace MelviLix.Helpers.Serialization
{
    public enum NORSAVANSerializerContextEnum
    {
        Default,
        Db
    }
}

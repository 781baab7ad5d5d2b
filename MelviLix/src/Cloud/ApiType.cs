/*
 * Names two API kinds, Google Smart Home and Alexa.
 */
namespace MelviLix.Cloud
{
    public enum ApiType
    {
        GoogleSmartHome,
        Alexa
    }
}

/*
 * Three Android start choices; False is zero, so it is the default value.
 */
namespace MelviLix.Client.Actions
{
    public enum AndroidProgStartEnable
    {
        False = 0,
        Program = 1,
        URL = 2
    }
}

/*
 * Container restart choices; No is zero, so it is the default.
 */
namespace MelviLix.Docker
{
    public enum DockerRestartPolicy
    {
        No,
        OnFailure,
        Always,
        UnlessStopped,
    }
}

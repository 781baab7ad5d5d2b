namespace MelviLix.Docker;

public class DockerPortBinding
{
    public required int HostPort { get; init; }
    public required int ContainerPort { get; init; }

    /// <summary>
    /// "tcp" or "udp".
    /// </summary>
    public string Protocol { get; init; } = "tcp";
}

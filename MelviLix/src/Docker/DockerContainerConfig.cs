/*
 * Describes one container to create: image source, container and display names, optional user,
 * port bindings, bind mounts, environment variables, network mode, healthcheck and restart policy.
 * All members are init-only. Required ones must be given in the object initializer, or the code
 * does not compile.
 */
namespace MelviLix.Docker;

public class DockerContainerConfig
{
    public required string ImageSource { get; init; }
    public required string ContainerName { get; init; }
    public required string DisplayName { get; init; }

    public string? User { get; init; }

    /// <summary>
    /// These collections start empty, so callers can add entries without checking for null.
    /// </summary>
    public List<DockerPortBinding> PortBindings { get; init; } = new();
    public List<DockerBindMount> BindMounts { get; init; } = new();
    public Dictionary<string, string> EnvironmentVariables { get; init; } = new();

    public string? NetworkMode { get; init; }
    public DockerHealthcheck? Healthcheck { get; init; }
    public DockerRestartPolicy? RestartPolicy { get; init; }
}

public class DockerBindMount
{
    public required string HostPath { get; init; }
    public required string ContainerPath { get; init; }
}

public class DockerHealthcheck
{
    /// <summary>
    /// Healthcheck test command as Docker expects: ["CMD", "/bin/hc"]
    /// </summary>
    public required IReadOnlyList<string> Test { get; init; }

    /// <summary>
    /// Unless set, the interval and timeout are each 30 seconds, there is no start period, and
    /// three retries are allowed.
    /// </summary>
    public TimeSpan Interval { get; init; } = TimeSpan.FromSeconds(30);
    public TimeSpan Timeout { get; init; } = TimeSpan.FromSeconds(30);
    public TimeSpan StartPeriod { get; init; } = TimeSpan.Zero;

    public int Retries { get; init; } = 3;
}

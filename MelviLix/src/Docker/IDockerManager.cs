/*
 * Reports hardware support, lists container configs, and builds a container for one config, with
 * an optional callback for its output.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Docker
{
    public interface IDockerManager
    {
        bool IsHardwareSupported { get; }
        IEnumerable<DockerContainerConfig> Containers { get; }
        IDockerContainer GetContainer(DockerContainerConfig config, string logSource, Action<string> onContainerOutput = null);
    }
}

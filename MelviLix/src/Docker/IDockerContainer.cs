/*
 * Container lifecycle calls: InitializeAsync reports success as a bool, and WaitForHealthyAsync
 * takes a timeout and an optional cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Docker
{
    public interface IDockerContainer
    {
        Task<bool> InitializeAsync();
        Task StartAsync();
        Task StopAsync();
        Task WaitForHealthyAsync(TimeSpan timeout, CancellationToken ct = default);
    }
}

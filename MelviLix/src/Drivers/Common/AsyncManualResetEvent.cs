/*
 * Provides an awaitable flag: waiters await the task of the current TaskCompletionSource, Set
 * completes it, and Reset swaps in a new incomplete source so later waiters block again.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Drivers.Common;

public class AsyncManualResetEvent
{
    private volatile TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

    public Task Task => _tcs.Task;

    public void Set() => _tcs.TrySetResult(true);

    /// <summary>Waits until set; throws OperationCanceledException when <paramref name="ct"/> is cancelled first.</summary>
    public async Task WaitAsync(CancellationToken ct)
    {
        var cancelled = new TaskCompletionSource<bool>();
        // The registration cancels a private source when the token fires. The outer await returns
        // whichever task finishes first, and the inner await then either completes or rethrows the
        // cancellation. Disposing the registration stops it firing after the wait ends.
        using (ct.Register(() => cancelled.TrySetCanceled()))
            await await Task.WhenAny(Task, cancelled.Task);
    }

    public void Reset()
    {
        TaskCompletionSource<bool> currentTcs;
        do
        {
            currentTcs = _tcs;
        }
        // Only a completed source is replaced. CompareExchange retries if another thread swapped
        // _tcs between the read and the exchange.
        while (currentTcs.Task.IsCompleted &&
               Interlocked.CompareExchange(ref _tcs, new TaskCompletionSource<bool>(), currentTcs) != currentTcs);
    }
}

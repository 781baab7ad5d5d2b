using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Drivers.Common;

public class AsyncManualResetEvent
{
    private volatile TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

    public Task Task => _tcs.Task;

    public void Set() => _tcs.TrySetResult(true);

    public void Reset()
    {
        TaskCompletionSource<bool> currentTcs;
        do
        {
            currentTcs = _tcs;
        }
        while (currentTcs.Task.IsCompleted &&
               Interlocked.CompareExchange(ref _tcs, new TaskCompletionSource<bool>(), currentTcs) != currentTcs);
    }
}

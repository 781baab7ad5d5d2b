using MelviLix.Drivers.SendQueue;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Timers;

namespace MelviLix.Drivers.Common;

public abstract class DriverBase : IDriver
{
    /// <summary>
    /// Gets the node object associated with this driver
    /// </summary>
    public readonly NodeBase NodeObject;

    public volatile bool Connected;
    public volatile bool Disconnecting;

    internal CancellationTokenSource AbortSource;
    internal CancellationTokenSource AbortReconnectSource;

    private Task _senderTask;
    private Queue _senderQueue;
    private readonly object _senderLock;
    private QueueItem _lastPacket;
    private AsyncManualResetEvent _resumeSignal;
    private AsyncManualResetEvent _queueEmptySignal;

    private Task _readerTask;
    private Queue _readerQueue;

    private SemaphoreSlim _semaphore;

    //list of items to send on open
    private List<QueueItem> _reconnectQueue;

    //Reconnect Loop Control
    private bool _reconnectRequested;
    private int _reconnectInterval;
    private readonly object _reconnectLock;
    public Task ReconnectTask;

    protected abstract Task WriteItemAsync(QueueItem data, CancellationToken ct);

    /// <summary>
    /// Start-up the driver
    /// </summary>
    /// <returns></returns>
    public abstract Task StartAsync();

    /// <summary>
    /// Closes the driver
    /// </summary>
    /// <remarks>This should stop the recieve funcion, call CloseRead, and close the write first</remarks>
    public abstract Task StopAsync();

    /// <summary>
    /// Driver constructor
    /// </summary>
    /// <param name="device">Device this driver is for</param>
    protected DriverBase(NodeBase device)
    {
        NodeObject = device;
        _senderLock = new object();
        _semaphore = new SemaphoreSlim(1);
        _reconnectInterval = 3000;
        _reconnectLock = new object();
        ReconnectTask = Task.CompletedTask;
    }

    /// <summary>
    /// delay after sending something before we can send more
    /// </summary>
    public virtual int WriteDelay => 0;

    /// <summary>
    /// delay before reading more (readlist)
    /// </summary>
    public virtual int ReadDelay => 0;

    public virtual DebugType DebugEncoding => DebugType.Bytes;

    protected virtual bool OneSenderAtATime => false;

    public async Task<QueueItem> GetLastPacketAsync()
    {
        await _semaphore.WaitAsync(AbortSource?.Token ?? CancellationToken.None);
        try
        {
            return _lastPacket;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// If the driver will be receiving commands through <see cref="GetReadItems"/>
    /// </summary>
    public virtual bool CyclicalRead => false;

    /// <summary>
    /// Override this to use <see cref="CyclicalRead"/>.
    /// </summary>
    /// <returns></returns>
    public virtual List<QueueItem> GetReadItems()
    {
        return [];
    }

    public async Task ConnectAsync()
    {
        NodeObject.LogDeviceExceptions(true);

        //open the ability to abort the reconnect sleep loop
        AbortReconnectSource = new CancellationTokenSource();

        Disconnecting = false;
        if (!Connected)
        {
            try
            {
                await OpenAsync();
            }
            catch (Exception ex)
            {
                Reconnect($"Open: {ex.Message}", 30000);
            }
        }
    }

    /// <summary>
    /// Disconnect the driver
    /// </summary>
    public async Task DisconnectAsync()
    {
        //Cancel the reconnect sleep loop and dispose abortRetryTokenSource
        if (AbortReconnectSource != null)
        {
            AbortReconnectSource.Cancel();
        }

        if (AbortReconnectSource != null)
        {
            AbortReconnectSource.Dispose();
            AbortReconnectSource = null;
        }

        if (!Disconnecting)
        {
            Disconnecting = true;
            if (Connected)
            {
                var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                await WaitForQueueToEmptyAsync(timeoutToken.Token);
            }

            await CloseAsync();
        }
    }

    /// <summary>
    /// Just connect, don't worry about this regardless of current connected state
    /// </summary>
    protected virtual async Task OpenAsync()
    {
        if (!Connected)
        {
            Connected = true;
            _senderQueue = Queue.Synchronized(new Queue());
            AbortSource = new CancellationTokenSource();
            _resumeSignal = new AsyncManualResetEvent();
            _queueEmptySignal = new AsyncManualResetEvent();
            _queueEmptySignal.Set();

            _readerQueue = Queue.Synchronized(new Queue());

            await _semaphore.WaitAsync(AbortSource.Token);
            try
            {
                _lastPacket = null;
            }
            finally
            {
                _semaphore.Release();
            }

            await StartAsync();
        }
    }

    /// <summary>
    /// Disconnect, don't worry about current connection state
    /// </summary>
    protected virtual async Task CloseAsync()
    {
        if (Connected)
        {
            Connected = false;
            await StopAsync();

            if (NodeObject is NodeBaseDevice device)
            {
                device.ConnectionDropped();
            }
        }

        //stop reading before closing
        if (AbortSource != null)
        {
            AbortSource.Cancel();
        }

        _resumeSignal?.Set(); // releases the lock if we were waiting on an ack

        if (_readerTask != null)
        {
            await _readerTask;
            _readerTask.Dispose();
            _readerTask = null;
        }

        if (_readerQueue != null)
        {
            _readerQueue.Clear();
            _readerQueue = null;
        }

        if (_senderTask != null)
        {
            await _senderTask;
            _senderTask.Dispose();
            _senderTask = null;
        }

        if (_senderQueue != null)
        {
            _senderQueue.Clear();
            _senderQueue = null;
        }

        if (AbortSource != null)
        {
            AbortSource.Dispose();
            AbortSource = null;
        }

        await _semaphore.WaitAsync(AbortSource?.Token ?? CancellationToken.None);
        try
        {
            if (_lastPacket != null)
            {
                _lastPacket.Stop();
                _lastPacket = null;
            }
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public void Reconnect(string reason, int interval = 3000)
    {
        lock (_reconnectLock)
        {
            _reconnectRequested = true;
            _reconnectInterval = interval;

            // Only start a reconnect loop if not already running and not disconnecting by user
            if (!ReconnectTask.IsCompleted || Disconnecting)
                return;

            if (!string.IsNullOrEmpty(reason))
            {
                NodeObject.WriteDebug(DebugLogSourceType.Info, "Reconnect", reason);
                NodeObject.DeviceException("[ErrorConnecting] " + reason);
            }
            ReconnectTask = Task.Run(ReconnectAsync);
        }
    }

    private async Task ReconnectAsync()
    {
        // Loop while abort token is still valid and reconnection requested and not disconnecting
        while (true)
        {
            int currentInterval;
            lock (_reconnectLock)
            {
                _reconnectRequested = false; // Clear request; will be set again on failure if needed
                currentInterval = _reconnectInterval;
            }

            try
            {
                NodeObject.LogDeviceExceptions(false);
                try { await CloseAsync(); }
                catch (Exception ex)
                {
                    NodeObject.WriteDebug(DebugLogSourceType.Exception,
                        $"CloseAsync failed during reconnect: {ex}");
                }

                // Backoff delay
                if (currentInterval > 0 && AbortReconnectSource != null)
                    await Task.Delay(currentInterval, AbortReconnectSource.Token);

                // Bail out if disconnecting
                if (Disconnecting)
                    break;

                // Reconnect
                await OpenAsync();

                if (Connected)
                {
                    // Success!
                    lock (_reconnectLock)
                    {
                        _reconnectRequested = false;
                    }
                    break; // Exit the reconnection loop on success
                }
            }
            catch (OperationCanceledException)
            {
                WriteDebug(DebugLogSourceType.Exception, "Reconnect operation was aborted.");
                break;
            }
            catch (Exception ex)
            {
                WriteDebug(DebugLogSourceType.Exception, $"Reconnect exception: {ex}");
                if (currentInterval <= 0)
                    currentInterval = 3000;

                lock (_reconnectLock)
                {
                    _reconnectRequested = true;
                }
            }

            // If another reconnect was requested during this attempt, loop again
            // Otherwise break and exit (leaving loop will mark ReconnectTask completed)
            lock (_reconnectLock)
            {
                if (!_reconnectRequested || Disconnecting)
                    break;
            }
        }
    }

    public void ConnectionEstablished()
    {
        if (NodeObject is NodeBaseDevice device)
        {
            device.ConnectionEstablished();
        }

        if (CyclicalRead)
        {
            _ = Task.Run(ProcessReadListTaskAsync);
        }

        if (_reconnectQueue == null)
            return;
        // loop through the reconnectQueue and enqueue them to be sent.
        foreach (var item in _reconnectQueue)
        {
            Enqueue(item);
        }
        _reconnectQueue.Clear();
        _reconnectQueue = null;
    }

    public async Task WriteAsync(string name, byte[] data)
    {
        if (Disconnecting)
            return;

        if (!Connected)
        {
            Reconnect("Device not connected");
            return;
        }

        var item = new RawQueueItem(name, data);
        await WriteAsync(item);
    }

    public void Enqueue(QueueItem item)
    {
        if (Disconnecting)
            return;

        if (!Connected)
        {
            Reconnect("Device not connected");
            return;
        }

        if (!OneSenderAtATime)
        {
            var idle = _queueEmptySignal.Task.IsCompleted; // set when a loop found the queue empty; that loop may not have completed yet
            _queueEmptySignal.Reset();
            _senderQueue?.Enqueue(item);
            if (_senderTask == null || _senderTask.IsCompleted || idle)
                _senderTask = SenderAsync();

            return;  // multiple SenderAsync loops are OK
        }

        TaskCompletionSource<bool>? tcs = null;  // created only if we need to start a new loop
        lock (_senderLock)
        {
            _queueEmptySignal.Reset();
            _senderQueue?.Enqueue(item);

            if (_senderTask == null || _senderTask.IsCompleted)
            {
                // Kick off a new loop, synchronously
                tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _senderTask = tcs.Task;
            }
            // else: another loop already running; our item will be serviced by that loop
        }

        // Start the loop OUTSIDE the lock (no await needed now!)
        if (tcs is not null)
            SenderAsync(tcs);
    }


    public async Task ResendAsync(QueueItem item, int waitTime)
    {
        try
        {
            if (!Connected || Disconnecting)
                return;

            if (waitTime > 0)
                await Task.Delay(waitTime, AbortSource?.Token ?? CancellationToken.None);

            if (!Connected || Disconnecting)
                return;
            await WriteAsync(item);
        }
        catch (OperationCanceledException)
        {
            WriteDebug(DebugLogSourceType.Exception, "Resend operation was canceled.");
        }
    }

    public async Task ResumeAsync()
    {
        await _semaphore.WaitAsync(AbortSource?.Token ?? CancellationToken.None);
        try
        {
            if (_lastPacket != null)
            {
                _lastPacket.Stop();
                _lastPacket = null;
            }
        }
        finally
        {
            _semaphore.Release();
        }
        _resumeSignal.Set(); // Signal to continue with the next item in the queue
    }

    private async Task SenderAsync(TaskCompletionSource<bool> senderDone = null)
    {
        var finished = false;
        try
        {
            while (true)
            {
                QueueItem currentItem;

                lock (_senderLock)
                {
                    // Check queue properly inside lock for thread safety
                    if (_senderQueue == null || _senderQueue.Count <= 0)
                    {
                        finished = true;
                        senderDone?.TrySetResult(true); // before waking waiters: one that enqueues must see this loop ended
                        _queueEmptySignal.Set();
                        return;
                    }

                    currentItem = (QueueItem)_senderQueue.Dequeue();
                }

                if (!Connected)
                    return;

                _resumeSignal.Reset(); // resets until we get an ack

                await WriteAsync(currentItem);
                if (currentItem is RawQueueItem) _resumeSignal.Set(); // no ack is awaited for raw data

                await _resumeSignal.WaitAsync(AbortSource?.Token ?? CancellationToken.None);

                if (WriteDelay > 0)
                    await Task.Delay(WriteDelay, AbortSource?.Token ?? CancellationToken.None);
            }
        }
        catch (OperationCanceledException)
        {
            WriteDebug(DebugLogSourceType.Exception, "SenderAsync was canceled.");
        }
        finally
        {
            if (!finished)
            {
                _queueEmptySignal?.Set();
                senderDone?.TrySetResult(true);
            }
        }
    }

    //ReadAsyncs
    public void EnqueueRead(QueueItem item)
    {
        if (Disconnecting)
            return;

        if (!Connected)
        {
            Reconnect("Device not connected");
            return;
        }

        _readerQueue?.Enqueue(item);
        if (_readerTask == null || _readerTask.IsCompleted)
            _readerTask = ReaderAsync();
    }

    private async Task ReaderAsync()
    {
        try
        {
            while (_readerQueue?.Count > 0)
            {
                var item = (QueueItem)_readerQueue?.Dequeue();
                if (!Connected)
                    break;

                await _queueEmptySignal.WaitAsync(AbortSource.Token);
                Enqueue(item);

                // since this is just a read function, we can delay between each time now rather 
                //than down by writeAsync

                if (ReadDelay > 0)
                    await Task.Delay(ReadDelay, AbortSource.Token);
            }
        }
        catch (OperationCanceledException)
        {
            WriteDebug(DebugLogSourceType.Exception, "ReaderAsync was canceled.");
        }
    }

    //cyclical reads

    /// <summary>
    /// the task for the cyclical reads
    /// </summary>
    private async Task ProcessReadListTaskAsync()
    {
        if (AbortSource == null)
        {
            WriteDebug(DebugLogSourceType.Exception, "ProcessReadListTaskAsync was canceled.");
            return;
        }
        var ct = AbortSource.Token; // this connection's token: the loop ends with it, not with a later one
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var readItems = GetReadItems();
                foreach (var item in readItems)
                {
                    Enqueue(item);
                    await WaitQueueEmptyAsync(ct);
                    await Task.Delay(ReadDelay, ct);
                }
                await Task.Delay(ReadDelay, ct);
            }
        }
        catch (OperationCanceledException)
        {
            WriteDebug(DebugLogSourceType.Exception, "ProcessReadListTaskAsync was canceled.");
        }
    }

    private async Task WriteAsync(QueueItem item)
    {
        if (Connected)
        {
            try
            {
                QueueItem sentItem = null;

                await _semaphore.WaitAsync(AbortSource?.Token ?? CancellationToken.None);
                try
                {
                    item.Init(this);
                    if (AbortSource is { IsCancellationRequested: false })
                    {
                        await WriteItemAsync(item, AbortSource.Token);
                        NodeObject.WriteDebug(DebugLogSourceType.Write, item.Name, item.Data, DebugEncoding);

                        if (item is not RawQueueItem)
                        {
                            _lastPacket = item;
                            sentItem = item;
                        }
                    }
                }
                finally
                {
                    _semaphore.Release();
                }

                if (sentItem != null)
                    await sentItem.SentAsync();
            }
            catch (Exception ex)
            {
                Reconnect($"Write: {ex}", 3000);
            }
        }
    }

    private async Task WaitForQueueToEmptyAsync(CancellationToken ct)
    {
        try
        {
            while (_senderQueue is { Count: > 0 })
            {
                await Task.Delay(250, ct);
            }
        }
        catch (OperationCanceledException)
        {
            // swallow cancellation; don't crash
            if (_senderQueue != null)
            {
                WriteDebug(DebugLogSourceType.Exception, $"Some items ({_senderQueue.Count}) were left " +
                                                         $"in the queue after cancellation timeout elapsing.");
            }
        }
    }

    public void WriteError(string noResponse)
    {
        NodeObject.DeviceException(noResponse);
    }

    public void WriteDebug(DebugLogSourceType info, string text)
    {
        NodeObject.WriteDebug(info, text);
    }

    public void WriteDebug(DebugLogSourceType info, string text, byte[] data)
    {
        NodeObject.WriteDebug(info, text, data);
    }

    public async Task WaitQueueEmptyAsync(CancellationToken ct)
    {
        if (_queueEmptySignal == null) // just to be cool with nullables
        {
            WriteDebug(DebugLogSourceType.Exception, "AbortSource is null.");
            return;
        }
        try
        {
            await _queueEmptySignal.WaitAsync(ct);
        }
        catch (OperationCanceledException)
        {
            WriteDebug(DebugLogSourceType.Exception, "WaitQueueEmptyAsync was canceled.");
        }
    }
}

using System;
using System.Threading.Tasks;

namespace MelviLix.Drivers.Common;

public abstract class QueueItem
{
    /// <summary>
    /// Gets or sets the name of the queue item
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the data of the queued item
    /// </summary>
    public byte[] Data { get; set; }

    protected QueueItem()
    {
        Name = GetType().Name;
        Data = [];
    }

    protected QueueItem(string name, byte[] data)
    {
        Name = name;
        Data = data;
    }

    public virtual void Init(DriverBase driver)
    {
        if (Driver != null) return;
        Driver = driver;
        OnInit();
    }

    public virtual void OnInit()
    {
    }

    public async Task SentAsync()
    {
        await OnSentAsync();
    }

    public virtual async Task OnSentAsync()
    {
        await ResumeAsync();
    }

    public virtual async Task ResumeAsync()
    {
        await Driver.ResumeAsync();
    }

    public virtual void Stop()
    {
    }

    public DriverBase Driver;
}

/// <summary>
/// A QueueItem that expects an Ack/Nack to be received (such as CBus)
/// </summary>
public abstract class QueueItemAck : QueueItem
{
    /// <summary>
    /// The default timout to use. Can be changed by a driver.
    /// </summary>
    public virtual double AckTimeout => 1000;

    public override Task OnSentAsync()
    {
        mAckTimer = new System.Timers.Timer(AckTimeout) { AutoReset = false };
        mAckTimer.Elapsed += AckTimerElapsedAsync;
        mAckTimer.Start();
        return Task.CompletedTask;
    }

    public override void Stop()
    {
        base.Stop();
        StopTimer();
    }

    /// <summary>
    /// Called once we receive an ack (Delayed by delay timer).
    /// Completes write and opens the restriction for a new write
    /// </summary>
    public virtual async Task OnAckAsync()
    {
        StopTimer();
        await ResumeAsync();
    }

    private async void AckTimerElapsedAsync(object sender, System.Timers.ElapsedEventArgs e)
    {
        try{
            StopTimer();
            await OnAckTimeoutAsync();
        }catch(Exception exc)
        {
            Driver.WriteDebug(Log.Data.DebugLogSourceType.Exception,exc.ToString(),Data);
        }
    }

    /// <summary>
    /// Call if the timer reaches the AckTimeout limit
    /// Default is to reconnect.
    /// </summary>
    public virtual Task OnAckTimeoutAsync()
    {
        Driver.WriteDebug(Log.Data.DebugLogSourceType.Exception, "NoAck", Data);
        Driver.Reconnect("No Ack");
        return Task.CompletedTask;
    }

    protected void StopTimer()
    {
        var timer = System.Threading.Interlocked.Exchange(ref mAckTimer, null);
        if (timer == null) return;
        timer.Elapsed -= AckTimerElapsedAsync;
        timer.Stop();
        timer.Dispose();
    }

    public virtual async Task ResendAsync(int waitTime = 0)
    {
        StopTimer();
        await Driver.ResendAsync(this, waitTime);
    }

    private System.Timers.Timer mAckTimer;
}

/// <summary>
/// A QueueItem that sends a query to a device and expects a response back (such as CBus)
/// </summary>
public abstract class QueueItemAckQuery : QueueItemAck
{
    /// <summary>
    /// The default timout to use. Can be changed by a driver.
    /// </summary>
    public virtual double ResponseTimeout => 3000;

    public override Task OnAckAsync()
    {
        StopTimer();
        mResponseTimer = new System.Timers.Timer(ResponseTimeout) { AutoReset = false };
        mResponseTimer.Elapsed += ResponseTimerElapsedAsync;
        mResponseTimer.Start();
        return Task.CompletedTask;
    }

    private async void ResponseTimerElapsedAsync(object sender, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            await OnResponseTimeoutAsync();
        }
        catch (Exception exc)
        {
            Driver.WriteDebug(Log.Data.DebugLogSourceType.Exception, exc.ToString());
        }
    }

    private void StopResponseTimer()
    {
        var timer = System.Threading.Interlocked.Exchange(ref mResponseTimer, null);
        if (timer == null) return;
        timer.Elapsed -= ResponseTimerElapsedAsync;
        timer.Stop();
        timer.Dispose();
    }

    /// <summary>
    /// Called once we reach response timeout
    /// </summary>
    public virtual async Task OnResponseTimeoutAsync()
    {
        Driver.WriteDebug(Log.Data.DebugLogSourceType.Exception, "NoResponse", Data);
        await ResumeAsync();
    }

    public override async Task ResumeAsync()
    {
        StopResponseTimer();
        await base.ResumeAsync();
    }

    public override async Task ResendAsync(int waitTime = 0)
    {
        StopResponseTimer();
        await base.ResendAsync(waitTime);
    }

    public void WaitForStatus(int delay)
    {
        if (mResponseTimer == null)
            return;
        mResponseTimer.Stop();
        mResponseTimer.Interval = delay;
        mResponseTimer.Start();
    }

    public override void Stop()
    {
        base.Stop();
        StopResponseTimer();
    }

    private System.Timers.Timer mResponseTimer;
}

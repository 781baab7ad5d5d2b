/*
 * Runs one timed discovery pass. Init stores the device and creates a one-shot timer. Start sets
 * Working, calls the subclass Connect and starts the timer. When WaitTime elapses, the pass
 * disconnects and reports DiscoveryEnd to the device. Stop disposes the timer and disconnects
 * early without reporting.
 */
using MelviLix.Node.Common;
using System.Net.Sockets;
using System.Timers;

namespace MelviLix.Drivers.Discovery;

public abstract class DiscoveryDriver
{
    public bool Working;
    public NodeBaseDevice Driver;
    private System.Timers.Timer mTimer;

    public void Init(NodeBaseDevice driver)
    {
        Driver = driver;
        mTimer = new System.Timers.Timer(WaitTime)
        {
            AutoReset = false
        };
        mTimer.Elapsed += MTimer_Elapsed;
    }
    /// <summary>
    /// Read only in Init when the timer is built, with a default of 10000 ms.
    /// </summary>
    public virtual int WaitTime => 10000;

    public void Start()
    {
        if (!Working)
        {
            Working = true;
            Connect();
            // Init also re-attaches the Elapsed handler, which Stop detached.
            if (mTimer == null) Init(Driver); // Stop released the timer
            mTimer.Start();
        }
    }

    public void Stop()
    {
        if(mTimer != null)
        {
            mTimer.Elapsed -= MTimer_Elapsed;
            mTimer.Stop();
            mTimer.Dispose();
            mTimer = null;
        }
        
        if (Working)
        {
            Disconnect();
            Working = false;
        } 
    }

    public abstract void Connect();
    public abstract void Disconnect();

    private void MTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        Disconnect();
        Working = false;
        Driver.DiscoveryEnd();
    }
}

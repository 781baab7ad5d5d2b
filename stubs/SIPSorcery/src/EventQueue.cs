// Part of the STAND-IN for SIPSorcery (not served on NuGet): runs the events of one peer
// connection (state changes, candidates, new channels, channel messages) one after another on a
// pool thread, in the order they were posted, never on the caller's thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SIPSorcery.Net
{
    internal sealed class EventQueue
    {
        private readonly object _lock = new object();
        private readonly Queue<Action> _items = new Queue<Action>();
        private bool _running;

        public void Post(Action action)
        {
            lock (_lock)
            {
                _items.Enqueue(action);
                if (_running)
                    return;
                _running = true;
            }
            Task.Run(Drain);
        }

        private void Drain()
        {
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    if (_items.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    action = _items.Dequeue();
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // A failing handler must not stop the delivery of the events after it.
                    Trace.TraceError("RTCPeerConnection event handler failed: " + ex);
                }
            }
        }
    }
}

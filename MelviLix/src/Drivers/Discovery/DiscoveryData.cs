/*
 * Base row for a discovered device: it holds an address and describes the display columns and
 * their widths, which subclasses can extend by overriding both lists.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Drivers.Discovery;
[Serializable]
public class DiscoveryData
{
    public string Address { get; set; }

    public virtual List<string> Columns
    {
        get
        {
            // Each getter builds a new list on every call, so a caller can change the result
            // without affecting later reads.
            return new List<string> { "Address" };
        }
    }

    public virtual List<int> Widths
    {
        get
        {
            return new List<int> { -1 };
        }
    }
}

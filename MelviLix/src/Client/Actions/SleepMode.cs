/*
 * Serializable sleep action with no payload beyond its preset ActionName, so ToString returns an
 * empty string.
 */
using System;

namespace MelviLix.Client.Actions
{
    [Serializable]
    public class SleepMode
    {
        public string ActionName = "SleepMode";

        public SleepMode()
        {
            ActionName = "SleepMode";
        }
        
        public override string ToString()
        {
            return "";
        }        
    }
}

/*
 * Serializable action with no data beyond its preset ActionName, so ToString returns an empty
 * string.
 */
using System;

namespace MelviLix.Client.Actions
{
    [Serializable]
    public class Shutdown
    {
        public string ActionName = "Shutdown";

        public Shutdown()
        {
            ActionName = "Shutdown";
        }
        
        public override string ToString()
        {
            return "";
        }        
    }
}

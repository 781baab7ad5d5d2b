/*
 * Plain serializable holders: a timestamp with a list of property updates, and a request pairing a
 * path with a timestamp.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Helpers
{
    [Serializable]
    public class ChangedValues
    {
        public DateTime LastTime;
        public List<PropertyUpdateClass> Values = new List<PropertyUpdateClass>();
    }

    [Serializable]
    public class ChangedValuesRequest
    {
        public string Path;
        public DateTime LastTime;
    }

}

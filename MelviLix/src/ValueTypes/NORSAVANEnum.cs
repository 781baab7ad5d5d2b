using System;
using System.Collections.Generic;
using System.Linq;

namespace MelviLix.ValueTypes
{
    /// <summary>
    /// Enumerated node value: the current Mode and the states (StatusValues) it can take.
    /// </summary>
    [Serializable]
    public class NORSAVANEnum
    {
        public NORSAVANEnum()
        {
            StatusValues = new List<EnumItem>();
        }

        public int Mode { get; set; }

        public List<EnumItem> StatusValues { get; set; }

        public override string ToString()
        {
            return StatusValues?.FirstOrDefault(x => x.Value == Mode)?.Text ?? Mode.ToString();
        }
    }
}

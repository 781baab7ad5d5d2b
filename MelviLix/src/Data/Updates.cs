/*
 * Wraps a single update flag. ToString shows "Update->" when the flag is set and "No updates->"
 * otherwise, and the Editor attribute names its editor type by string.
 */
#region
using MelviLix.Object.Attributes;
using System.Runtime.Serialization;
#endregion

namespace MelviLix.Data
{
    [Serializable]
    [DataContract]
    [Editor("TypeEditors.UpdatesEditor")]
    public class Updates
    {
        public bool Update { get; set; }

        public override string ToString()
        {
            if (Update)
                return "Update->";
            else
                return "No updates->";
        }
    }
}

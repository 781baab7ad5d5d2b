/*
 * Stores the old and new units data for a named value at Path, reported as
 * AdminLogSourceType.SetValueUnits.
 */
using MelviLix;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;

namespace MelviLix.Log.Undo
{
    public class ActionValueUnitsChanged : IAdminAction
    {
        public string Path { get; set; }
        public string Value { get; set; }
        public object? NewData { get; set; }
        public object? OldData { get; set; }

        public override string ToString()
        {
            return "Set value units (" + ToShortString() + ").";
        }

        public string ToShortString()
        {
            // A null NewData adds nothing, so the text ends with "Data: "; the first two labels
            // have no space after the colon.
            return "Path:" + Path + ", Value:" + Value + ", Data: " + NewData?.ToString();
        }

        public AdminLogSourceType LogType() { return AdminLogSourceType.SetValueUnits; }
    }
}

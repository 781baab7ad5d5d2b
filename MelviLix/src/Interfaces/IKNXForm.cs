/*
 * Form that receives debug text tagged with a debug log source type.
 */
using MelviLix.Log.Data;

namespace MelviLix.Interfaces
{
    public interface IKNXForm
    {
        void WriteDebug(DebugLogSourceType type, string msg);
    }
}

/*
 * Undoable admin action that reports its admin log category and a short text form.
 */
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public interface IAdminAction : IAction
    {
        AdminLogSourceType LogType();
        string ToShortString();
    }
}

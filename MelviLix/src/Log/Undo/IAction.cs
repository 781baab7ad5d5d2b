namespace MelviLix.Log.Undo
{
    /// <summary>
    /// Marks an entry that UndoBuffer can hold; its ToString is shown as the undo/redo text.
    /// </summary>
    public interface IAction
    {
    }
}

/*
 * Keeps a list of actions with a cursor, idx, that marks how many of them are applied. Entries
 * before idx can be undone, and entries from idx onward can be redone. Do adds at the cursor,
 * while Undo and Redo move it. Each change refreshes the cached texts from the actions' ToString.
 */
using System.Collections;

namespace MelviLix.Log.Undo
{
    /// <summary>
    /// An undo buffer
    /// </summary>
    public class UndoBuffer
    {
        protected ArrayList buffer;

        protected int idx;

        private int _maxBufferCount = 100;
        private string _undoText = "";
        private string _redoText = "";

        public UndoBuffer()
        {
            this.buffer = new ArrayList();
            idx = 0;
        }

        public int MaxBufferCount
        {
            get
            {
                return _maxBufferCount;
            }
            set
            {
                _maxBufferCount = value;
            }
        }

        public bool CanUndo
        {
            get { return idx > 0; }
        }

        public bool CanRedo
        {
            get { return idx < Count; }
        }

        public int Count
        {
            get { return buffer.Count; }
        }

        public void Do(IAction mem)
        {
            // Below the cap, any redo entries past idx are dropped first; with [A,B,C] and idx 2,
            // Do(D) leaves [A,B,D] and idx 3. At the default cap of 100, the oldest entry is
            // removed and idx stays the same.
            if (idx < this.MaxBufferCount)
            {
                if (idx < buffer.Count)
                {
                    buffer.RemoveRange(idx, buffer.Count - idx);
                }
                buffer.Add(mem);
                idx++;
            }
            else
            {
                buffer.RemoveAt(0);
                buffer.Add(mem);
            }
            ChangeUndoRedoText();
        }

        public IAction Undo()
        {
            // Expects CanUndo to be true; idx is lowered first, so with [A,B,C] and idx 3 it
            // returns C and leaves idx at 2.
            idx--;
            ChangeUndoRedoText();
            return (IAction)buffer[idx];
        }

        public IAction Redo()
        {
            idx++;
            ChangeUndoRedoText();
            // Returns the entry just stepped over, the same one the previous Undo returned.
            return (IAction)buffer[idx - 1];
        }

        public void Flush()
        {
            this.buffer.Clear();
            this.idx = 0;
            ChangeUndoRedoText();
        }

        private void ChangeUndoRedoText()
        {
            _undoText = (idx > 0) ? buffer[idx - 1].ToString() : "";
            _redoText = (idx < buffer.Count) ? buffer[idx].ToString() : "";
        }
        
        public string GetUndoText()
        {
            return CanUndo ? _undoText : "";
        }

        public string GetRedoText()
        {
            return CanRedo ? _redoText : "";
        }
    }
}

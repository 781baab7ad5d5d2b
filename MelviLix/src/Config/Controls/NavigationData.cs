/*
 * Records one move between two node paths as an undo action; both strings are stored exactly as
 * passed, with no checks, so null or empty paths are kept.
 */
using MelviLix.Log.Undo;

namespace MelviLix.Config.Controls
{
    /// <summary>
    /// Navigation action stored in undo/redo buffer.
    /// Holds current and previous node paths.
    /// </summary>
    public class NavigationData : IAction
    {
        /// <summary>
        /// Both arguments are plain strings, so swapping them at a call site compiles but records
        /// the move backwards.
        /// </summary>
        public NavigationData(string prev, string current)
        {
            PreviousPath = prev;
            CurrentPath = current;
        }

        /// <summary>
        /// Path to node from wich navigation was invoked.
        /// </summary>
        public string PreviousPath
        {
            get; set;
        }

        /// <summary>
        /// Decoded path to current node (please note that
        /// slash and backslash characters should be encoded
        /// since they are used as a path separator.
        /// </summary>
        public string CurrentPath
        {
            get; set;
        }
    }
}

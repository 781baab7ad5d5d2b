/*
 * Tracks, per thread, which NodeValueData values are mid-propagation; callers pair a successful
 * TryEnter with Leave.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Node.Attributes
{
    internal static class ValuePropagationPath
    {
        [ThreadStatic]
        private static HashSet<NodeValueData>? _path;

        public static bool TryEnter(NodeValueData value)
        {
            _path ??= new HashSet<NodeValueData>();

            // False when this value is already entered on this thread.
            return _path.Add(value);
        }

        public static void Leave(NodeValueData value)
        {
            _path?.Remove(value);
        }
    }
}

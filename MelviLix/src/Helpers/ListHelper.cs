/*
 * SyncByKey makes a target list match a source list by key: it can drop target items whose key the
 * source lacks, appends source items the target lacks, optionally passes each matching pair to a
 * callback, and finally reorders the target into source order. Key maps are built once up front,
 * and ToDictionary throws if either list holds a duplicate key.
 */
namespace MelviLix.Helpers
{
    public static class ListHelper
    {
        public static void SyncByKey<T, TKey>(List<T> source, List<T> target, Func<T, TKey> keySelector, bool remove, Action<T, T>? updateItem = null)
        {
            var sourceMap = source.ToDictionary(keySelector);
            var targetMap = target.ToDictionary(keySelector);

            if (remove)
            {
                RemoveExtraItems(target, sourceMap, keySelector);
            }

            // Appended items are the source objects themselves and go into targetMap too, so the
            // update callback then receives the same object as both arguments for them.
            AddMissingItems(target, targetMap, sourceMap);
            if (updateItem != null)
            {
                UpdateItems(sourceMap, targetMap, updateItem);
            }
            ReorderInPlace(target, source, keySelector);
        }

        private static void RemoveExtraItems<T, TKey>(List<T> target, Dictionary<TKey, T> sourceMap, Func<T, TKey> keySelector)
        {
            // Walks backwards so RemoveAt does not shift items not yet visited.
            for (int i = target.Count - 1; i >= 0; i--)
            {
                if (!sourceMap.ContainsKey(keySelector(target[i])))
                {
                    target.RemoveAt(i);
                }
            }
        }

        private static void AddMissingItems<T, TKey>(List<T> target, Dictionary<TKey, T> targetMap, Dictionary<TKey, T> sourceMap)
        {
            foreach (var kvp in sourceMap)
            {
                if (!targetMap.ContainsKey(kvp.Key))
                {
                    target.Add(kvp.Value);
                    targetMap.Add(kvp.Key, kvp.Value);
                }
            }
        }

        private static void UpdateItems<T, TKey>(Dictionary<TKey, T> sourceMap, Dictionary<TKey, T> targetMap, Action<T, T> updateItem)
        {
            foreach (var kvp in sourceMap)
            {
                if (targetMap.TryGetValue(kvp.Key, out var existing))
                {
                    updateItem(kvp.Value, existing);
                }
            }
        }

        private static void ReorderInPlace<T, TKey>(List<T> target, List<T> source, Func<T, TKey> keySelector)
        {
             
            // Everything before insertIndex already matches source order; when remove is false,
            // target-only items end up after all source items.
            int insertIndex = 0;

            foreach (var item in source)
            {
                var key = keySelector(item);
                // Find the index of the item in the target list matching the source key
                int foundIndex = target.FindIndex(insertIndex, t => keySelector(t).Equals(key));

                // Example: source [A,B,C], target [C,A,B]: A found at 1 moves to 0 giving [A,C,B],
                // B found at 2 moves to 1 giving [A,B,C], and C is already in place.
                if (foundIndex != insertIndex)
                {
                    // Move the item from foundIndex to insertIndex
                    T temp = target[foundIndex];
                    target.RemoveAt(foundIndex);
                    target.Insert(insertIndex, temp);
                }

                insertIndex++;
            }
        }
    }
}

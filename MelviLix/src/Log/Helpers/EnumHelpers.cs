using System;
using System.Collections.Generic;

namespace MelviLix.Log.Helpers
{
    public static class EnumHelpers
    {
        /// <summary>
        /// The values of <typeparamref name="T"/> whose names match one of the texts (case-insensitive),
        /// in the order of the texts; texts that name no value are skipped.
        /// </summary>
        public static List<T> ToEnumList<T>(List<string> texts) where T : struct
        {
            var result = new List<T>();
            if (texts == null)
            {
                return result;
            }

            string[] names = Enum.GetNames(typeof(T));
            foreach (string text in texts)
            {
                string trimmed = text?.Trim();
                if (string.IsNullOrEmpty(trimmed))
                {
                    continue;
                }

                foreach (string name in names)
                {
                    if (string.Equals(name, trimmed, StringComparison.OrdinalIgnoreCase))
                    {
                        T value = (T)Enum.Parse(typeof(T), name);
                        if (!result.Contains(value))
                        {
                            result.Add(value);
                        }
                        break;
                    }
                }
            }
            return result;
        }
    }
}

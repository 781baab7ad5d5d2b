/*
 * Naming checks for objects under a parent node: whether a name is already used, finding a free
 * name by adding a counter, and rejecting names that are blank or contain a backslash or tilde.
 */
using MelviLix.Node.Common;

namespace MelviLix.Helpers
{
    public static class ConfigurationValidators
    {
        public static bool CheckIfObjectAlreadyExists(NodeHost parent, string newName)
        {
            return parent.GetNode(newName, true) != null;
        }

        public static string GetUniqueName(NodeHost host, string displayName)
        {
            string newName = displayName;
            int count = 0;

            // Counts up until a name is free, e.g. with "Item" and "Item (1)" taken the result is
            // "Item (2)".
            while (CheckIfObjectAlreadyExists(host, newName))
            {
                count++;
                newName = displayName + " (" + count + ")";
            }

            return newName;
        }

        public static bool CheckIfObjectContainsIllegalChars(string objectName)
        {
            // Only the exact empty string or a single space count as blank here; a null name
            // passes all checks and returns false.
            if (objectName == string.Empty || objectName == " ")
            {
                return true;
            }

            if (!string.IsNullOrEmpty(objectName) && objectName.IndexOf('\\') > -1)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(objectName) && objectName.IndexOf('~') > -1)
            {
                return true;
            }

            return false;
        }
    }
}

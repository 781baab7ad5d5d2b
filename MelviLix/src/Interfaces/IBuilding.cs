using System.Globalization;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// The building (root) node: its Region overrides number and date formats of the users' language.
    /// </summary>
    public interface IBuilding
    {
        CultureInfo Region { get; }
    }
}

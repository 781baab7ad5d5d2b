/*
 * Exposes one IConfig through a getter named IConfigPanel.
 */
namespace MelviLix.Interfaces
{
    public interface IConfigMain
    {
        IConfig IConfigPanel { get; }
    }
}

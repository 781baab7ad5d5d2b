namespace MelviLix.Interfaces
{
    /// <summary>
    /// Marks a node under which parser nodes may be added (NamespaceBrowser offers all parsers
    /// for it). Every IParserNode carries it.
    /// </summary>
    public interface IParserNodeTag
    {
    }
}

using System.Threading.Tasks;
using MelviLix.Node.Common;

namespace MelviLix.Drivers.Common;

/// <summary>
/// Driver that hands received bytes to a <see cref="ParserBase"/> to build complete packets
/// </summary>
public abstract class DriverBaseParser : DriverBase
{
    public ParserBase Parser;

    /// <summary>
    /// Called with each complete packet built by the parser
    /// </summary>
    public abstract Task OnReceiveAsync(byte[] data);

    protected DriverBaseParser(NodeBase device) : base(device)
    {
    }
}

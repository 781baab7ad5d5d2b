/*
 * Parser node that reports its parser type and raises DataReceived with each received string.
 */
using MelviLix.Helpers;

namespace MelviLix.Interfaces
{
    public delegate void DataReceivedDelegate(string data);

    public interface IParserNode : IParserNodeTag
    {
        ParserTypeEnum ParserType2 { get; }
        event DataReceivedDelegate DataReceived;
    }
}

/*
 * Maps a list of node value data to a converted list of the same type.
 */
using MelviLix.Node.Attributes;
using System.Collections.Generic;

namespace MelviLix.Obsolete
{
    public interface IConvertValues
    {
        List<NodeValueData> ConvertValues(List<NodeValueData> input);
    }
}

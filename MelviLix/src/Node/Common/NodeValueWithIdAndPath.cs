/*
 * Two containers that group lists of node value data, one keyed by a numeric id and the other by a
 * path.
 */
using MelviLix.Node.Attributes;

namespace MelviLix.Node.Common;

[Serializable]
public class NodeValueWithId
{
    public long Id { get; set; }

    public List<NodeValueData> Values { get; set; }
}

[Serializable]
public class NodeValueWithPath
{
    public string Path { get; set; }

    public List<NodeValueData> Values { get; set; }
}

/*
 * Builds a parent/child tree of NodeHost objects from a flat DTO list in one pass, orders every
 * node's children by the DTO Index and returns a root; PrepareForNewIds walks a tree and maps each
 * old id to its name path. Children may come before or after their parent in the list, so children
 * whose parent is not yet created are parked by parent id until it arrives. Any record with a null
 * Id makes the casts to long throw.
 */
using MelviLix.Dtos;
using MelviLix.Node.Common;
using System.Collections.Generic;

namespace MelviLix.Helpers
{
    public static class ConfigurationHelper
    {
        public static NodeHost BuildNodeTreeFromDtoList(List<NodeItemDto> nodeList)
        {
            if (nodeList == null)
            {
                return null!;
            }

            HashSet<NodeHost> allNodes = new HashSet<NodeHost>();
            Dictionary<long, NodeHost> nodeById = new Dictionary<long, NodeHost>();
            Dictionary<long, List<NodeHost>> deferredChildren = new Dictionary<long, List<NodeHost>>();
            Dictionary<long, uint> indexById = new Dictionary<long, uint>();

            // ====== Create all nodes ======
            foreach (NodeItemDto? dto in nodeList)
            {
                if (dto == null)
                {
                    continue;
                }

                var model = new NodeHost(dto)
                {
                };

                // Index is kept per id for the sorting pass; a duplicate id overwrites both this
                // entry and the nodeById entry.
                indexById[(long)model.Id!] = dto.Index;

                allNodes.Add(model);
                nodeById[(long)model.Id] = model;

                // A parent created earlier takes the child at once; otherwise the child waits in
                // deferredChildren under the parent id.
                if (dto.ParentId != null && nodeById.TryGetValue((long)dto.ParentId, out var parent))
                {
                    parent.AddChild(model);
                }
                else if (dto.ParentId != null)
                {
                    if (!deferredChildren.TryGetValue((long)dto.ParentId, out var list))
                    {
                        list = new List<NodeHost>();
                        deferredChildren[(long)dto.ParentId] = list;
                    }
                    list.Add(model);
                }

                // Adopts children that arrived earlier, e.g. list [Id 2 with ParentId 1, Id 1]:
                // node 2 is parked under 1, then node 1 picks it up here and clears the entry.
                if (deferredChildren.TryGetValue((long)model.Id, out var children))
                {
                    foreach (var child in children)
                    {
                        model.AddChild(child);
                    }
                    deferredChildren.Remove((long)model.Id);
                }
            }

            // ====== Sort all nodes by index =====
            foreach (var node in allNodes)
            {
                // Every created node has an entry in indexById, so each child lookup succeeds.
                node.Nodes.Sort((a, b) =>
                {
                    uint indexA = indexById[(long)a.Id!];
                    uint indexB = indexById[(long)b.Id!];
                    return indexA.CompareTo(indexB);
                });
            }

            // find root node (the one with no parent; records whose parent is missing are not roots)
            return allNodes.FirstOrDefault(x => x.Parent == null && !deferredChildren.Values.Any(list => list.Contains(x)))!;
        }

        /// <summary>
        /// Depth-first: each child gets its own copy of the path, so siblings don't share lists,
        /// and children are recorded before their parent; e.g. root A with child B gives ids[B] =
        /// [A, B], ids[A] = [A]. Each Id is cleared after recording, and a repeated id makes
        /// ids.Add throw.
        /// </summary>
        public static Dictionary<long, List<string>> PrepareForNewIds(NodeHost host, List<string> relativePath, Dictionary<long, List<string>> ids)
        {
            relativePath.Add(host.Name);
            foreach (NodeHost node in host.Nodes) {
                PrepareForNewIds(node, new List<string>(relativePath), ids);
            }
            ids.Add((long)host.Id!, relativePath);
            host.Id = null;
            return ids;
        }
    }
}

using MelviLix.Object.Namespace;
using System.Text.Json;

namespace MelviLix.Node.Common;

/// <summary>
/// Detects a nodeConfig whose <c>$type</c> cannot be resolved against the loaded
/// assemblies, and substitutes a stand-in <see cref="NodeBase"/> that keeps the
/// original JSON of the node.
/// </summary>
public static class UnresolvedNodePlaceholder
{
    // Type name of the placeholder node, resolved at runtime so that this loader
    // does not need a direct reference to the assembly that defines it.
    private const string PlaceholderType = "NORSAVANGeneral.EmptyNode, NORSAVANGeneral";

    /// <summary>
    /// Returns the raw <c>$type</c> string when <paramref name="storedNodeObject"/> is
    /// an object with a <c>$type</c> that does not resolve to any loaded CLR type,
    /// otherwise <c>null</c> if the node is ordinary or could resolve fine.
    /// </summary>
    public static string GetUnresolvableType(JsonElement storedNodeObject)
    {
        if (storedNodeObject.ValueKind != JsonValueKind.Object) return null;
        if (!storedNodeObject.TryGetProperty("$type", out var typeElement)) return null;
        if (typeElement.ValueKind != JsonValueKind.String) return null;

        var typeName = typeElement.GetString();
        if (string.IsNullOrEmpty(typeName)) return null;

        return Reflector.ResolveTypeString(typeName) == null
            ? typeName
            : null;
    }

    /// <summary>
    /// Builds a placeholder node that carries <paramref name="storedNodeObject"/>'s
    /// serialized form in <see cref="IUnresolvedNode.UnresolvedNodeObject"/>. Returns
    /// <c>null</c> if the node's type resolves or the placeholder type isn't loaded.
    /// </summary>
    public static NodeBase Create(JsonElement storedNodeObject)
    {
        // Only construct the placeholder for a genuinely unresolvable type.
        if (GetUnresolvableType(storedNodeObject) == null) return null;
        if (Reflector.CreateInstance(Reflector.ResolveTypeString(PlaceholderType)) is not IUnresolvedNode placeholder) return null;
        placeholder.UnresolvedNodeObject = storedNodeObject.GetRawText();
        return placeholder as NodeBase;
    }
}

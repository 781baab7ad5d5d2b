/*
 * Editor of ValueReference settings: picks a node and one of the values tasks may read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviLix.Node.Common;
using MelviLix.References;
using MelviLix.References.Common;
using NORSAVANConfig.Editors.General.TypeEditors;

namespace NORSAVANConfig.Editors.Tasks.TypeEditors
{
    public class PropertySelectorTypeEditor : ObjectReferenceTypeEditor
    {
        protected override Func<NodeHost, IEnumerable<string>> GetMembers => node =>
            node.NodeTypeInfo?.GetTaskReadableProperties(null).Select(v => v.Name) ?? Enumerable.Empty<string>();

        protected override string GetMember(ReferenceBase reference) => (reference as ValueReference)?.PropertyName;

        protected override void SetMember(ReferenceBase reference, string member) => ((ValueReference)reference).PropertyName = member;
    }
}

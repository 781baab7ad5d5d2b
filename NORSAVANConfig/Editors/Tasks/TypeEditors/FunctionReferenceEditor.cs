/*
 * Editor of FunctionReference settings: picks a node and one of the functions it offers to tasks.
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
    public class FunctionReferenceEditor : ObjectReferenceTypeEditor
    {
        protected override Func<NodeHost, IEnumerable<string>> GetMembers => node =>
            node.NodeTypeInfo?.GetTaskFunctions().Select(f => f.Name) ?? Enumerable.Empty<string>();

        protected override string GetMember(ReferenceBase reference) => (reference as FunctionReference)?.FunctionName;

        protected override void SetMember(ReferenceBase reference, string member) => ((FunctionReference)reference).FunctionName = member;
    }
}

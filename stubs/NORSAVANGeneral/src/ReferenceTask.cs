// STAND-IN for the NORSAVANGeneral plugin: a plain task users add under Tasks that names a value
// and a function of other nodes, so the configurator's reference editors, its usage warning on
// delete and its references in error have a node type that holds references. No task logic.
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.References;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Reference Task", Icon = "Task", Movable = true, Info = "A task that names a value and a function of other nodes.",
    Parents = "NORSAVANGeneral.Tasks, NORSAVANGeneral; NORSAVANGeneral.TasksFolder, NORSAVANGeneral")]
public class ReferenceTask : NodeBase
{
    private ValueReference _value = new ValueReference();
    private FunctionReference _function = new FunctionReference();

    public ReferenceTask() { }
    public ReferenceTask(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeSetting(DisplayName = "Value", Description = "The value the task reads.")]
    public ValueReference Value
    {
        get => _value;
        set
        {
            _value = value;
            OnPropertyChanged(nameof(Value));
        }
    }

    [NodeSetting(DisplayName = "Function", Description = "The function the task runs.")]
    public FunctionReference Function
    {
        get => _function;
        set
        {
            _function = value;
            OnPropertyChanged(nameof(Function));
        }
    }
}

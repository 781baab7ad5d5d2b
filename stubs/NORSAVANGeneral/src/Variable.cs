// STAND-IN for the NORSAVANGeneral plugin: a plain variable users add under Tasks, with values
// and functions, so the configurator's values (F3) and functions (F5) panels have node types
// that declare some.
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Variable", Icon = "Variable", Movable = true, Info = "A number that users and tasks set.",
    Parents = "NORSAVANGeneral.Tasks, NORSAVANGeneral; NORSAVANGeneral.TasksFolder, NORSAVANGeneral")]
public class Variable : NodeBase
{
    private double _value;
    private bool _active;

    public Variable() { }
    public Variable(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeValue(DisplayName = "Value", Description = "The variable's number.", MinValue = -1000000, MaxValue = 1000000, Template = "Temperature")]
    public double Value
    {
        get => _value;
        set
        {
            _value = value;
            OnPropertyChanged(nameof(Value));
            if (Active != (value != 0))
                Active = value != 0;
        }
    }

    [NodeValue(DisplayName = "Active", Description = "On when the value is not 0.", ReadOnly = true, TextTrue = "On", TextFalse = "Off")]
    public bool Active
    {
        get => _active;
        private set
        {
            _active = value;
            OnPropertyChanged(nameof(Active));
        }
    }

    [NodeFunction(DisplayName = "Set", Description = "Sets the value.")]
    public void Set(double value) => Value = value;

    [NodeFunction(DisplayName = "Add", Description = "Adds a step to the value and returns the new value.")]
    public double Add(double step) => Value += step;

    [NodeFunction(DisplayName = "Reset", Description = "Sets the value to 0.")]
    public void Reset() => Value = 0;
}

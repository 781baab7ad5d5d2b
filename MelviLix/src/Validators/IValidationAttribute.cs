/*
 * Checks a value against its node host and keeps a settable Message.
 */
using System.ComponentModel.DataAnnotations;


namespace MelviLix.Validators
{
    public interface IValidationAttribute
    {
        string Message { get; set; }

        bool Validate(MelviLix.Node.Common.NodeHost host, object value);
    }
}

/*
 * Maps a value to a corrected value of any type.
 */
namespace MelviLix.Validators
{
    public interface IAutoCorrectAttribute
    {
        object GetCorrectedValue(object value);
    }
}

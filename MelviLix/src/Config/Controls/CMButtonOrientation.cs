/*
 * Button orientation choice: Auto, which is the default, or fixed horizontal or vertical.
 */
namespace MelviLix.Config.Controls
{
    public enum CMButtonOrientation
    {
        Auto,
        Horizontal,
        Vertical
    }
}

/*
 * Button layout choice: automatic, horizontal or vertical arrangement.
 */
namespace UICommon.Controls
{
    public enum CMButtonOrientation
    {
        Auto, Horizontal, Vertical
    }
}

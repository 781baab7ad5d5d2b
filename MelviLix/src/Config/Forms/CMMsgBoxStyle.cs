/*
 * Two message box styles, with Error as the default zero value.
 */
namespace MelviLix.Config.Forms
{
    public enum CMMsgBoxStyle
    {
        Error,
        Warning 
    }
}

namespace MelviLix.Interfaces
{
    /// <summary>
    /// Marks a theme control as a general control, one not tied to a node type;
    /// NamespaceBrowser collects these into GeneralControls.
    /// </summary>
    public interface IThemeControlOther : IThemeControl
    {
    }
}

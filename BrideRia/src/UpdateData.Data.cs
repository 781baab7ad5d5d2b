namespace BrideRia.Data;

/// <summary>
/// An update (or pull request build) the cloud offers for an installed version.
/// </summary>
public class UpdateData
{
    public string Name { get; set; }

    public string Version { get; set; }

    public string Description { get; set; }

    public string Status { get; set; }

    /// <summary>
    /// True when Version is newer than the installed version.
    /// </summary>
    public bool Update { get; set; }

    /// <summary>
    /// Download address of the update package.
    /// </summary>
    public string Url { get; set; }
}

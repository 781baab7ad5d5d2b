/*
 * Class-level attribute describing a node type: display and help texts, UI panels and controls,
 * allowed parents, file handling, templates and behavior flags. At most one may appear per class,
 * and subclasses inherit it. Parents and Controls are semicolon-separated strings that are exposed
 * as trimmed lists.
 */
namespace MelviLix.Node.Attributes;

[Serializable]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class NodeInfoAttribute : Attribute
{
    public string DisplayName { get; set; }
    public string Icon { get; set; }
    public string Info { get; set; }
    public string Description { get; set; }
    public string Parents { get; set; }
    public string ConfigPanel { get; set; }
    public string ConfigStrip { get; set; }
    public string Controls { get; set; }
    public bool InDevelopment { get; set; }
    public bool IsObsolete { get; set; }
    public bool UnsortedNode { get; set; }
    public bool Movable { get; set; }
    public bool PreventDelete { get; set; }
    public bool PreventRename { get; set; }
    public bool FolderNode { get; set; }
    public bool NodeIcon { get; set; }
    public bool FileNode { get; set; }
    public string FileTypeFilter { get; set; }
    public bool FileLoadOnAdd { get; set; }
    public string Catergory { get; set; }
    public string Templates { get; set; }
    public string DefaultTemplate { get; set; }
    public bool SystemNode { get; set; }

    public bool AllowOnlySingle { get; set; }

    public bool RequiresDocker { get; set; }

    /// <summary>
    /// Builds a new list on each call. Entries are trimmed but empty ones are kept, so "A; B;"
    /// yields A, B and an empty string. A null or empty Parents gives an empty list.
    /// </summary>
    public List<string> NodeParents
    {
        get
        {
            List<string> pnames = new List<string>();
            if (!string.IsNullOrEmpty(Parents))
            {
                var names = Parents.Split(';');
                foreach (var name in names)
                {
                    pnames.Add(name.Trim());
                }
            }
            return pnames;
        }
    }

    /// <summary>
    /// Uses the same splitting as NodeParents, applied to Controls.
    /// </summary>
    public List<string> NodeControls
    {
        get
        {
            List<string> pnames = new List<string>();
            if (!string.IsNullOrEmpty(Controls))
            {
                var names = Controls.Split(';');
                foreach (var name in names)
                {
                    pnames.Add(name.Trim());
                }
            }
            return pnames;
        }
    }
}

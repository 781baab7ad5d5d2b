/*
 * Pairs a display name and a path with a Color. ToString gives the name followed by the color's
 * text in parentheses, such as "Accent(255; 0; 0; 255)".
 */
#region
#endregion

namespace MelviLix.Drawing
{
    [Serializable]
    public class SystemColor
    {
        public SystemColor(string name, Color color, string path)
        {
            Name = name;
            Color = color;
            Path = path;
        }

        public string Name { get; set; }
        public Color Color { get; set; }
        public string Path { get; set; }

        public override string ToString()
        {
            return Name + "(" + Color + ")";
        }
    }
}

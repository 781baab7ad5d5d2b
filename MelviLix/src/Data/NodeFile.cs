namespace MelviLix.Data
{
    /// <summary>
    /// One data file of a node: its file name and content. Content is null in lists that only
    /// name the files.
    /// </summary>
    [Serializable]
    public class NodeFile
    {
        public NodeFile()
        {
        }

        public NodeFile(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; set; }

        public byte[] Data { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

using System;

namespace MelviLix.ValueTypes
{
    /// <summary>
    /// Text value of a node that the client shows or speaks (IThemePanel.SpeakText).
    /// </summary>
    [Serializable]
    public class CMString
    {
        public CMString()
        {
            Text = "";
        }

        public CMString(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}

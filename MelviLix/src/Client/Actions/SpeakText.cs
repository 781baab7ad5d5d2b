/*
 * Serializable action holding text to speak; Text starts empty rather than null, so ToString
 * returns an empty string until Text is assigned.
 */
using System;

namespace MelviLix.Client.Actions
{
    [Serializable]
    public class SpeakText
    {
        public string ActionName = "SpeakText";
        public string Text { get; set; }

        public SpeakText()
        {
            Text = "";
            ActionName = "SpeakText";
        }
        
        public override string ToString()
        {
            return Text;
        }        
    }
}

using System;

namespace MelviLix.ValueTypes
{
    /// <summary>
    /// One state of an enumerated value (NORSAVANEnum): its number and the text shown for it.
    /// </summary>
    [Serializable]
    public class EnumItem
    {
        public EnumItem()
        {
            Text = "";
        }

        public EnumItem(int value, string text)
        {
            Value = value;
            Text = text;
        }

        public int Value { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}

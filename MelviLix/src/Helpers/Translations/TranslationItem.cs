/*
 * Serializable pair holding a translation's name and its text.
 */
using System;

namespace MelviLix.Helpers.Translations;

[Serializable]
public class TranslationItem
{
    public string Name;
    public string Text;

    public TranslationItem(string name, string text)
    {
        Name = name; 
        Text = text;
    }
}

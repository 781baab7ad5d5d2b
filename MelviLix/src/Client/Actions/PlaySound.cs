/*
 * Serializable action that holds a single sound path, empty by default; ToString returns the path
 * itself, so its display text is the sound.
 */
using System;
using MelviLix.Object.Attributes;

namespace MelviLix.Client.Actions;

[Serializable]
[Editor("General.TypeEditors.SoundPathTypeEditor")]
public class PlaySound
{
    public string ActionName = "PlaySound";

    public string Sound { get; set; }

    public PlaySound()
    {
        Sound = "";
        ActionName = "PlaySound";
    }

    public override string ToString()
    {
        return Sound;
    }
}

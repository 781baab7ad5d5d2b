/*
 * Exception that carries a path and a text. The parameterless constructor sets both to empty
 * strings instead of null, and neither constructor passes a message to the base Exception.
 */
using System;

namespace MelviLix.Drivers.Exceptions;

[Serializable]
public class NotConnectedException : Exception
{
    public string Path { get; set; }
    public string Text { get; set; }

    public NotConnectedException()
    {
        Path = "";
        Text = "";
    }

    public NotConnectedException(string path, string text)
    {
        Path = path;
        Text = text;
    }
}

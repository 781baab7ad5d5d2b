/*
 * Holds per-platform launch settings for one action: a Windows program with arguments and working
 * directory, an Android program or URL, an iOS URL and a browser URL, each with its own enable
 * switch. The parameterless constructor fills defaults through Initialize. GetObjectData writes
 * the properties under fixed string keys and the serialization constructor reads them back, so
 * both key lists must stay identical. ToString turns the enabled parts into a one-line summary.
 */
using System;
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;

namespace MelviLix.Client.Actions;

[Serializable]
public class RunProgram2 : ISerializable
{
    /// <summary>
    /// Not among the serialized keys, so a deserialized instance keeps this initializer value.
    /// </summary>
    public string ActionName = "RunProgram";

    /// <summary>
    /// AndroidUrl is not assigned here and starts as null; in ToString, string concatenation prints
    /// null as nothing.
    /// </summary>
    private void Initialize()
    {
        WinEnable = false;
        WinProgramName = "";
        WinProgramArguments = "";
        WinWorkingDirectory = "";

        AndroidEnable = AndroidProgStartEnable.False;
        AndroidProgramName = "";

        IOSEnable = false;
        IOSUrl = "";

        BrowserEnable = false;
        BrowserUrl = "";
    }


    public RunProgram2()
    {
        Initialize();
    }

    /// <summary>
    /// Does not call Initialize. Each key is read by name, and SerializationInfo throws a
    /// SerializationException if one is absent, so data lacking any of the eleven keys cannot be
    /// loaded.
    /// </summary>
    public RunProgram2(SerializationInfo info, StreamingContext ctxt)
    {
        WinEnable = info.GetBoolean("WinEnable");
        WinProgramName = info.GetString("WinProgramName");
        WinProgramArguments = info.GetString("WinProgramArguments");
        WinWorkingDirectory = info.GetString("WinWorkingDirectory");

        // The enum is stored as an object value, so it is read back with GetValue and a cast
        // rather than a typed getter.
        AndroidEnable = (AndroidProgStartEnable)info.GetValue("AndroidEnable", typeof(AndroidProgStartEnable));
        AndroidProgramName = info.GetString("AndroidProgramName");
        AndroidUrl = info.GetString("AndroidUrl");

        IOSEnable = info.GetBoolean("IOSEnable");
        IOSUrl = info.GetString("IOSUrl");

        BrowserEnable = info.GetBoolean("BrowserEnable");
        BrowserUrl = info.GetString("BrowserUrl");
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("WinEnable", WinEnable);
        info.AddValue("WinProgramName", WinProgramName);
        info.AddValue("WinProgramArguments", WinProgramArguments);
        info.AddValue("WinWorkingDirectory", WinWorkingDirectory);
        
        info.AddValue("AndroidEnable", AndroidEnable);
        info.AddValue("AndroidProgramName", AndroidProgramName);
        info.AddValue("AndroidUrl", AndroidUrl);

        info.AddValue("IOSEnable", IOSEnable);
        info.AddValue("IOSUrl", IOSUrl);

        info.AddValue("BrowserEnable", BrowserEnable);
        info.AddValue("BrowserUrl", BrowserUrl);
    }

    /// <summary>
    /// A three-way enum rather than a bool: Program and URL select which Android entry ToString
    /// reports, and any other value, such as False, reports none.
    /// </summary>
    [NodeSetting(DisplayName = "Android Enable",
        Category = "norsaVan Client Android",
        Description = "Enable this action on norsaVan Client for Android.")]
    public AndroidProgStartEnable AndroidEnable { get; set; }

    [NodeSetting(DisplayName = "Android Program Name",
        Category = "norsaVan Client Android",
        Description = "Name of the android program to start.")]
    public string AndroidProgramName { get; set; }


    [NodeSetting(DisplayName = "Android Url",
        Category = "norsaVan Client Android",
        Description = "Open URL in Android.")]
    public string AndroidUrl { get; set; }


    [NodeSetting(DisplayName = "IOS Enable",
        Category = "norsaVan Client iOS",
        Description = "Enable this action on norsaVan Client for iOS.")]
    public bool IOSEnable { get; set; }

    [NodeSetting(DisplayName = "IOS Url",
        Category = "norsaVan Client iOS",
        Description = "Open URL in iOS")]
    public string IOSUrl { get; set; }

    [NodeSetting(DisplayName = "Win Enable",
        Category = "norsaVan Client Windows",
        Description = "Enable this action on norsaVan Client for Windows.")]
    public bool WinEnable { get; set; }

    [NodeSetting(DisplayName = "Win Program Name",
        Category = "norsaVan Client Windows",
        Description = "Name of the windows program to start.")]
    public string WinProgramName { get; set; }

    [NodeSetting(DisplayName = "Win Program Arguments",
        Category = "norsaVan Client Windows",
        Description = "Arguments for the program.")]
    public string WinProgramArguments { get; set; }

    [NodeSetting(DisplayName = "Win Working Directory",
        Category = "norsaVan Client Windows",
        Description = "Working directory.")]
    public string WinWorkingDirectory { get; set; }

    [NodeSetting(DisplayName = "Browser Enable",
        Category = "norsaVan Client Web Browser",
        Description = "Enable this button on web browser.")]
    public bool BrowserEnable { get; set; }


    [NodeSetting(DisplayName = "Browser Url",
        Category = "norsaVan Client Web Browser",
        Description = "Open URL in web wrowser.")]
    public string BrowserUrl { get; set; }


    /// <summary>
    /// Appends enabled parts in the fixed order Android, iOS, Windows, browser, with ", " only
    /// between parts. Example: AndroidEnable Program with name app, and WinEnable true with tool
    /// and -v, gives "Android Program: app, Windows: tool -v".
    /// </summary>
    public override string ToString()
    {
        var s = "";

        if (AndroidEnable == AndroidProgStartEnable.Program)
        {
            s +=  "Android Program: " + AndroidProgramName;
        }

        if (AndroidEnable == AndroidProgStartEnable.URL)
        {
            if (s != "") s += ", ";
            s +=  "Android URL: " + AndroidUrl;
        }

        if (IOSEnable)
        {
            if (s != "") s += ", ";
            s +=  "iOS URL: " + IOSUrl;
        }

        if (WinEnable)
        {
            if (s != "") s += ", ";
            // Name and arguments are always joined by one space, so empty arguments leave a
            // trailing space; the working directory is not shown.
            s +=  "Windows: " + WinProgramName + " " + WinProgramArguments;
        }

        if (BrowserEnable)
        {
            if (s != "") s += ", ";
            s +=  "Browser URL: " + BrowserUrl;
        }

        // Nothing enabled yields an empty string.
        return s == "" ? "" : s;
    }
}

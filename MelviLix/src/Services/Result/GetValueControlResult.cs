/*
 * Pairs an IThemeControl with a list of PropertyUpdateClass entries, both as settable properties.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using MelviLix.Helpers;
using MelviLix.Interfaces;

namespace MelviLix.Services.Result;

public class GetValueControlResult
{
    public IThemeControl Control { get; set; }
    public List<PropertyUpdateClass> ValueUpdates { get; set; }
}

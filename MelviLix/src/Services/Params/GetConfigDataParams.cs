/*
 * Serializable, not a data contract; the HashSet drops duplicate Managers entries.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Services.Params;

[Serializable]
public class GetConfigDataParams
{
    public string CurrentPath;
    public HashSet<string> Managers;
}

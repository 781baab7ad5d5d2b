/*
 * Serializable, not a data contract; pairs a Path with a list of NodeFile.
 */
using System;
using System.Collections.Generic;
using MelviLix.Data;

namespace MelviLix.Services.Params;

[Serializable]
public class UploadNodeFilesParams
{
    public string Path;
    public List<NodeFile> Files;
}

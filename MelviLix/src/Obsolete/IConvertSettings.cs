/*
 * Maps a list of node setting data to a converted list of the same type.
 */
using MelviLix.Node.Attributes;
using System.Collections.Generic;

namespace MelviLix.Obsolete
{
    public interface IConvertSettings
    {
        List<NodeSettingData> ConvertSettings(List<NodeSettingData> input);
    }
}

/*
 * Signature for a callback that takes no arguments and returns nothing, named for starting a new
 * version download.
 */
namespace UICommon.Common
{
    public delegate void DownloadNewVersionDelegate();
}

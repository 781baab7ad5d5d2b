/*
 * Import modes; Add is first, so it is what an unset value reads as.
 */
namespace MelviLix.Common
{
    public enum ImportActionEnum
    {
        Add,
        Replace,
        Merge,
        Upload
    }
}

/*
 * Signature for a callback that carries one integer progress value.
 */
namespace UICommon.Common
{
    public delegate void SetProgressBarDelegate(int value);
}

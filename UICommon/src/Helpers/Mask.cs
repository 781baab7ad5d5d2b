/*
 * Kinds of input mask, from none to dates, phones, addresses and numbers.
 */
namespace UICommon.Helpers
{
    public enum Mask
    {
        None,
        DateOnly, 
        PhoneWithArea,
        IpAddress,
        SSN,
        Decimal,
        Digit
    }
}

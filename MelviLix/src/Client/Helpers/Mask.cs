/*
 * Enumerates seven mask kinds, with None as the default zero value.
 */
namespace MelviLix.Client.Helpers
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

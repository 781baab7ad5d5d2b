// STAND-IN for SIPSorcery.SIP.App.SdpType (SIPSorcery is not served on NuGet): the role of a
// session description in the offer/answer exchange.
namespace SIPSorcery.SIP.App
{
    public enum SdpType
    {
        offer,
        answer
    }
}

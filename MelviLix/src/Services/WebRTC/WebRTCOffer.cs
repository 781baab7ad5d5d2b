/*
 * Extends the offer base, which assigns a fresh Id, with a HostPath field.
 */
using System;

namespace MelviLix.Services.WebRTC;
[Serializable]
public class WebRTCOffer : WebRTCOfferBase
{
    public string HostPath;
}

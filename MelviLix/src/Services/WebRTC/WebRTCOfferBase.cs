/*
 * Holds an Id with SDP offer and answer strings.
 */
using System;
using MelviLix.Data;

namespace MelviLix.Services.WebRTC;

[Serializable]
public class WebRTCOfferBase
{
    public WebRTCOfferBase()
    {
        // Every constructed instance gets its own new GUID string as its Id.
        this.Id = Guid.NewGuid().ToString();
    }
    
    public string Id;
    public string SDPOffer;
    public string SDPAnswer;
}

/*
 * Serializable offer that adds a single HostPath string to WebRTCOfferBase.
 */
using System;

namespace MelviLix.Services.WebRTC
{
    [Serializable]
    public class WebRTCOfferNORSAVAN4 : WebRTCOfferBase
    {
        public string HostPath;

        public WebRTCOfferNORSAVAN4()
        {

        }
    }
}

using System;

namespace MelviLix.Services.WebRTC
{
    public class ServerConnect
    {
        public Guid DeviceId { get; set; }
        public string SessionId { get; set; }

        public Guid UserId { get; set; }
        public string Username { get; set; }

        public Guid HubId { get; set; }
        public string HubConnectionId { get; set; }
        public string ClientConnectionId { get; set; }
        public string Subject { get; set; }

        public string SDPOffer { get; set; }
        public string SDPAnswer { get; set; }
    }
}

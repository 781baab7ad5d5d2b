/*
 * Describes one WebRTC session identified by SessionId. It takes a client connect and ICE
 * candidates, is started and stopped, and raises OnSessionFailed with itself.
 */
using System;

namespace MelviLix.Services.WebRTC
{
    public interface IWebRTCSession
    {
        String SessionId { get; }

        event OnSessionRemoveDelegate OnSessionFailed;

        bool Config { get; }

        void ClientConnect(ServerConnect hubConnect);

        void OnIceCandidate(IceCandidateData hub);

        void Start();

        void Stop();
    }

    public delegate void OnSessionRemoveDelegate(IWebRTCSession session);
}

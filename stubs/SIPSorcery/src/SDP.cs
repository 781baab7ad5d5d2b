// STAND-IN for SIPSorcery.Net.SDP (SIPSorcery is not served on NuGet). Parses and writes the
// session description text that the in-process RTCPeerConnection exchanges: one data-channel
// media section carrying the ICE credentials (a=ice-ufrag / a=ice-pwd, the key under which a
// peer connection is found in the in-process registry), the DTLS fingerprint and the host
// candidates. Public members are those MelviLix calls: ParseSDPDescription, Media, IceCandidates.
using System;
using System.Collections.Generic;
using System.Text;

namespace SIPSorcery.Net
{
    public class SDP
    {
        internal string SessionId;
        internal string IceUfrag;
        internal string IcePwd;
        internal string DtlsFingerprint;
        internal string DtlsSetup;

        /// <summary>Media sections (m= lines) in their order in the text.</summary>
        public List<SDPMediaAnnouncement> Media = new List<SDPMediaAnnouncement>();

        /// <summary>
        /// Parses session description text. Session-level ICE and DTLS attributes apply to
        /// every media section that does not set its own.
        /// </summary>
        public static SDP ParseSDPDescription(string sdpDescription)
        {
            if (sdpDescription == null)
                throw new ArgumentNullException(nameof(sdpDescription));

            var sdp = new SDP();
            SDPMediaAnnouncement media = null;
            var lines = sdpDescription.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                if (line.Length < 2 || line[1] != '=')
                    continue;
                var value = line.Substring(2);
                switch (line[0])
                {
                    case 'o':
                        // o=<username> <sess-id> <sess-version> <nettype> <addrtype> <address>
                        var origin = value.Split(' ');
                        if (origin.Length > 1)
                            sdp.SessionId = origin[1];
                        break;
                    case 'm':
                        // m=<media> <port> <proto> <fmt>
                        var parts = value.Split(' ');
                        media = new SDPMediaAnnouncement
                        {
                            MediaType = parts[0],
                            Port = parts.Length > 1 && int.TryParse(parts[1], out var port) ? port : 0,
                            Transport = parts.Length > 2 ? parts[2] : null,
                            MediaFormat = parts.Length > 3 ? string.Join(" ", parts, 3, parts.Length - 3) : null
                        };
                        sdp.Media.Add(media);
                        break;
                    case 'a':
                        ParseAttribute(sdp, media, value);
                        break;
                }
            }

            foreach (var m in sdp.Media)
            {
                m.IceUfrag ??= sdp.IceUfrag;
                m.IcePwd ??= sdp.IcePwd;
                m.DtlsFingerprint ??= sdp.DtlsFingerprint;
                m.DtlsSetup ??= sdp.DtlsSetup;
            }
            // The session-level values stand for the first media section when only it sets them.
            if (sdp.Media.Count > 0)
            {
                sdp.IceUfrag ??= sdp.Media[0].IceUfrag;
                sdp.IcePwd ??= sdp.Media[0].IcePwd;
                sdp.DtlsFingerprint ??= sdp.Media[0].DtlsFingerprint;
                sdp.DtlsSetup ??= sdp.Media[0].DtlsSetup;
            }
            return sdp;
        }

        private static void ParseAttribute(SDP sdp, SDPMediaAnnouncement media, string attribute)
        {
            var colon = attribute.IndexOf(':');
            var name = colon < 0 ? attribute : attribute.Substring(0, colon);
            var value = colon < 0 ? null : attribute.Substring(colon + 1).Trim();
            switch (name)
            {
                case "ice-ufrag":
                    if (media != null) media.IceUfrag = value; else sdp.IceUfrag = value;
                    break;
                case "ice-pwd":
                    if (media != null) media.IcePwd = value; else sdp.IcePwd = value;
                    break;
                case "fingerprint":
                    if (media != null) media.DtlsFingerprint = value; else sdp.DtlsFingerprint = value;
                    break;
                case "setup":
                    if (media != null) media.DtlsSetup = value; else sdp.DtlsSetup = value;
                    break;
                case "mid":
                    if (media != null) media.MediaID = value;
                    break;
                case "candidate":
                    // Kept without the "candidate:" prefix, as a trickled RTCIceCandidate carries it.
                    if (media != null && !string.IsNullOrEmpty(value))
                        media.IceCandidates.Add(value);
                    break;
            }
        }

        /// <summary>Writes the description as SDP text (RFC 4566 line order).</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("v=0\r\n");
            sb.Append($"o=- {SessionId ?? "0"} 2 IN IP4 127.0.0.1\r\n");
            sb.Append("s=-\r\n");
            sb.Append("t=0 0\r\n");
            if (Media.Count > 0)
            {
                sb.Append("a=group:BUNDLE");
                for (var i = 0; i < Media.Count; i++)
                    sb.Append(' ').Append(Media[i].MediaID ?? i.ToString());
                sb.Append("\r\n");
            }
            foreach (var m in Media)
            {
                sb.Append($"m={m.MediaType} {m.Port} {m.Transport} {m.MediaFormat}\r\n");
                sb.Append("c=IN IP4 0.0.0.0\r\n");
                if (m.IceUfrag != null) sb.Append($"a=ice-ufrag:{m.IceUfrag}\r\n");
                if (m.IcePwd != null) sb.Append($"a=ice-pwd:{m.IcePwd}\r\n");
                if (m.DtlsFingerprint != null) sb.Append($"a=fingerprint:{m.DtlsFingerprint}\r\n");
                if (m.DtlsSetup != null) sb.Append($"a=setup:{m.DtlsSetup}\r\n");
                if (m.MediaID != null) sb.Append($"a=mid:{m.MediaID}\r\n");
                foreach (var candidate in m.IceCandidates)
                    sb.Append($"a=candidate:{candidate}\r\n");
                if (m.IceCandidates.Count > 0)
                    sb.Append("a=end-of-candidates\r\n");
            }
            return sb.ToString();
        }
    }

    /// <summary>One media section (m= line) of a session description.</summary>
    public class SDPMediaAnnouncement
    {
        internal string MediaType;
        internal int Port;
        internal string Transport;
        internal string MediaFormat;
        internal string MediaID;
        internal string IceUfrag;
        internal string IcePwd;
        internal string DtlsFingerprint;
        internal string DtlsSetup;

        /// <summary>The a=candidate values of this section, without the "candidate:" prefix.</summary>
        public List<string> IceCandidates = new List<string>();
    }
}

namespace BrideRia.Data;

/// <summary>
/// Represents the peer settings returned by the provisioning API after registration.
/// </summary>
public sealed record WireGuardPeerSettingsResponse
{
    /// <summary>
    /// Gets or sets the VPN IP address (with CIDR suffix) assigned to this controller's WireGuard interface.
    /// </summary>
    public required string InterfaceAddress { get; set; }

    /// <summary>
    /// Gets or sets the base64-encoded public key of the cloud WireGuard server.
    /// </summary>
    public required string ServerPublicKey { get; set; }

    /// <summary>
    /// Gets or sets the "host:port" endpoint of the cloud WireGuard server.
    /// </summary>
    public required string Endpoint { get; set; }

    /// <summary>
    /// Gets or sets the IP addresses routable through the tunnel (e.g., "10.200.200.0/24").
    /// </summary>
    public required string AllowedIps { get; set; }

    /// <summary>
    /// Gets or sets the interval in seconds for WireGuard persistent keepalive packets. Defaults to 25.
    /// </summary>
    public int PersistentKeepalive { get; set; } = 25;

    /// <summary>
    /// Gets or sets the interval in seconds at which this controller periodically calls the IoT Registration API.
    /// Defaults to 3600 (1 hour). Set to 0 to disable periodic calls.
    /// </summary>
    public int ApiCallIntervalSeconds { get; set; } = 3600;
}

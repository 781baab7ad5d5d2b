// STAND-IN for the cloud directory: the registry of controllers it knows, read from a JSON file
// that maps each access id to the controller's name, addresses and public key.
using System.Text.Json;

namespace NORSAVANCloud;

/// <summary>
/// One controller as the cloud registers it.
/// </summary>
public class CloudController
{
    public string ServerName { get; set; }
    public string LocalAddress { get; set; }
    public string PublicAddress { get; set; }
    public string GatewayAddress { get; set; }
    public string PublicKey { get; set; }
    public string UserAccount { get; set; }
    public string Password { get; set; }
}

/// <summary>
/// Access id → controller. Access ids match exactly (ordinal), as the client compares the
/// controller's own access id with the profile's.
/// </summary>
public class CloudRegistry
{
    private readonly Dictionary<string, CloudController> _controllers;

    public CloudRegistry(IDictionary<string, CloudController> controllers)
    {
        _controllers = new Dictionary<string, CloudController>(controllers ?? new Dictionary<string, CloudController>(), StringComparer.Ordinal);
    }

    public int Count => _controllers.Count;
    public IEnumerable<string> AccessIds => _controllers.Keys;

    /// <summary>
    /// Reads a registry file: a JSON object whose property names are access ids and whose values
    /// hold ServerName, LocalAddress, PublicAddress, GatewayAddress and PublicKey.
    /// </summary>
    public static CloudRegistry Load(string path)
    {
        var json = File.ReadAllText(path);
        var controllers = JsonSerializer.Deserialize<Dictionary<string, CloudController>>(json,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        return new CloudRegistry(controllers);
    }

    public CloudController Find(string accessId)
    {
        if (string.IsNullOrEmpty(accessId)) return null;
        return _controllers.TryGetValue(accessId, out var controller) ? controller : null;
    }
}

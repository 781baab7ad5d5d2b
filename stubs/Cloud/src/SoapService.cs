// STAND-IN for the cloud's SOAP 1.1 web service (namespace http://tempuri.org/, the operations of
// MelviLix.NORSAVANService.NORSAVANServiceSoap). CloudServer hands it every POST that carries a
// SOAPAction header; it answers from the cloud registry:
//   GetController / GetPublicAddress / GetServerAddresses (accessID) → the registered controller
//   (null when the access id is unknown; licence status NotRegistered); GetControllers(userName, password) → the controllers whose
//   UserAccount/Password match; the *Json operations answer empty (they write JSON on the real
//   service's own response, not through SOAP); GetNORSAVANUpdates(mono) → the version the cloud offers
//   (Version; default this build's), Update = it is newer than this build's (the request names no
//   version: the caller runs this same library build).
//   RegisterController / RegisterController2 → the licence sent back REFUSED (no signature; the
//   stand-in signs nothing). SendEmail / SendNotificationAndroid / SendNotificationiOS → kept in
//   Outbox (the stand-in sends nothing out). Unknown operation or unreadable envelope → SOAP Fault 500.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using MelviLix.Helpers.Instance;
using NuGet.Versioning;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using MelviLix.NORSAVANService;

namespace NORSAVANCloud;

/// <summary>
/// One message the SOAP service was asked to send (e-mail or notification).
/// </summary>
public class CloudMessage
{
    public string Kind { get; set; }
    public int ControllerID { get; set; }
    public string HardwareID { get; set; }
    public string To { get; set; }
    public string Subject { get; set; }
    public string Message { get; set; }
}

public class SoapService
{
    private static readonly XNamespace Tns = "http://tempuri.org/";
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private readonly CloudRegistry _registry;

    public SoapService(CloudRegistry registry)
    {
        _registry = registry;
    }

    /// <summary>
    /// The version GetNORSAVANUpdates offers (a semantic version); null = this build's.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// The e-mails and notifications asked for, in order.
    /// </summary>
    public ConcurrentQueue<CloudMessage> Outbox { get; } = new();

    /// <summary>
    /// Answers one SOAP request; returns the HTTP status and the response envelope.
    /// </summary>
    public (int Status, string Envelope) Handle(string soapAction, string requestXml)
    {
        string operation = null;
        try
        {
            var body = XDocument.Parse(requestXml).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            if (body == null) return Fault("The request holds no SOAP body.");
            operation = body.Name.LocalName;
            var action = soapAction?.Trim('"');
            if (body.Name.Namespace != Tns || (!string.IsNullOrEmpty(action) && action != Tns.NamespaceName + operation))
                return Fault($"Unknown operation {body.Name}.");
            string Arg(string name) => body.Element(Tns + name)?.Value;
            int IntArg(string name) => int.TryParse(Arg(name), out var v) ? v : 0;

            object result;
            switch (operation)
            {
                case "GetController":
                    result = ToControllers2(Arg("accessID"));
                    break;
                case "GetPublicAddress":
                    result = _registry.Find(Arg("accessID"))?.PublicAddress;
                    break;
                case "GetServerAddresses":
                    var c = _registry.Find(Arg("accessID"));
                    result = c == null ? null : new ServerAddresses { ServerAddress = c.PublicAddress, LocalAddress = c.LocalAddress, LocalValid = false };
                    break;
                case "GetControllers":
                    var user = Arg("userName");
                    var password = Arg("password");
                    result = _registry.AccessIds
                        .Where(id => !string.IsNullOrEmpty(user) && _registry.Find(id).UserAccount == user && _registry.Find(id).Password == password)
                        .Select(ToControllers2).ToArray();
                    break;
                case "GetControllerJson":
                case "GetControllersJson":
                case "GetPublicAddressJson":
                case "GetServerAddressesJson":
                    return Answer(operation, null, null);
                case "GetNORSAVANUpdates":
                    var mono = XmlConvert.ToBoolean(Arg("mono") ?? "false");
                    var running = GlobalVariables.GetNorsavanBuildVersionString();
                    var version = Version ?? running;
                    result = new InstallerData { Name = mono ? "NORSAVAN (Mono)" : "NORSAVAN", Version = version, Description = mono ? "Mono package" : "Windows installer", Status = "OK",
                        Update = SemanticVersion.Parse(version) > SemanticVersion.Parse(running) };
                    break;
                case "RegisterController":
                    var license = Read<License>(body.Element(Tns + "license"), "license");
                    if (license == null) return Fault("No licence given.");
                    license.Signature = null;
                    license.LicenseStatus = license.ID <= 0 ? LicenseStatus.Unregistered : LicenseStatus.SignatureError;
                    result = license;
                    break;
                case "RegisterController2":
                    var license2 = Read<License2>(body.Element(Tns + "license"), "license");
                    if (license2 == null) return Fault("No licence given.");
                    license2.Signature = null;
                    license2.LicenseStatus = _registry.Find(license2.AccessID) == null ? License2Status.NotRegistered : License2Status.SignatureError;
                    result = license2;
                    break;
                case "SendEmail":
                    Outbox.Enqueue(new CloudMessage { Kind = "E-mail", ControllerID = IntArg("controllerID"), HardwareID = Arg("hardwareID"), To = Arg("to"), Subject = Arg("subject"), Message = Arg("messsage") });
                    return Answer(operation, null, null);
                case "SendNotificationAndroid":
                case "SendNotificationiOS":
                    Outbox.Enqueue(new CloudMessage { Kind = operation.Substring("SendNotification".Length), ControllerID = IntArg("controllerID"), HardwareID = Arg("hardwareID"), To = Arg("gcmToken"), Message = Arg("messsage") });
                    return Answer(operation, null, null);
                default:
                    return Fault($"Unknown operation {operation}.");
            }

            return Answer(operation, result, result?.GetType() ?? typeof(string));
        }
        catch (Exception ex) when (ex is XmlException || ex is InvalidOperationException || ex is FormatException)
        {
            return Fault($"{operation ?? "Request"}: {ex.Message}");
        }
    }

    private Controllers2 ToControllers2(string accessId)
    {
        var c = _registry.Find(accessId);
        return c == null ? null : new Controllers2
        {
            ServerName = c.ServerName, AccessID = accessId, UserAccount = c.UserAccount, LocalAddress = c.LocalAddress,
            PublicAddress = c.PublicAddress, GatewayAddress = c.GatewayAddress, PublicKey = c.PublicKey,
            LicenseStatus = License2Status.NotRegistered // the stand-in registers no licence (the enum's default would read Valid)
        };
    }

    private static T Read<T>(XElement element, string name) where T : class
    {
        if (element == null) return null;
        var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = Tns.NamespaceName });
        using var reader = new StringReader(element.ToString());
        return (T)serializer.Deserialize(reader);
    }

    private static (int, string) Answer(string operation, object result, Type type)
    {
        var response = new XElement(Tns + (operation + "Response"));
        if (result != null)
        {
            var serializer = new XmlSerializer(type, new XmlRootAttribute(operation + "Result") { Namespace = Tns.NamespaceName });
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
                serializer.Serialize(writer, result);
            response.Add(doc.Root);
        }

        return (200, Envelope(response));
    }

    private static (int, string) Fault(string message)
        => (500, Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", message))));

    private static string Envelope(XElement content)
        => "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
            new XElement(Soap + "Body", content)).ToString(SaveOptions.DisableFormatting);

    /// <summary>
    /// True for a request CloudServer hands to this service (POST with a SOAPAction header).
    /// </summary>
    public static bool IsSoap(HttpListenerRequest request) => request.HttpMethod == "POST" && request.Headers["SOAPAction"] != null;

    /// <summary>
    /// Reads the request, answers it and closes the response.
    /// </summary>
    public void Serve(HttpListenerContext context)
    {
        string xml;
        using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
            xml = reader.ReadToEnd();
        var (status, envelope) = Handle(context.Request.Headers["SOAPAction"], xml);
        var bytes = Encoding.UTF8.GetBytes(envelope);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}

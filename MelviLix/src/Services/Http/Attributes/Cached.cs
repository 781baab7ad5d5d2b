using System;

namespace MelviLix.Services.Http.Attributes
{
    /// <summary>
    /// Marks a web-service method whose response the client may cache: ServiceBase then sends it
    /// with a Cache-Control max-age header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class Cached : Attribute
    {
    }
}

using System;

namespace MelviLix.Services.Http.Attributes
{
    /// <summary>
    /// Marks a web-service method of a <see cref="ServiceBase"/> that only a signed-in caller may
    /// run. <see cref="Authorize"/> asks the host's <see cref="Authorizer"/> about the connection
    /// being served (cookie, authorization header, address); without one, every call is refused.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class AuthorizeAttribute : Attribute
    {
        /// <summary>Session check of the hosting server, set when it starts its web services.</summary>
        public static Func<HttpContext, bool> Authorizer { get; set; }

        public virtual bool Authorize()
        {
            var context = HttpServerBase.CurrentContext;
            var authorizer = Authorizer;
            if (context == null || authorizer == null)
                return false;
            return authorizer(context);
        }
    }
}

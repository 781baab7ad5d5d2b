/*
 * Dispatches an HTTP request to a public method of the derived service chosen by the request name,
 * gating methods marked Authorize and flagging Cached ones. A method may take the raw stream, a
 * JSON body read into its first parameter, or the request's positional parameters. A Stream result
 * is sent as is, other non-null results go out as JSON, and null becomes OK for void methods or
 * not-found otherwise; any failure is logged and answered with not-found.
 */
using MelviLix.Helpers.Serialization;
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.Services.Http.Attributes;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MelviLix.Helpers;

namespace MelviLix.Services.Http
{

    public abstract class ServiceBase
    {
        public abstract string BasePath { get; }
        public static IServer Server => Helpers.Instance.NORSAVANServerInstance.Server;
        public void ProcessRequest(Stream stream, HttpRequest request)
        {
            CallWebserviceFunction(stream, request);
        }
        public void CallWebserviceFunction(Stream stream, HttpRequest request)
        {
            try
            {
                var thisType = GetType();
                var name = request.Name;
                // An empty name routes to a method called Default.
                if (name == "")
                    name = "Default";
                // Matching is by exact, case-sensitive name over all public methods, inherited
                // ones included; among overloads the first one GetMethods returns wins, and that
                // order is not guaranteed.
                var method = thisType.GetMethods().FirstOrDefault(x => x.Name == name);
                if (method == null)
                {
                    request.SendNotFound(stream);
                    return;
                }

                var authorizeAttribute = method.GetCustomAttributes(typeof(AuthorizeAttribute), true).FirstOrDefault();
                if (authorizeAttribute != null)
                {
                    // While the configuration is loading, protected methods answer unavailable;
                    // unprotected ones still run.
                    if (Server.ConfigurationLoading)
                    {
                        // in configuring mode
                        request.SendUnavailable(stream);
                        return;
                    }
                    else
                    {
                        if (!((AuthorizeAttribute)authorizeAttribute).Authorize())
                        {
                            request.SendUnauthorized(stream);
                            return;
                        }
                    }
                }


                var cachedAttribute = method.GetCustomAttributes(typeof(Cached), true).FirstOrDefault();
                bool cached = cachedAttribute != null;


                var pars = method.GetParameters();
                // A stream-taking method gets the raw connection stream as its only argument; the
                // connection is then marked to close, so BeginRec's loop ends after this request,
                // and OK is sent.
                if (pars.Length>0 && pars[0].ParameterType == typeof(Stream))
                {
                    method.Invoke(this, new object[] { stream });
                    HttpServerBase.CurrentContext.KeepAlive = false;
                    request.SendOK(stream);
                    return;
                }

                var buff = request.ReadContent();
                // A non-empty body is read as UTF-8 JSON into the first parameter's type and
                // passed as the only argument.
                if (buff != null && buff.Length > 0 && pars.Length > 0)
                {
                    string content = Encoding.UTF8.GetString(buff);
                    var dataObject = JSSer.Deserialize(content, pars[0].ParameterType);
                    var result = method.Invoke(this, new object[] { dataObject });
                    if (result is Stream str)
                    {
                        request.SendResponse(stream, str, cached);
                    }
                    else if (result != null)
                    {
                        HttpServerBase.CurrentContext.ContentType = "application/json";
                        request.SendResponse(stream, new MemoryStream(Encoding.UTF8.GetBytes(JSSer.Serialize(result))), cached);
                    }
                    else
                    {
                        if (method.ReturnType == typeof(void))
                            request.SendOK(stream);
                        else
                            request.SendNotFound(stream);
                    }
                }
                else
                {
                    // Otherwise the first pars.Length request parameters are passed in order, e.g.
                    // for M(a, b) and parameters x, y, z the call is M(x, y); having fewer
                    // parameters than needed throws and ends as not-found.
                    var result = method.Invoke(this, request.Parameters.GetRange(0, pars.Length).Cast<object>().ToArray());
                    if (result is Stream str)
                    {
                        request.SendResponse(stream, str, cached);
                    }
                    else if (result != null)
                    {
                        HttpServerBase.CurrentContext.ContentType = "application/json";
                        request.SendResponse(stream, new MemoryStream(Encoding.UTF8.GetBytes(JSSer.Serialize(result))), cached);
                    }
                    else
                    {
                        if (method.ReturnType == typeof(void))
                            request.SendOK(stream);
                        else
                            request.SendNotFound(stream);
                    }
                
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside an invoked method arrive wrapped by reflection, with
                // the original in InnerException.
                Console.WriteLine(ex.Message + ex.InnerException + ex.StackTrace);
                request.SendNotFound(stream);
            }
        }
        /// <summary>
        /// A setting that is null falls through to the value lookup.
        /// </summary>
        public object GetSettingOrValue(NodeHost host, string propertyName)
        {
            if (host == null) return null;

            var obj = host.GetSetting(propertyName);
            if (obj != null)
                return obj;
            obj = host.GetValue(propertyName);
            return obj;
        }

        /// <summary>
        /// The order is reversed here: the value is tried first, and a null result falls back to
        /// writing the property as a setting, passing false.
        /// </summary>
        public object SetSettingOrValue(NodeHost host, string propertyName, object obj)
        {
            var res = host.SetValue(propertyName, obj);
            if (res != null)
                return res;
            else
                return host.SetSetting(propertyName, obj, false);

        }
        /// <summary>
        /// Does nothing on a thread without a current context.
        /// </summary>
        public void SetContentType(string type)
        {
            if (HttpServerBase.CurrentContext != null)
                HttpServerBase.CurrentContext.ContentType = type;
        }
    }
}

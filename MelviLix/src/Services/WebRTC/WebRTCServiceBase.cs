/*
 * Dispatches a request by reflection to a public method of the derived service class, chosen by
 * the request name. The name is split into a method name and positional string arguments. The Post
 * JSON and any uploaded stream are appended to those arguments, and the return value is wrapped in
 * a WebRTCResponse. The calling session is stored in a thread-static field, so the invoked method
 * can reach it through Session or Session2 while it runs on that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using MelviLix.Attributes;
using MelviLix.Helpers.Serialization;

namespace MelviLix.Services.WebRTC
{
    public abstract class WebRTCServiceBase
    {
        /// <summary>
        /// Each thread sees only the session that the last ProcessRTCRequest on that thread set.
        /// </summary>
        [ThreadStatic]
        public static IWebRTCSession Session;

        /// <summary>
        /// The explicit cast throws InvalidCastException when the current session is not a
        /// WebRTCSession.
        /// </summary>
        public static WebRTCSession Session2 => (WebRTCSession)Session;

        protected WebRTCServiceBase()
        {

        }

        #region && 16.08.2022  NORSAVAN2023 raw data

        /// <summary>
        /// Returns null when the name is missing or matches no service method, and the caller then
        /// sends nothing. Any exception yields an empty response with Status false.
        /// </summary>
        public WebRTCResponse ProcessRTCRequest(
            IWebRTCSession session, WebRTCRequest comm)
        {
            try
            {
                Session = session;

                if (comm.Name == null)
                  {
                    return null;
                }
                string name = comm.Name;
                List<object> pars = new List<object>();

                // In path form, the first segment is the method name and later segments are string
                // arguments with any query part removed. For example, "GetItem/5/a?x=1" calls
                // GetItem("5", "a").
                if (name.Contains("/"))
                {
                    var p = name.Split(new char[] { '/' });
                    name = p[0];
                    if (p.Length > 1)
                    {
                        for (int i = 1; i < p.Length; i++)
                        {
                            var par = p[i];
                            if (par.Contains("?"))
                            {
                                par = par.Substring(
                                    0,
                                    par.IndexOf('?'));
                            }
                            pars.Add(par);
                        }
                    }
                }
                else
                {
                    // In query form, the values of all keys except "_" become arguments in order.
                    // For example, "Find?q=abc&_=123" calls Find("abc").
                    if (name.Contains("?"))
                    {
                        var str = name.Substring(name.LastIndexOf("?", StringComparison.Ordinal) + 1);
                        var q = HttpUtility.ParseQueryString(str);

                        pars.AddRange((from k in q.AllKeys.Where(k => k != "_") select q[k]).ToList());
                        name = name.Substring(0, name.LastIndexOf("?", StringComparison.Ordinal));
                    }
                }

                // Only the first method with that name is taken, so overloads are not resolved by
                // argument count.
                var m = GetType().GetMethods().FirstOrDefault(x => x.Name == name && IsServiceMethod(x));
                if (m == null)
                {
                    return null;
                }
                var ps = m.GetParameters();
                if (!string.IsNullOrEmpty(comm.Post))
                {
                    // The Post JSON is converted to the type of the first parameter but is added
                    // after any name arguments, so it reaches the first parameter only when the
                    // name carried none.
                    object v = JSSer.Deserialize(comm.Post, ps[0].ParameterType);
                    pars.Add(v);
                }

                var rs = new WebRTCResponse() { Name = name };

                if (comm.DataLength > 0)
                {
                    pars.Add(comm.UploadedStream); //am Ende des von JS übergebenen pars Arrays anfügen
                }

                // Argument count and types must fit the signature exactly; a mismatch throws and
                // is caught below.
                var o = m.Invoke(this, pars.ToArray());

                // Streams pass through unchanged, strings go out as UTF-8 text and other non-null
                // results as JSON. A null or void result leaves Stream null and DataLength 0.
                if (o is Stream str1)
                    rs.SetStream(str1);
                else
                {
                    if (o is string str)
                        rs.SetString(str);
                    else if (o != null)
                    {
                        var str2 = JSSer.Serialize(o);
                        rs.SetString(str2);
                    }
                }

                return rs;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return new WebRTCResponse();
            }
        }

        private static bool IsServiceMethod(MethodInfo method)
        {
            // GetBaseDefinition maps an override back to its first declaration, so overrides of
            // object members such as ToString are excluded as well.
            var declaringType = method.GetBaseDefinition().DeclaringType;
            return declaringType != typeof(object) && declaringType != typeof(WebRTCServiceBase);
        }
        #endregion
    }
}

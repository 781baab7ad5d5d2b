/*
 * Defines a serializable reply made of a success flag, a message and a value. Subclasses preset it
 * for failure, forbidden and success, and a helper picks the text to report for an exception.
 */
using MelviLix.Drivers.Exceptions;
using System;

namespace MelviLix.Services.Result
{
    [Serializable]
    public class WebResult
    {
        public bool Success;
        public string Message;
        public object Value;

        /// <summary>
        /// Checks run in order: an inner NotConnectedException's Text, then any inner exception's
        /// Message, then the outer NotConnectedException's Text, then the outer Message. So an
        /// outer NotConnectedException that wraps another exception reports the inner message.
        /// </summary>
        public static string ExceptionToText(Exception ex)
        {
            if (ex.InnerException is NotConnectedException connEx)
            {
                return connEx.Text;
            }
            else if (ex.InnerException != null)
            {
                return ex.InnerException.Message;
            }
            else if (ex is NotConnectedException nce)
            {
                return nce.Text;
            }

            return ex.Message;
        }
    }

    [Serializable]
    public class WebResultFail : WebResult
    {
        /// <summary>
        /// Leaves the fields at their defaults, so Success is false and Message and Value are null.
        /// </summary>
        public WebResultFail()
        {

        }

        public WebResultFail(string errorMessage)
        {
            Success = false;
            Value = null;
            Message = errorMessage;
        }
        public WebResultFail(string errorCaption, Exception ex)
        {
            Success = false;
            Value = null;
            Message = ExceptionToText(ex);
        }
    }

    [Serializable]
    public class WebResultNotAllowed : WebResult
    {
        public WebResultNotAllowed()
        {
            Success = false;
            Value = null;
            Message = "Forbidden";
        }
    }

    [Serializable]
    public class WebResultOK : WebResult
    {
        public WebResultOK()
        {

        }

        public WebResultOK(object value)
        {
            Success = true;
            Value = value;
            Message = "OK";
        }
    }
}

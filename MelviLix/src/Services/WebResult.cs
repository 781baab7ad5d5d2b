using System;
using System.Globalization;
using MelviLix.Helpers.Translations;
using MelviLix.Drivers.Exceptions;

namespace MelviLix.Services
{
    [Serializable]
    public class WebResult
    {
        public bool Success;
        public string Message;
        public object Value;

        public WebResult()
        {
        }

        public WebResult(object value)
        {
            this.Success = true;
            this.Value = value;
            this.Message = "OK";
        }

        public WebResult(CultureInfo culture, string errorMessage)
        {
            this.Success = false;
            this.Value = (object)null;
            this.Message = Translator.Translate("MelviLix", errorMessage, culture);
        }

        public WebResult(CultureInfo culture, string errorCaption, Exception ex)
        {
            this.Success = false;
            this.Value = (object)null;
            this.Message = Translator.Translate("MelviLix", WebResult.ExceptionToText(ex), culture);
        }

        public static string ExceptionToText(Exception ex)
        {
            if (ex.InnerException is NotConnectedException)
                return ((NotConnectedException)ex.InnerException).Text;
            if (ex.InnerException != null)
                return ex.InnerException.Message;
            if (ex is NotConnectedException)
                return ((NotConnectedException)ex).Text;

            return ex.Message;
        }
    }
}

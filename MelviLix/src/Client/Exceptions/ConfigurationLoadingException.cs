namespace MelviLix.Client.Exceptions
{
    /// <summary>
    /// Thrown by AspHttpClient.LoginAsync when the server answers 503 because its configuration is
    /// still loading; the message is the server's own error text.
    /// </summary>
    public class ConfigurationLoadingException : Exception
    {
        public ConfigurationLoadingException(string message) : base(message)
        {
        }
    }
}

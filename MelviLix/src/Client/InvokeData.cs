/*
 * Holds a function name and its data as two strings.
 */
namespace MelviLix.Client
{
    public class InvokeData
    {
        public string Function { get; set; }
        public string Data { get; set; }

        public InvokeData()
        {
        }
    }
}

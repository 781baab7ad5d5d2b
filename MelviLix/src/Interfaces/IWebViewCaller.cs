/*
 * Callback pair for a web view: an async page load notice and a synchronous message handler.
 */
using MelviLix.Client;
using System.Threading.Tasks;

namespace MelviLix.Interfaces
{
    public interface IWebViewCaller
    {
        Task OnLoadedAsync(string url);
        bool OnMessageReceived(InvokeData invokeData);
    }
}

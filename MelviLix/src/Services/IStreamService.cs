/*
 * Defines a duplex WCF contract. Clients send raw messages one-way through Stream, and the service
 * can reply through the callback's one-way StreamResponse.
 */
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MelviLix.Services
{
    // define the service contract
    [ServiceContract(CallbackContract = typeof(IStreamServiceCallback))]
    public interface IStreamService
    {
        /// <summary>
        /// With Action "*", this one operation receives every message action sent to the contract.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "*")]
        Task Stream(Message msg);
    }

    // define the service callback interface
    [ServiceContract]
    public interface IStreamServiceCallback
    {
        [OperationContract(IsOneWay = true, Action = "*")]
        void StreamResponse(Message msg);
    }
}

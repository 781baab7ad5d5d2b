/*
 * Tracks sent commands by id so a response with the same id can be matched to its request. Ids
 * come from an atomic counter. AddRequest stores the command and records the order of insertion,
 * and once more than 1000 entries exist the oldest is dropped. All dictionary and queue access
 * happens under one lock.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace MelviLix.Drivers.Matter;

public class RequestResponseMapper
{
     private readonly Dictionary<string, CommandMessage> _requests = new Dictionary<string, CommandMessage>();
        private readonly Queue<string> _order = new Queue<string>();
        private readonly object _lock = new object();

        private int _requestId = 0;
        private const int MaxResponses = 1000;

        public string GenerateRequestId()
        {
            // Interlocked lets ids be generated outside the lock; the first id is "1".
            return Interlocked.Increment(ref _requestId).ToString(CultureInfo.InvariantCulture);
        }

        public CommandMessage GetRequestFromResponse(string responseId)
        {
            lock (_lock)
            {
                // Returns null for unknown or evicted ids, and a lookup does not remove the entry.
                return _requests.TryGetValue(responseId, out var request) ? request : null;

            }
        }

        public void AddRequest(string commandId, CommandMessage commandMessage)
        {
            lock(_lock)
            {
                _requests[commandId] = commandMessage;
                _order.Enqueue(commandId);

                if(_requests.Count <= MaxResponses)
                {
                    return;
                }

                // Evicts one entry per add past the limit; for example, the 1001st distinct id
                // removes the first one.
                var oldest = _order.Dequeue();
                _requests.Remove(oldest);
            }
        }

}

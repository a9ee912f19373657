/*
 * Hands an ordering code from the Evaluation Options page to the Ordering Code Generator of the
 * same client: SetRequest leaves it, TakeRequest takes it once (null when there is none).
 */
using System.Collections.Concurrent;

namespace Frontend.Web.Data;

public class ManagerOrderingCodeRequest
{
    private readonly ConcurrentDictionary<string, string> requests = new();

    public void SetRequest(string clientId, string orderingCode)
    {
        requests[clientId] = orderingCode;
    }

    public string TakeRequest(string clientId)
    {
        return clientId != null && requests.TryRemove(clientId, out string code) ? code : null;
    }
}

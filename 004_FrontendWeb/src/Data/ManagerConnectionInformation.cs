/*
 * Tracks connection information per client, plus a separate set of clients whose port has been
 * found, and guards every method with the single _gate lock. Entries are only added here.
 * AddConnectionInformation keeps an existing entry and returns false, GetOrAdd creates a default
 * model on first use, and MarkPortFound is idempotent.
 */
using Shared.Models;

namespace Frontend.Web.Data;
internal sealed class ManagerConnectionInformation
{
    private readonly object _gate = new();

    public Dictionary<string, ConnectionInformationModel> Dic = new();

    /// <summary>
    /// Membership here is independent of Dic, so a client can be marked before it has any
    /// connection information.
    /// </summary>
    private readonly HashSet<string> _portFoundClients = new();
    public bool AddConnectionInformation(string clientId, ConnectionInformationModel connectionInformationModel)
    {
        lock (_gate)
        {
            if (!Dic.ContainsKey(clientId))
            {
                Dic.Add(clientId, connectionInformationModel);
                return true;
            }
            return false;
        }
    }

    public ConnectionInformationModel GetOrAdd(string clientId)
    {
        lock (_gate)
        {
            if (!Dic.TryGetValue(clientId, out var model))
            {
                model = new();
                Dic.Add(clientId, model);
            }
            return model;
        }
    }


    public void MarkPortFound(string clientId)
    {
        lock (_gate)
        {
            _portFoundClients.Add(clientId);
        }
    }

    public bool HasPortBeenFound(string clientId)
    {
        lock (_gate)
        {
            return _portFoundClients.Contains(clientId);
        }
    }

    public bool IsConnectionInformationExist(string clientId)
    {
        lock (_gate)
        {
            return Dic.ContainsKey(clientId);
        }
    }

}

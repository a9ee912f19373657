/*
 * Keeps the last position and counts read for each client id, written by PositionReader and the
 * operational-mode path, read by the dial and the cards.
 */
using Shared.Models;

namespace Frontend.Web.Data;

public class ManagerPositionAndCount
{
    public Dictionary<string, PositionAndCountModel> Dic = new();

    public bool IsPositionAndCountExist(string clientId)
    {
        return clientId != null && Dic.ContainsKey(clientId);
    }

    public void AddPositionAndCount(string clientId, PositionAndCountModel positionAndCountModel)
    {
        lock (Dic)
        {
            Dic[clientId] = positionAndCountModel;
        }
    }
}

/*
 * Keeps the current position recording of each client id. Starting a recording replaces the
 * client's list with a new empty one.
 */
namespace Frontend.Web.Data;

public class ManagerPositionRecorded
{
    public Dictionary<string, PositionDataRecordListModel> Dic = new();

    public bool IsPositionRecodedExist(string clientId)
    {
        return clientId != null && Dic.ContainsKey(clientId);
    }

    public void AddPositionRecorded(string clientId, PositionDataRecordListModel positionDataRecordListModel)
    {
        lock (Dic)
        {
            Dic[clientId] = positionDataRecordListModel;
        }
    }
}

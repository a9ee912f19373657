/*
 * Keeps the evaluation options chosen on the Evaluation Options page for each client id, so the
 * selection survives leaving and re-opening the page.
 */
using Shared.Models;

namespace Frontend.Web.Data;

public class ManagerEvaluationOptions
{
    public Dictionary<string, EvaluationOptionsModel> Dic = new();

    public bool IsEvaluationOptionsExist(string clientId)
    {
        return clientId != null && Dic.ContainsKey(clientId);
    }

    public void AddEvaluationOptions(string clientId, EvaluationOptionsModel evaluationOptionsModel)
    {
        lock (Dic)
        {
            evaluationOptionsModel.Id = clientId;
            Dic[clientId] = evaluationOptionsModel;
        }
    }
}

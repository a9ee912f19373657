/*
 * Keeps the encoder information read at connect time, one model per client id. Every page of a
 * client reads its encoder's serial number, catalog number and documents from here. One instance
 * serves all circuits, so the dictionary is guarded by one lock on writes.
 */
using Shared.Models;

namespace Frontend.Web.Data;

public class ManagerEncoderInformation
{
    private readonly object gate = new();

    public Dictionary<string, EncoderInformationModel> Dic = new();

    public bool IsEncoderInformationExist(string clientId)
    {
        return clientId != null && Dic.ContainsKey(clientId);
    }

    /// <summary>Adds or replaces the client's entry; a new connection brings a new encoder.</summary>
    public void AddEncoderInformation(string clientId, EncoderInformationModel encoderInformationModel)
    {
        lock (gate)
        {
            encoderInformationModel.Id = clientId;
            Dic[clientId] = encoderInformationModel;
        }
    }

    /// <summary>After a disconnect the client's entry stays, with every value blank.</summary>
    public void ResetEncoderInformationModelValues(string clientId)
    {
        lock (gate)
        {
            Dic[clientId] = new EncoderInformationModel
            {
                Id = clientId,
                FW_Version = "",
                CatalogNumber = "",
                SerialNumber = "",
                Resolution = "",
                Family = "",
                ImageName = "",
                Description1 = "",
                Description2 = "",
                ProductGuide = "",
                Drawing = "",
                ATR = ""
            };
        }
    }

    /// <summary>
    /// The serial number with every character a file name cannot hold replaced by '_', or "NA"
    /// when the client has no encoder information or no serial number.
    /// </summary>
    public string GetSerialNumberForFileName(string clientId)
    {
        string serial = IsEncoderInformationExist(clientId) ? Dic[clientId].SerialNumber : null;
        if (string.IsNullOrWhiteSpace(serial))
            return "NA";
        char[] invalid = Path.GetInvalidFileNameChars();
        return new string(serial.Trim().Select(c => invalid.Contains(c) || c == '\\' || c == ' ' ? '_' : c).ToArray());
    }
}

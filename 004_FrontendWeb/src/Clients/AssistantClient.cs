/*
 * Sends a question to the backend assistant and returns its parsed answer.
 */
using System.Net.Http.Json;
using Shared.Dtos;

namespace Frontend.Web.Clients
{
    public class AssistantClient
    {
        private readonly HttpClient httpClient;

        public AssistantClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<AssistantAnswerDto?> AskAsync(string clientId, string question, string connectedCatalogNumber, bool online)
        {
            // The question and catalog number are URL-escaped so spaces and & cannot break the
            // query; online is written as lowercase true or false, and a JSON null body returns
            // null.
            return await httpClient.GetFromJsonAsync<AssistantAnswerDto>(
                $"assistant/ask/{clientId}?q={Uri.EscapeDataString(question)}&connected={Uri.EscapeDataString(connectedCatalogNumber)}&online={(online ? "true" : "false")}");
        }
    }
}

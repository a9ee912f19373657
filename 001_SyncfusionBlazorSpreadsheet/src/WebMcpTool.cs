/*
 * A mutable tool definition with a name, a description, an input schema held as a string, and an
 * untyped output schema and annotations, all readable from and writable to JSON.
 */
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "WebMCP tool registration requires deserializing tool definitions from JavaScript and reusing the same instances for later execution.")]
    internal sealed class WebMcpTool : ISpreadsheetWebMcpTool
    {
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// InputSchema is a string, so the schema travels as JSON text inside a string value rather
        /// than as a nested object.
        /// </summary>
        [JsonPropertyName("inputSchema")]
        public string? InputSchema { get; set; }

        /// <summary>
        /// Typed object, so System.Text.Json reads this value into a JsonElement and leaves its
        /// structure uninterpreted. The same holds for Annotations.
        /// </summary>
        [JsonPropertyName("outputSchema")]
        public object? OutputSchema { get; set; }

        [JsonPropertyName("annotations")]
        public object? Annotations { get; set; }

        internal WebMcpTool() { }

        /// <summary>
        /// Sets only the name and description, so the schema and annotation properties stay null.
        /// </summary>
        internal WebMcpTool(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}

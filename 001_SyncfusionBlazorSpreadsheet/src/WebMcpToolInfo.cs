/*
 * An immutable tool description. Name, Description and InputSchema are init-only, so they are
 * fixed once the object initializer ends. Unlike WebMcpTool, it carries no output schema or
 * annotations.
 */
namespace Syncfusion.Blazor.Spreadsheet
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "WebMCP tool registration requires deserializing tool definitions from JavaScript and reusing the same instances for later execution.")]
    internal sealed class WebMcpToolInfo : ISpreadsheetWebMcpTool
    {
        public string Name { get; init; } = string.Empty;
        public string Description { get; init; } = string.Empty;
        public string? InputSchema { get; init; }
    }
}

/*
 * Models a tool result as JSON shaped like
 * {"content":[{"type":"text","text":"..."}],"isError":false}, that is, a list of typed text items
 * plus an error flag. The JsonPropertyName attributes keep these lowercase keys whatever naming
 * policy the serializer options apply.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "WebMCP tool registration requires deserializing tool definitions from JavaScript and reusing the same instances for later execution.")]
    internal class WebMcpToolResponse
    {
        /// <summary>
        /// Content is null until a list is assigned. A response with no items may therefore have
        /// either null or an empty list, and readers must handle both.
        /// </summary>
        [JsonPropertyName("content")]
        public List<ContentItem>? Content { get; set; }
        /// <summary>
        /// Defaults to false, so a response counts as a success unless whoever builds it sets the
        /// flag.
        /// </summary>
        [JsonPropertyName("isError")]
        public bool IsError { get; set; }

        /// <summary>
        /// Represents a result item returned from a WebMCP spreadsheet tool.
        /// </summary>
        internal class ContentItem
        {
            /// <summary>
            /// Gets or sets the result type. Supported values are <c>text</c> and <c>image</c>.
            /// </summary>
            /// <remarks>
            ///   <para>
            ///         The <see cref="WebMcpToolResponse"/> returned by a WebMCP spreadsheet tool contains one or more
            ///         <c>ContentItem</c> values in its <c>Content</c> collection. The <c>Type</c> property specifies how
            ///         the spreadsheet should interpret <see cref="Text"/>.
            ///     </para>
            /// <para>
            ///         Use <c>text</c> when the <see cref="Text"/> property contains a text result. Use <c>image</c> when
            ///         <see cref="Text"/> contains an image data.
            ///     </para>
            /// </remarks>
            [JsonPropertyName("type")]
            public string? Type { get; set; }

            /// <summary>
            /// Gets or sets the result text returned by the WebMCP spreadsheet tool.
            /// </summary>
            /// <remarks>
            ///   <para>
            ///         The <see cref="WebMcpToolResponse"/> returned by a WebMCP spreadsheet tool contains one or more
            ///         <c>ContentItem</c> values in its <c>Content</c> collection. The <c>Text</c> property specifies same technique as <see cref="Type"/>.
            ///     </para>
            /// </remarks>
            [JsonPropertyName("text")]
            public string? Text { get; set; }
        }
    }
}

/*
 * JSON-bound description of a file sent in pieces: an id, the total byte size under "byteSize",
 * and the chunk size under "length".
 */
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The C# names differ from the JSON keys, and binding uses the attribute names.
    /// </summary>
    internal class FileSizeInfo
    {
        /// <summary>
        /// Unique identifier for the file.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; }

        /// <summary>
        /// Total size of the file in bytes.
        /// </summary>
        [JsonPropertyName("byteSize")]
        public int Size { get; set; }

        /// <summary>
        /// The size of each chunk in bytes.
        /// </summary>
        [JsonPropertyName("length")]
        public int ChunkSize { get; set; }
    }

}

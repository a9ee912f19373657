/*
 * Holds the user's yes/no answer from the confirm dialog; JsonInclude lets System.Text.Json fill
 * the internal property.
 */
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Represents the user's decision returned from the WebMCP confirm dialog.
	/// </summary>
	internal class WebMcpConfirmResult
	{
		[JsonInclude]
		internal bool Approved { get; set; }
	}
}

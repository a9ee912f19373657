/*
 * Carries one WebMCP tool call from the client to a handler: the tool name, its built-in command
 * and its arguments. The handler writes back through Cancel, ShowConfirmationDialog,
 * CancellationResponse and Result. Arguments are exposed read-only but are always stored as a
 * Dictionary.
 */
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Provides data for the Spreadsheet WebMCP execution event.
	/// </summary>
	public class SpreadsheetWebMcpExecuteEventArgs
	{
		/// <summary>
		/// Backing store for Arguments.
		/// </summary>
		private Dictionary<string, object>? _arguments;

		/// <summary>
		/// Gets the name of the emitted WebMCP tool.
		/// </summary>
		public string? Name { get; internal set; } = string.Empty;

		/// <summary>
		/// Gets the built-in command represented by the emitted WebMCP tool.
		/// </summary>
		public SpreadsheetWebMcpToolCommand Command { get; internal set; }

		/// <summary>
		/// Gets the validated and normalized arguments supplied by the client.
		/// </summary>
		public IReadOnlyDictionary<string, object>? Arguments
		{
			get { return _arguments; }
			// If the value is already a Dictionary, the same instance is kept without copying, so
			// later changes to it show through. Null stays null, and any other read-only
			// dictionary is copied into a new Dictionary.
			internal set { _arguments = value is Dictionary<string, object> values ? values : value == null ? null : new Dictionary<string, object>(value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether default deterministic execution should be canceled.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a confirmation dialog is required before protected execution.
		/// </summary>
		public bool ShowConfirmationDialog { get; set; }

		/// <summary>
		/// Gets or sets the confirmation response required before default deterministic execution can continue.
		/// </summary>
		public string? CancellationResponse { get; set; }

		/// <summary>
		/// Gets or sets a structured result message returned from the handler to the browser.
		/// </summary>
		public string? Result { get; set; }
	}
}

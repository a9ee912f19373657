/*
 * Defines the error raised when a WebMCP tool action fails. Besides the usual message and inner
 * exception, it carries an error code and the name of the tool that failed. The three shorter
 * constructors all chain into the two full ones. They set the code to ExecutionFailed and the tool
 * name to empty, so every instance ends up with both properties set, whichever constructor built
 * it.
 */
using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Represents an error that occurred during a WebMCP operation execution.
	/// </summary>
	[Serializable]
	internal class WebMcpException : Exception
	{
		/// <summary>
		/// Gets the error code.
		/// </summary>
		internal WebMcpErrorCode Code { get; }

		/// <summary>
		/// Gets the name of the tool that triggered the error.
		/// </summary>
		internal string ToolName { get; }

		/// <summary>
		/// Initializing the object for <see cref="WebMcpException"/>.
		/// </summary>
		internal WebMcpException()
			: this(WebMcpErrorCode.ExecutionFailed, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Initializing the object for <see cref="WebMcpException"/>.
		/// </summary>
		/// <param name="message">Detailed error description.</param>
		internal WebMcpException(string message)
			: this(WebMcpErrorCode.ExecutionFailed, string.Empty, message)
		{
		}

		/// <summary>
		/// Initializing the object for <see cref="WebMcpException"/>.
		/// </summary>
		/// <param name="message">Detailed error description.</param>
		/// <param name="innerException">Original exception.</param>
		internal WebMcpException(string message, Exception innerException)
			: this(WebMcpErrorCode.ExecutionFailed, string.Empty, message, innerException)
		{
		}

		/// <summary>
		/// Initializing the object for <see cref="WebMcpException"/>.
		/// </summary>
		/// <param name="code">Error code.</param>
		/// <param name="toolName">Name of the tool that triggered the error.</param>
		/// <param name="message">Error description.</param>
		internal WebMcpException(WebMcpErrorCode code, string toolName, string message)
			: base(message)
		{
			Code = code;
			// A null tool name is stored as empty, so ToolName is never null and callers can read
			// it without a check.
			ToolName = toolName ?? string.Empty;
		}

		/// <summary>
		/// Initializing the object for <see cref="WebMcpException"/>.
		/// </summary>
		/// <param name="code">Error code.</param>
		/// <param name="toolName">Name of the tool that triggered the error.</param>
		/// <param name="message">Error description.</param>
		/// <param name="innerException">Original exception.</param>
		internal WebMcpException(WebMcpErrorCode code, string toolName, string message, Exception innerException)
			: base(message, innerException)
		{
			Code = code;
			// The same null-to-empty rule as the three-argument constructor, so both full
			// constructors leave ToolName non-null.
			ToolName = toolName ?? string.Empty;
		}
	}
}

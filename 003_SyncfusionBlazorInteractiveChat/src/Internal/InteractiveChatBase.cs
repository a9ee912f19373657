/*
 * Holds what the chat components share: for now the file-type icon drawn for an attachment that
 * is neither an image nor a video. The icon is a small page with a coloured band and the file's
 * extension written on it; the colour is chosen from the extension's group (PDF, text documents,
 * spreadsheets, slides, archives, anything else).
 */
using System;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.InteractiveChat.Internal
{
    /// <summary>
    /// Options and helpers shared by the AI assist view and the chat UI.
    /// </summary>
    internal class InteractiveChatBase
    {
        /// <summary>
        /// Returns an inline SVG for the file's type. The extension label is upper-cased, cut to
        /// four characters and HTML-encoded; a name without an extension gets the label FILE.
        /// </summary>
        internal static MarkupString RenderFileTypeSvg(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.').ToLowerInvariant();
            string color = extension switch
            {
                "pdf" => "#D93025",
                "doc" or "docx" or "txt" or "rtf" or "md" => "#2B579A",
                "xls" or "xlsx" or "csv" => "#217346",
                "ppt" or "pptx" => "#D24726",
                "zip" or "rar" or "7z" or "gz" => "#8A6D3B",
                _ => "#6B7280"
            };
            string label = extension.Length == 0 ? "FILE" : extension.ToUpperInvariant();
            label = WebUtility.HtmlEncode(label.Length > 4 ? label.Substring(0, 4) : label);
            return new MarkupString(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"40\" viewBox=\"0 0 32 40\" aria-hidden=\"true\">"
                + "<path d=\"M2 0h20l10 10v28a2 2 0 0 1-2 2H2a2 2 0 0 1-2-2V2a2 2 0 0 1 2-2z\" fill=\"#F3F4F6\" stroke=\"#D1D5DB\"/>"
                + "<path d=\"M22 0v10h10\" fill=\"#E5E7EB\" stroke=\"#D1D5DB\"/>"
                + "<rect x=\"0\" y=\"22\" width=\"32\" height=\"12\" fill=\"" + color + "\"/>"
                + "<text x=\"16\" y=\"31\" font-size=\"8\" font-family=\"sans-serif\" font-weight=\"700\" fill=\"#FFFFFF\" text-anchor=\"middle\">" + label + "</text>"
                + "</svg>");
        }
    }
}

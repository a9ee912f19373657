/*
 * Stand-in for the vendor's Syncfusion.Office.Markdown converter, which is not served here. It
 * keeps the namespace, the class name and the one member the chat components call (new() and
 * ToHtml), and does the conversion through Markdig with its advanced extensions (tables, task
 * lists, auto links and the like). Raw HTML in the Markdown passes through, as Markdig does by
 * default.
 */
using Markdig;

namespace Syncfusion.Office.Markdown
{
    /// <summary>
    /// Converts Markdown text to an HTML fragment.
    /// </summary>
    public class MarkdownToHtmlConverter
    {
        /// <summary>
        /// One pipeline serves every converter; a built Markdig pipeline is safe to share.
        /// </summary>
        private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();

        /// <summary>
        /// Returns the HTML for the given Markdown; a null text converts as an empty one.
        /// </summary>
        public string ToHtml(string markdown)
        {
            return Markdig.Markdown.ToHtml(markdown ?? string.Empty, Pipeline);
        }
    }
}

/*
 * Plain grouping container: it renders its child content unchanged and adds no cascading value of
 * its own. The tools inside therefore still receive the SpreadsheetWebMcpSettings and
 * SfSpreadsheet cascaded from above.
 */
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// A collection of <see cref="SpreadsheetWebMcpTool"/>.
    /// </summary>
    /// <example>
    /// <code lang="razor">
    /// &lt;SfSpreadsheet&gt;
    ///     &lt;SpreadsheetWebMcpSettings&gt;
    ///         &lt;SpreadsheetWebMcpTools&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="SetRangeData" Enabled="true" /&gt;
    ///         &lt;/SpreadsheetWebMcpTools&gt;
    ///     &lt;/SpreadsheetWebMcpSettings&gt;
    /// &lt;/SfSpreadsheet&gt;
    /// </code>
    /// </example>
    public class SpreadsheetWebMcpTools : ComponentBase
    {
        /// <summary>
        /// Gets or sets the parent settings component.
        /// </summary>
        [CascadingParameter]
        internal SpreadsheetWebMcpSettings ParentSettings { get; set; }

        /// <summary>
        /// Gets or sets the child content used to declare the child nodes.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Its single frame at sequence 0 is the child content, so the grouping has no effect on
        /// which settings component a tool joins.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        { 
            __builder.AddContent(0, ChildContent);
        }
    }
}

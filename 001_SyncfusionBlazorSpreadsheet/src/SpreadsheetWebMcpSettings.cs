/*
 * Holds the list of tools that child SpreadsheetWebMcpTool components add themselves to. It also
 * passes itself down to them as a fixed cascading value, so each tool finds it without any wiring
 * in markup. On initialization it registers with the cascading SfSpreadsheet, and on disposal it
 * unregisters, empties the list and drops the parent reference. Tools join through
 * UpdateChildProperty or AddTools and leave through RemoveChildProperty, which also raises the
 * spreadsheet's HasWebMcpSettingsChanges flag. The list keeps insertion order and holds each tool
 * instance at most once, because every add first removes the same instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Spreadsheet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the WebMCP settings component that configures the set of WebMCP tools exposed by the Spreadsheet
    /// through the browser <c>navigator.modelContext</c> API to AI agents.
    /// </summary>
    /// <remarks>
    /// When this component is hosted directly under <see cref="SfSpreadsheet"/> and contains at least one
    /// <see cref="SpreadsheetWebMcpTools"/>, the Spreadsheet auto-registers the configured tools
    /// at the end of its initial render, after the underlying JavaScript module has loaded. AI agents
    /// can then enumerate and invoke the tools through the WebMCP browser surface.
    /// If the component is not declared, no tools are registered and the surface is invisible to agents.
    /// </remarks>
    /// <example>
    /// <code lang="razor">
    /// &lt;SfSpreadsheet @ref="Spreadsheet" Height="600px" Width="100%"&gt;
    ///     &lt;SpreadsheetFileManager&gt;
    ///         &lt;SpreadsheetFileManagerSettings UrlSaveAs="https://localhost:7257/api/Spreadsheet/SaveFile" /&gt;
    ///     &lt;/SpreadsheetFileManager&gt;
    ///     &lt;SpreadsheetWebMcpSettings&gt;
    ///         &lt;SpreadsheetWebMcpTools&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="CreateWorkbook" Enabled="true" /&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="OpenWorkbook"   Enabled="true" /&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="SaveWorkbook"   Enabled="true" /&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="GetRangeData"   Enabled="false" /&gt;
    ///             &lt;SpreadsheetWebMcpTool Command="SetRangeData"   Enabled="true" /&gt;
    ///         &lt;/SpreadsheetWebMcpTools&gt;
    ///     &lt;/SpreadsheetWebMcpSettings&gt;
    /// &lt;/SfSpreadsheet&gt;
    /// </code>
    /// </example>
    /// <seealso cref="SpreadsheetWebMcpTool"/>
    /// <seealso cref="SpreadsheetWebMcpTools"/>
    /// <seealso cref="SpreadsheetWebMcpToolCommand"/>
    public class SpreadsheetWebMcpSettings : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the cascading reference to the parent <see cref="SfSpreadsheet"/> component.
        /// Auto-populated by Blazor's cascading-value mechanism when this settings node is direct child of the Spreadsheet.
        /// </summary>
        [CascadingParameter]
        internal SfSpreadsheet BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the child content used to declare the child nodes (typically one or more <see cref="SpreadsheetWebMcpTools"/> components).
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the name of the current component.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the tools registered with this settings component.
        /// </summary>
        internal List<SpreadsheetWebMcpTool> tools { get; set; } = new List<SpreadsheetWebMcpTool>();

        /// <summary>
        /// Remove-then-add keeps one entry per tool instance and moves a re-registered tool to the
        /// end. The returned index is therefore always the last position: with three tools present
        /// and a fourth arriving, it returns 3. List.Remove uses default equality, which for this
        /// component class is reference equality.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal int UpdateChildProperty(SpreadsheetWebMcpTool value)
        {
            tools.Remove(value);
            tools.Add(value);
            return tools.Count - 1;
        }

        /// <summary>
        /// Bulk form of the same remove-then-add rule. A null list is ignored, null entries are
        /// skipped, and tools already present move to the end in the order given. Unlike
        /// RemoveChildProperty, it leaves the spreadsheet's change flag untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddTools(List<SpreadsheetWebMcpTool> wrapperTools)
        {
            if (wrapperTools == null)
                return;

            foreach (var tool in wrapperTools)
            {
                if (tool != null)
                {
                    tools.Remove(tool);
                    tools.Add(tool);
                }
            }
        }

        /// <summary>
        /// Registration happens once, here. Without an enclosing SfSpreadsheet, BaseParent is null
        /// and the settings stay unregistered, though child tools still add themselves to the list
        /// because they receive this component through its own cascading value.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);

            // Register this WebMcp settings component with the parent spreadsheet
            if (this.BaseParent != null)
            {
                this.BaseParent.RegisterWebMcpSettings(this);
            }
        }

        /// <summary>
        /// Returns the tool's former index, or -1 when the tool was not in the list. This method
        /// raises the spreadsheet's change flag only on a real removal.
        /// </summary>
        internal int RemoveChildProperty(SpreadsheetWebMcpTool value)
        {
            int index = tools.IndexOf(value);

            if (index >= 0)
            {
                tools.RemoveAt(index);

                if (this.BaseParent != null)
                    this.BaseParent.HasWebMcpSettingsChanges = true;
            }

            return index;
        }

        /// <summary>
        /// Releases the allocated resources for the <see cref="SpreadsheetWebMcpSettings"/> component.
        /// Detaches from the parent <see cref="SfSpreadsheet"/> so that the tool configuration
        /// is no longer considered when the Spreadsheet auto-registers WebMCP tools.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SpreadsheetWebMcpSettings"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to only release unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Unregistering comes first because it needs the parent reference. After the list is
            // cleared, removals by child tools disposed later find nothing and return -1; with
            // BaseParent null, this method no longer touches the spreadsheet.
            if (disposing)
            {
                this.BaseParent?.UnregisterWebMcpSettings(this);

                tools.Clear();
                BaseParent = null;
            }
        }

        /// <summary>
        /// Cascades this settings component to its child content.
        /// </summary>
        /// <param name="__builder">The builder instance used to build render tree.</param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // IsFixed tells Blazor the cascaded value never changes, so descendants are not
            // re-notified when this component re-renders. That holds because the value is always
            // this same instance.
            __builder.OpenComponent<CascadingValue<SpreadsheetWebMcpSettings>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "IsFixed", true);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(4, ChildContent);
            }));
            __builder.CloseComponent();
        }
    }
}

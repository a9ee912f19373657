/*
 * Declares one tool as a child component that renders nothing. On initialization it validates its
 * parameters, records them in snapshot fields, adds itself to the cascading
 * SpreadsheetWebMcpSettings list and raises the SfSpreadsheet's HasWebMcpSettingsChanges flag. On
 * each later parameter pass it compares current values with the snapshot; only when something
 * differs does it revalidate, re-snapshot and raise the flag again. Disposal removes it from the
 * settings list and raises the flag once more. Invalid tools are still added to the list, and
 * IsValid is what marks them out.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Spreadsheet;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Text.Json;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Exposes a single Spreadsheet operation as a WebMCP tool that AI agents can
    /// discover and invoke through the browser <c>navigator.modelContext</c> API.
    /// Each tool maps to a <see cref="SpreadsheetWebMcpToolCommand"/>, optionally provides a JSON Schema declaration via <see cref="InputSchema"/> for custom tools, and can be toggled on or off via <see cref="Enabled"/>.
    /// </summary>
    /// <seealso cref="SpreadsheetWebMcpSettings"/>
    /// <seealso cref="SpreadsheetWebMcpToolCommand"/>
    public class SpreadsheetWebMcpTool : ComponentBase, IDisposable
    {
        /// <summary>
        /// Last parameter values seen by validation. HasParameterChanged compares against these, so
        /// revalidation and the change flag happen only when a parameter really changed. Before the
        /// first snapshot they hold defaults, which is why initialization snapshots
        /// unconditionally.
        /// </summary>
        private SpreadsheetWebMcpToolCommand _snapshotCommand;
        private string _snapshotName;
        private string _snapshotDescription;
        private string _snapshotInputSchema;
        private bool _snapshotEnabled;

        /// <summary>
        /// Gets or sets the parent <see cref="SpreadsheetWebMcpSettings"/> component.
        /// Auto-populated by Blazor's cascading-value mechanism; users do not need to set this explicitly.
        /// </summary>
        [CascadingParameter]
        internal SpreadsheetWebMcpSettings Parent { get; set; }

        /// <summary>
        /// Gets or sets the parent <see cref="SfSpreadsheet"/> component.
        /// Auto-populated by Blazor's cascading-value mechanism; users do not need to set this explicitly.
        /// </summary>
        [CascadingParameter]
        internal SfSpreadsheet BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the Spreadsheet operation that this WebMCP tool invokes when called by an agent.
        /// See <see cref="SpreadsheetWebMcpToolCommand"/> for the supported set of built-in operations.
        /// </summary>
        [Parameter]
        public SpreadsheetWebMcpToolCommand Command { get; set; }

        /// <summary>
        /// Gets or sets the name of the current component.
        /// </summary>
        [Parameter]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the tool.
        /// </summary>
        [Parameter]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the JSON Schema describing the input to the tool.
        /// </summary>
        [Parameter]
        public string InputSchema { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Spreadsheet tool is enabled.
        /// </summary>
        [Parameter]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Gets a value indicating whether the tool finished validation
        /// (non-<c>null</c> required field) and remains a candidate for registration.
        /// </summary>
        internal bool IsValid { get; private set; } = true;

        /// <summary>
        /// Validation runs before snapshotting, so the first OnParametersSetAsync that follows
        /// finds no difference and does nothing. UpdateChildProperty is called whatever
        /// ValidateConfiguration decided, so a tool with IsValid false still joins the list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);

            ValidateConfiguration();
            SnapshotParameters();

            if (this.Parent != null)
            {
                this.Parent.UpdateChildProperty(this);
            }

            if (this.BaseParent != null)
            {
                this.BaseParent.HasWebMcpSettingsChanges = true;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);

            // Blazor calls this whenever the parent re-renders, even with identical values. The
            // snapshot comparison filters those calls out, so the spreadsheet is not marked
            // changed on every render. For example, Enabled going from true to false differs from
            // _snapshotEnabled and triggers revalidation.
            if (HasParameterChanged())
            {
                ValidateConfiguration();
                SnapshotParameters();

                if (this.BaseParent != null)
                {
                    this.BaseParent.HasWebMcpSettingsChanges = true;
                }
            }
        }

        /// <summary>
        /// Strings are compared ordinally and case-sensitively, so renaming a custom tool from
        /// "sum" to "Sum" counts as a change. Null and empty are treated as different values, so a
        /// Description going from null to "" also counts.
        /// </summary>
        private bool HasParameterChanged()
        {
            return _snapshotCommand != Command
                || !string.Equals(_snapshotName, Name, StringComparison.Ordinal)
                || !string.Equals(_snapshotDescription, Description, StringComparison.Ordinal)
                || !string.Equals(_snapshotInputSchema, InputSchema, StringComparison.Ordinal)
                || _snapshotEnabled != Enabled;
        }

        private void SnapshotParameters()
        {
            _snapshotCommand = Command;
            _snapshotName = Name;
            _snapshotDescription = Description;
            _snapshotInputSchema = InputSchema;
            _snapshotEnabled = Enabled;
        }

        /// <summary>
        /// Releases the allocated resources for the <see cref="SpreadsheetWebMcpTool"/> component and detaches it from the parent <see cref="SpreadsheetWebMcpSettings"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SpreadsheetWebMcpTool"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to only release unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag is raised even when RemoveChildProperty did not find this tool, so
            // disposing any tool marks the spreadsheet as changed. Both references are cleared
            // last because the two calls above need them.
            if (disposing)
            {
                Parent?.RemoveChildProperty(this);

                if (this.BaseParent != null)
                    this.BaseParent.HasWebMcpSettingsChanges = true;

                this.Parent = null;
                this.BaseParent = null;
            }
        }

        /// <summary>
        /// Resetting IsValid to true on each call means an earlier failure does not stick once the
        /// parameters are corrected. Every failing branch returns at once, so later checks only add
        /// warnings. All messages go through Debug.WriteLine, which is compiled only into builds
        /// with DEBUG defined, so other builds report nothing.
        /// </summary>
        private void ValidateConfiguration()
        {
            this.IsValid = true;

            // Compares against the enum's zero value; a tool left at that value is rejected
            // whatever member it is.
            if (this.Command == default)
            {
                Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool skipped: Command is not set.");
                this.IsValid = false;
                return;
            }

            // Name / Description / InputSchema define the tool only for
            // Custom; for built-in commands they are ignored with a warning.
            if (this.Command == SpreadsheetWebMcpToolCommand.Custom)
            {
                // A custom tool cannot be registered without a name.
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool skipped: Command=\"Custom\" requires a Name.");
                    this.IsValid = false;
                    return;
                }

                // A missing description only warns; the tool stays valid.
                if (string.IsNullOrWhiteSpace(this.Description))
                {
                    Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool \"" + this.Name +
                        "\" has no Description. AI agents use the description to decide when to call a custom tool; supply one to ensure discoverability.");
                }

                // InputSchema must be a JSON object string when present;
                // any other shape or invalid JSON skips the tool.
                if (string.IsNullOrWhiteSpace(this.InputSchema))
                {
                    Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool \"" + this.Name +
                        "\" has no InputSchema. Custom tools should declare an InputSchema so agents know what arguments to supply.");
                }
                else
                {
                    // JsonDocument.Parse accepts any JSON value, so the root kind is checked
                    // separately. "[]" or "\"x\"" parses but is rejected, while "{}" passes. A
                    // blank schema never gets here; it only warns above.
                    try
                    {
                        using JsonDocument doc = JsonDocument.Parse(this.InputSchema);
                        if (doc.RootElement.ValueKind != JsonValueKind.Object)
                        {
                            Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool \"" + this.Name +
                                "\" InputSchema must be a JSON object string; the entry is being skipped.");
                            this.IsValid = false;
                            return;
                        }
                    }
                    catch (JsonException ex)
                    {
                        Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool \"" + this.Name +
                            "\" InputSchema is not valid JSON: " + ex.Message + ". The entry is being skipped.");
                        this.IsValid = false;
                        return;
                    }
                }
            }
            else
            {
                // For built-in commands, surface a warning when the
                // developer supplies values that the runtime ignores,
                // so they can remove the misleading parameters.
                if (!string.IsNullOrWhiteSpace(this.Name))
                {
                    Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool \"" + this.Name +
                        "\" targets built-in Command=\"" + this.Command.ToString() +
                        "\". Name overrides are only honored for Command=\"Custom\"; built-in tools are identified by Command.");
                }

                // Name warns only when it is non-blank, but InputSchema warns whenever it is
                // non-null, including an empty string. In both cases the tool stays valid.
                if (this.InputSchema != null)
                {
                    Debug.WriteLine("[WebMCP] SpreadsheetWebMcpTool Command=\"" + this.Command.ToString() +
                        "\" supplied an InputSchema. InputSchema only applies to Command=\"Custom\"; the value will be ignored.");
                }
            }

            // getRangeData returns row-level data, so enabling it is
            // flagged with a warning; nothing else enforces this.
            if (this.Command == SpreadsheetWebMcpToolCommand.GetRangeData && this.Enabled)
            {
                // A GetRangeData tool always takes the built-in branch, which never returns early,
                // so this warning is always reached when it is enabled. IsValid stays true.
                Debug.WriteLine("[WebMCP] getRangeData is opt-in. Confirm this is intentional; it exposes row-level data.");
            }
        }

        /// <summary>
        /// The <see cref="SpreadsheetWebMcpTool"/> component does not emit any content.
        /// </summary>
        /// <param name="__builder">The builder instance used to build render tree.</param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}

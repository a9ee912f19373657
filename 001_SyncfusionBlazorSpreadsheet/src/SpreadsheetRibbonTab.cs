/*
 * Holds settings for ribbon tabs in two forms. SpreadsheetRibbonTab names a tab by TabId and
 * carries header text, a nullable Order and a visibility flag, so one type serves both built-in
 * and added tabs. A null Order means no position was given. SpreadsheetCustomRibbonTab instead
 * carries a position Index, where -1 is the default, and a public RenderFragment for its whole
 * content. Both are plain mutable classes with no validation, so a TabId that matches no tab, or a
 * duplicate Order, is not caught here.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents a ribbon tab used to customize the existing Home, Insert, Formulas, View, and Data tabs or to add new tabs in the SfSpreadsheet ribbon.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetRibbonTab"/> to identify a built-in tab through <see cref="TabId"/> or define a custom tab with a unique identifier.
    /// The <see cref="Order"/> property controls the tab position, and <see cref="IsVisible"/> controls whether the tab is displayed.
    /// </remarks>
    public class SpreadsheetRibbonTab
    {
        /// <summary>
        /// Gets or sets the unique identifier of the ribbon tab.
        /// </summary>
        /// <remarks>
        /// This value must match the identifier of a built-in ribbon tab or the identifier of a new custom ribbon tab.
        /// </remarks>
        public string TabId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the header text displayed for the ribbon tab.
        /// </summary>
        /// <remarks>
        /// For built-in tabs, when this value is not specified, the control uses its default tab header text.
        /// For custom tabs, this value can be used to define the visible tab name.
        /// </remarks>
        public string HeaderText { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based position of the ribbon tab in the active tab header.
        /// </summary>
        /// <remarks>
        /// Built-in tabs appear in the order of Home, Insert, Formulas, View, and Data. To reposition built-in tabs, the Data tab must not be hidden.
        /// If the Data tab is hidden, the built-in tab order remains unchanged.
        /// Custom ribbon tabs appear after the built-in tabs when they are added with increasing <see cref="Order"/> values.
        /// </remarks>
        public int? Order { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ribbon tab is visible.
        /// </summary>
        /// <remarks>
        /// Set this value to false to hide a built-in tab or to hide a tab from the first rendering.
        /// </remarks>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Internal, unlike the public Template on SpreadsheetCustomRibbonTab, so only code in this
        /// assembly can attach content to an identified tab. It stays null unless that code sets
        /// it.
        /// </summary>
        internal RenderFragment? Template { get; set; }

        /// <summary>
        /// Anyone can read it, but only code inside the assembly can set it. It starts true, so
        /// every tab a consumer creates counts as built-in until library code sets it to false.
        /// </summary>
        public bool IsBuiltIn { get; internal set; } = true;
    }

    /// <summary>
    /// Represents a custom ribbon tab with a render content for the <see cref="SfSpreadsheet"/> ribbon.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetCustomRibbonTab"/> to add a fully custom ribbon tab and define its content.
    /// This tab type does not use the default ribbon structure, and its show/hide, reorder and enable/disable states are not managed through web MCP tools.
    /// </remarks>
    public class SpreadsheetCustomRibbonTab
    {
        /// <summary>
        /// Gets or sets the zero-based position of the custom tab in the ribbon.
        /// </summary>
        /// <remarks>
        /// A value of -1 uses the default position after the built-in tabs.
        /// </remarks>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the render content to customize the ribbon tab.
        /// </summary>
        /// <remarks>
        /// Use Razor syntax in Blazor markup or specify a <c>RenderFragment</c> in a code-behind Blazor component to define the custom tab markup.
        /// </remarks>
        public RenderFragment? Template { get; set; }
    }
}

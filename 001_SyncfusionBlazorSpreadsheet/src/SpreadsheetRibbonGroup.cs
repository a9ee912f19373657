/*
 * Holds settings for ribbon groups in two forms, each tied to a tab by a TabId string.
 * SpreadsheetRibbonGroup names a group by GroupId and carries a nullable Order and a visibility
 * flag, so it can describe either a built-in group or an added one. A null Order means no position
 * was requested. SpreadsheetCustomRibbonGroup carries a TabId, a position Index that defaults to
 * -1, and a public RenderFragment for the group's content. Nothing here checks that the ids match
 * an existing tab or group, or that orders are unique.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents a ribbon group used to customize existing ribbon groups or to add new groups in a Spreadsheet ribbon tab.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetRibbonGroup"/> to identify a built-in group through <see cref="GroupId"/> or define a custom group with a unique identifier.
    /// The <see cref="TabId"/> property associates the group with a specific ribbon tab, and <see cref="Order"/> controls its position within that tab.
    /// </remarks>
    public class SpreadsheetRibbonGroup
    {
        /// <summary>
        /// Gets or sets the unique identifier of the ribbon group.
        /// </summary>
        /// <remarks>
        /// This value must match the identifier of a built-in ribbon group or the identifier of a new custom ribbon group.
        /// </remarks>
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the identifier of the ribbon tab that contains the group.
        /// </summary>
        /// <remarks>
        /// Built-in groups must be associated with their existing tab. The value must match a built-in tab or a new custom ribbon tab.
        /// </remarks>
        public string TabId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based position of the ribbon group within its tab.
        /// </summary>
        /// <remarks>
        /// Custom ribbon groups appear after the built-in groups in the positions defined by their <see cref="Order"/> values.
        /// Built-in groups remain in their predefined positions.
        /// </remarks>
        public int? Order { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ribbon group is visible.
        /// </summary>
        /// <remarks>
        /// Set this value to false to hide a built-in group or to hide a group from the first rendering.
        /// </remarks>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Internal, so a consumer cannot supply markup for a group identified by GroupId. Only
        /// SpreadsheetCustomRibbonGroup exposes a public Template, and this one stays null unless
        /// library code sets it.
        /// </summary>
        internal RenderFragment? Template { get; set; }

        /// <summary>
        /// Public to read but internal to set, and initialized to true. A group created from
        /// outside the assembly therefore always reports itself as built-in, and only library code
        /// can mark it as added.
        /// </summary>
        public bool IsBuiltIn { get; internal set; } = true;
    }

    /// <summary>
    /// Represents a custom ribbon group with a custom render content for the <see cref="SfSpreadsheet"/> ribbon.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetCustomRibbonGroup"/> to add a fully custom ribbon group and define its content.
    /// The <see cref="TabId"/> property specifies the tab in which the group should be displayed.
    /// </remarks>
    public class SpreadsheetCustomRibbonGroup
    {
        /// <summary>
        /// Gets or sets the identifier of the tab that contains the custom ribbon group.
        /// </summary>
        /// <remarks>
        /// This value must match the identifier of an existing ribbon tab.
        /// </remarks>
        public string TabId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based position of the custom ribbon group within its tab.
        /// </summary>
        /// <remarks>
        /// A value of -1 uses the default position available for the tab.
        /// </remarks>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the render content to customize the ribbon group.
        /// </summary>
        /// <remarks>
        /// Use Razor syntax in Blazor markup or specify a <c>RenderFragment</c> in a code-behind Blazor component to define the custom group markup.
        /// </remarks>
        public RenderFragment? Template { get; set; }
    }
}

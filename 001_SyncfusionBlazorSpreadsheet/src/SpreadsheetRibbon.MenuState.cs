/*
 * Keeps the ribbon's formatting and menu state and passes file-menu open and close events on to
 * the parent spreadsheet's handlers. Each handler copies the ribbon's event args into a
 * FileMenuOpenCloseEventArgs and awaits the host's callback. It then copies back the host's Cancel
 * and any replaced item list. After the host returns without cancelling, opening also disables the
 * Save and Open entries that the parent does not allow.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Inputs;
using SizeMode = Syncfusion.Blazor.Ribbon.SizeMode;
using CollectionExtensions = System.Collections.Generic.CollectionExtensions;

namespace Syncfusion.Blazor.Spreadsheet
{
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        private class ComboBoxItem
        {
            public string Text { get; set; }
            public string Value { get; set; }
        }

        private bool showBorderColorPicker = true;
        private bool showBackGroundColorPicker = true;
        private bool showFontColorPicker = true;

        private string BorderColor { get; set; } = "#000000";

        private ExcelLineStyle SelectedLine { get; set; } = ExcelLineStyle.Thin;

        private string BorderIconCss { get; set; } = "e-icons e-bottom-borders";

        private bool isPasteDisabled { get; set; } = true;

        private bool IsExpanded { get; set; } = true;

        private string selectedNumberFormat = "General";
        private List<MenuItem> numberFormatMenuItems = new List<MenuItem>();
        private List<string> numberFormatItems = new List<string>
        {
            "General", "Number", "Currency", "Accounting",
            "Short Date", "Long Date", "Time", "Percentage", "Fraction", "Scientific", "Text"
        };
        private Dictionary<string, string> numberFormatPreview = new Dictionary<string, string>();

        private Syncfusion.Blazor.Spreadsheet.Internal.ProtectionSettings CurrentProtectionSettings { get; set; } = new Syncfusion.Blazor.Spreadsheet.Internal.ProtectionSettings();
        private string fontColor = "#000000";
        private string backgroundColor = "#ffff00";
        private string _currentconditionalFormatMenuType = "";
        private string _chartMenuType = "";
        private string _selectedTheme = "Material";
        private HashSet<string> UserDisabledItems = new HashSet<string>();
        /// <summary>
        /// Lookups here ignore case, so "Save" and "save" count as the same item; UserDisabledItems
        /// uses the default comparer and so is case-sensitive.
        /// </summary>
        private HashSet<string> ManuallyChangedItems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> HiddenRibbonItems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private string saveAsFileName = "Sample";

        private async Task FileMenuClosing(FileMenuCloseEventArgs args)
        {
            // A null _parent makes the comparison false, so no host event is raised and the
            // ribbon's args pass through unchanged.
            if (_parent?.FileMenuClosing.HasDelegate == true)
            {
                // The host gets the current Cancel, Items and ParentItem, so it can see and change
                // what the ribbon was about to do.
                FileMenuOpenCloseEventArgs fileMenuOpenCloseEventArgs = new FileMenuOpenCloseEventArgs() { Cancel = args.Cancel, Items = args.Items, ParentItem = args.ParentItem };
                await _parent.FileMenuClosing.InvokeAsync(fileMenuOpenCloseEventArgs).ConfigureAwait(false);

                // Cancel is copied back whatever its value, so on closing a host can also clear a
                // cancel that was already set.
                args.Cancel = fileMenuOpenCloseEventArgs.Cancel;
                if (args.Cancel)
                {
                    return;
                }

                // This is a reference comparison: the items are swapped only when the host
                // assigned a new list, because changes made in place to the same list are already
                // visible through args.
                if (args.Items != fileMenuOpenCloseEventArgs.Items)
                {
                    args.Items = fileMenuOpenCloseEventArgs.Items;
                }
            }
        }

        private async Task FileMenuOpening(FileMenuOpenEventArgs args)
        {
            if (_parent?.FileMenuOpening.HasDelegate == true)
            {
                FileMenuOpenCloseEventArgs fileMenuOpenCloseEventArgs = new FileMenuOpenCloseEventArgs() { Cancel = args.Cancel, Items = args.Items, ParentItem = args.ParentItem };
                await _parent.FileMenuOpening.InvokeAsync(fileMenuOpenCloseEventArgs).ConfigureAwait(false);

                // Unlike closing, opening only ever sets Cancel to true, so a host cannot clear a
                // cancel that was already set.
                if (fileMenuOpenCloseEventArgs.Cancel)
                {
                    args.Cancel = true;
                    return;
                }

                if (args.Items != fileMenuOpenCloseEventArgs.Items)
                {
                    args.Items = fileMenuOpenCloseEventArgs.Items;
                }
            }

            // This runs after the host handler, so it overrides any host change to these entries,
            // and it is skipped when the host cancelled. Entries are only ever disabled here,
            // never enabled again; index 2 is Save and index 1 is Open.
            if (!_parent.AllowSave)
            {
                fileMenuItems[2].Disabled = !_parent.AllowSave;
            }

            if (!_parent.AllowOpen)
            {
                fileMenuItems[1].Disabled = !_parent.AllowOpen;
            }
        }
    }
}

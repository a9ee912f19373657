/*
 * Builds and drives the spreadsheet's right-click menu. Mouse-down notifications record where the
 * user clicked (header, footer or content), which sheet, and for content clicks which cell. When
 * the menu opens, the parent's ContextMenuController fills disabled and hidden lists for that
 * target, and this component applies them to the rendered SfContextMenu. On close it undoes them
 * and hides every item again. Menu entries come from one shared set of MenuItem objects built at
 * initialization, so text, Disabled and Hidden changes carry over between openings and rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Navigations.Internal;
using Syncfusion.XlsIO;
using static Syncfusion.Blazor.Spreadsheet.Internal.Constants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the Spreadsheet Custom Context Menu.
    /// </summary>
    public class SpreadsheetContextMenu : ComponentBase, IDisposable
    {
        /// <summary>
        /// Built once in InitializeDefaultItems and keyed by fixed English names; GetMenuItems
        /// hands out these same MenuItem objects, so a change made to one shows up in every menu
        /// list that holds it.
        /// </summary>
        private Dictionary<string, MenuItem> defaultItems = new Dictionary<string, MenuItem>();
        /// <summary>
        /// Top-level items passed to the rendered SfContextMenu, rebuilt by GetMenuItems from the
        /// host's ContextMenuItems.
        /// </summary>
        private List<MenuItem> menuItems = new List<MenuItem>();
        /// <summary>
        /// Names a host may request in ContextMenuItems; anything else is skipped by GetMenuItems.
        /// The list is also passed to ProcessMenuItems on every opening, and
        /// HandleRemoveContextMenuItems removes entries from it.
        /// </summary>
        private List<string> allDefaultItems = new List<string> { "Insert", "Delete", "Duplicate", "Rename", "Hide", "Move Right", "Move Left", "Cut", "Copy", "Paste", "Paste Special", "Filter", "Sort", "Hyperlink", "Edit Hyperlink", "Open Hyperlink", "Remove Hyperlink", "Sort", "Insert Left", "Insert Right", "Insert Rows Above", "Insert Rows Below", "Clear Content", "Protect Sheet", "Unprotect Sheet" };
        /// <summary>
        /// Holds the fixed per-target text lists ("headerItems", "contentItems", "footerItems")
        /// and, only while a menu is open, the "disabledItems" and "hiddenItems" lists that
        /// ProcessMenuItems fills.
        /// </summary>
        private Dictionary<string, List<string>> _contextMenuItemCollections = new Dictionary<string, List<string>>();
        /// <summary>
        /// Set by the reference capture in BuildRenderTree; EnableItems, ShowItems and
        /// SetContextMenuItemsHiddenStatus do nothing until it is set.
        /// </summary>
        private SfContextMenu<MenuItem> contextMenuInstance;
        /// <summary>
        /// Cell clicked at the last content mouse-down; kept as is when a click has no cell.
        /// </summary>
        private RowInfo targetRowData = new RowInfo();
        /// <summary>
        /// Passed to ProcessMenuItems on each opening; starts from the workbook's IsCellProtection
        /// and then follows "WorkbookProtectionChanged" notifications.
        /// </summary>
        private bool IsWorkbookProtected { get; set; }

        /// <summary>
        /// Supplied by the enclosing spreadsheet and used as if non-null throughout; Dispose sets
        /// it to null.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet? _parent { get; set; }

        /// <summary>
        /// "Header", "Footer", "Content" or another target name from the last mouse-down. An empty
        /// value blocks the next top-level opening.
        /// </summary>
        private string _contextMenuTarget { get; set; }

        /// <summary>
        /// Updated only for header, footer and content clicks, so other targets keep the previous
        /// sheet index.
        /// </summary>
        private int sheetIndex { get; set; }

        private ISyncfusionStringLocalizer localizer;

        /// <summary>
        /// Walks the host's ContextMenuItems and keeps only string entries found in
        /// allDefaultItems, mapping each to its shared MenuItem; non-string entries are dropped.
        /// </summary>
        private List<MenuItem> GetMenuItems()
        {
            menuItems = new List<MenuItem>();
            foreach (var item in _parent.ContextMenuItems as IEnumerable<object>)
            {
                if (item is string strItem && allDefaultItems.Contains(strItem))
                {
                    var builderItem = BuildDefaultItems(strItem);
                    menuItems.Add(builderItem);
                }
            }
            return menuItems;
        }

        /// <summary>
        /// Handler for the "MouseDown" notification, which must run before the menu opens so
        /// ContextMenuBeforeOpenEvent knows the target.
        /// </summary>
        private void MouseDownHandler(object args)
        {
            if (args is SpreadsheetMouseDown sheetArgs)
            {
                _contextMenuTarget = sheetArgs.Target;
                switch (sheetArgs.Target)
                {
                    case "Header":
                    case "Footer":
                        sheetIndex = sheetArgs.SheetIndex;
                        break;
                    case "Content":
                        UpdatetargetRowData(sheetArgs);
                        sheetIndex = sheetArgs.SheetIndex;
                        break;
                }
            }
            else
            {
                // Any other argument type clears the target, so the next top-level opening is
                // cancelled.
                _contextMenuTarget = string.Empty;
            }
        }

        /// <summary>
        /// Column is treated as 1-based and stored 0-based: a click on column 3 gives CellIndex 2.
        /// EnableItems adds the 1 back.
        /// </summary>
        private void UpdatetargetRowData(SpreadsheetMouseDown arguments)
        {
            var target = arguments.Cell;
            if (target != null)
            {
                // CellValue is the formatted DisplayText when the cell has a number format other
                // than "General", and Value2 as a string otherwise.
                targetRowData = new RowInfo
                {
                    RowIndex = arguments.Row,
                    CellIndex = target.Column - 1,
                    CellValue = target.NumberFormat != "General" ? target.DisplayText : target.Value2.ToString()
                };
            }
        }

        /// <summary>
        /// Undoes the last opening by showing every hidden item and enabling every disabled one. It
        /// then drops both lists so the next opening starts empty. Both keys must be present, so
        /// this is called only after ContextMenuBeforeOpenEvent has created them.
        /// </summary>
        private void UpdateItemStatus()
        {
            ShowItems(_contextMenuItemCollections["hiddenItems"], true);
            EnableItems(_contextMenuItemCollections["disabledItems"], true);
            _contextMenuItemCollections.Remove("disabledItems");
            _contextMenuItemCollections.Remove("hiddenItems");
        }

        /// <summary>
        /// Returns null when the name has no entry in defaultItems, and GetMenuItems adds that
        /// result as is.
        /// </summary>
        private MenuItem BuildDefaultItems(string item)
        {
            defaultItems.TryGetValue(item, out var menuItem);
            return menuItem;
        }

        /// <summary>
        /// Runs on every opening, including submenus (ParentItem set). The host's
        /// ContextMenuOpening handler runs first and can cancel or move the menu. Items are then
        /// unhidden, the controller decides what to disable and hide for the clicked target, and
        /// those lists are applied.
        /// </summary>
        private async Task ContextMenuBeforeOpenEvent(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            if (_parent?.ContextMenuOpening.HasDelegate ?? false)
            {
                // The host sees a copy of the menu arguments; only Cancel, Top and Left are copied
                // back.
                var eventArgs = new ContextMenuOpenCloseEventArgs
                {
                    Cancel = args.Cancel,
                    Element = args.Element,
                    Items = args.Items,
                    Name = args.Name,
                    ParentItem = args.ParentItem,
                    ScrollHeight = args.ScrollHeight,
                    Top = args.Top,
                    Left = args.Left
                };
                await _parent.ContextMenuOpening.InvokeAsync(eventArgs).ConfigureAwait(false);
                args.Cancel = eventArgs.Cancel;
                args.Top = eventArgs.Top;
                args.Left = eventArgs.Left;
                if (args.Cancel)
                {
                    return;
                }
            }

            // Over ten items limits the menu to a scrolling height of 307.
            if (args.Items != null && args.Items.Count > 10)
            {
                args.ScrollHeight = 307;
            }

            // Closing hides every item, so they are all made visible again before this opening's
            // hidden list is applied.
            SetContextMenuItemsHiddenStatus(false);

            // A top-level opening with no recorded target is cancelled. Submenu openings go on
            // because they keep the target set by their parent opening.
            if (string.IsNullOrEmpty(_contextMenuTarget) && args.ParentItem == null)
            {
                args.Cancel = true;
                return;
            }

            // Reuses lists left by a submenu opening inside the same open menu, otherwise starts
            // empty lists for ProcessMenuItems to fill.
            _contextMenuItemCollections["disabledItems"] = _contextMenuItemCollections.TryGetValue("disabledItems", out var disabledTest) ? disabledTest : new List<string>();
            _contextMenuItemCollections["hiddenItems"] = _contextMenuItemCollections.TryGetValue("hiddenItems", out var hiddenTest) ? hiddenTest : new List<string>();

            if (!args.Cancel)
            {
                _parent.ContextMenuController.ProcessMenuItems(menuItems, allDefaultItems, _contextMenuItemCollections, _contextMenuTarget, IsWorkbookProtected, targetRowData, sheetIndex);

                // A right-click on a sheet tab also switches to that sheet, so tab commands act on
                // it.
                if (_contextMenuTarget == "Footer")
                {
                    _parent.EventAggregator.Notify("SwitchTab", sheetIndex);
                }

                EnableItems(_contextMenuItemCollections["disabledItems"], false);
                ShowItems(_contextMenuItemCollections["hiddenItems"], false);
            }

            // When every top-level item ends up hidden, the changes are undone and the opening is
            // cancelled instead of showing an empty menu.
            if (_contextMenuItemCollections["hiddenItems"].Count == menuItems.Count && args.ParentItem == null)
            {
                UpdateItemStatus();
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Sets Hidden on every top-level item of the rendered menu and reassigns Items with the
        /// same objects.
        /// </summary>
        private void SetContextMenuItemsHiddenStatus(bool hidden)
        {
            if (contextMenuInstance != null)
            {
                contextMenuInstance.Items = contextMenuInstance.Items.Select(x => { x.Hidden = hidden; return x; }).ToList();
            }
        }

        /// <summary>
        /// Notifies other components with the close arguments and the menu instance, then gives the
        /// host's ContextMenuClosing handler a copy of the arguments.
        /// </summary>
        private async Task ContextMenuCloseEvent(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            if (contextMenuInstance != null)
            {
                _parent.EventAggregator.Notify("ContextMenuClose", (args, contextMenuInstance));
                if (_parent?.ContextMenuClosing.HasDelegate ?? false)
                {
                    var eventArgs = new ContextMenuOpenCloseEventArgs
                    {
                        Cancel = args.Cancel,
                        Element = args.Element,
                        Items = args.Items,
                        Name = args.Name,
                        ParentItem = args.ParentItem,
                        ScrollHeight = args.ScrollHeight,
                        Top = args.Top,
                        Left = args.Left
                    };
                    await _parent.ContextMenuClosing.InvokeAsync(eventArgs).ConfigureAwait(false);
                    args.Cancel = eventArgs.Cancel;
                    // When the host leaves Cancel set, the method returns here, keeping the
                    // current disabled and hidden state and the target.
                    if (args.Cancel)
                    {
                        return;
                    }
                }
            }

            // Only a top-level close with items undoes the opening's changes and hides all items
            // again; closing a submenu leaves the parent menu as it is.
            if (args.Items.Count > 0 && args.ParentItem == null)
            {
                UpdateItemStatus();
                SetContextMenuItemsHiddenStatus(true);
            }

            // Clearing the target only on top-level close keeps it available for submenu openings
            // while the parent menu stays open.
            if (args.ParentItem == null)
            {
                _contextMenuTarget = string.Empty;
            }
        }

        /// <summary>
        /// Runs the chosen command with the cell and sheet captured at mouse-down, not the current
        /// selection.
        /// </summary>
        private async Task ContextMenuItemClick(MenuEventArgs<MenuItem> args)
        {
            await _parent.ContextMenuController.ProcessMenuItemClick(args, targetRowData, sheetIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Handler for "EnableContextMenuItems"; its argument must be a Tuple of item Ids and an
        /// enable flag, or the cast throws.
        /// </summary>
        private void HandleEnableContextMenuItems(object args)
        {
            (List<string> items, bool isEnable) = (Tuple<List<string>, bool>)args;
            // Ids are turned into item texts because EnableItems matches on Text; only top-level
            // items are searched, so submenu Ids match nothing.
            items = menuItems.Where(item => !string.IsNullOrEmpty(item.Id) && items.Contains(item.Id!)).Select(item => item.Text).ToList();
            EnableItems(items, isEnable);
        }

        /// <summary>
        /// Handler for "RemoveContextMenuItems"; an argument that is not a single-list Tuple
        /// removes nothing.
        /// </summary>
        private void HandleRemoveContextMenuItems(object args)
        {
            var items = new List<string> { };
            if (args is Tuple<List<string>> targetItems)
            {
                items = targetItems.Item1;
            }
            // Turns the requested Ids into the default item names of matching top-level items
            // before removing those strings from allDefaultItems.
            items = defaultItems.Where(pair => menuItems.Contains(pair.Value) && !string.IsNullOrEmpty(pair.Value.Id) && items.Contains(pair.Value.Id!)).Select(pair => pair.Key).ToList();
            foreach (var itemId in items)
            {
                allDefaultItems.Remove(itemId);
            }
        }

        /// <summary>
        /// Sets Disabled on top-level items whose text is in the list. On every call, whatever the
        /// list, it also refreshes the Filter submenu's clear and reapply entries from the active
        /// sheet's filter state.
        /// </summary>
        private void EnableItems(List<string> items, bool isEnable)
        {
            var idSet = new HashSet<string>(items);
            // Back to the 1-based column of the clicked cell for the XlsIO indexer.
            var colIndex = targetRowData.CellIndex + 1;
            var text = _parent.ExcelLibrary.GetActiveWorksheet().AutoFilters.FilterRange?.Row;
            // Header text of the clicked column, read from the filter range's first row; null when
            // there is no filter range. Example: filter row 2 and CellIndex 2 read the cell at row
            // 2, column 3.
            var filterColText = text > 0 ? _parent.ExcelLibrary.GetActiveWorksheet()[text.Value, colIndex].Text : null;
            var clearFilterText = localizer.GetText(SpreadsheetLocaleKeys.ClearFilterFrom);

            if (contextMenuInstance != null)
            {
                foreach (var item in contextMenuInstance.Items)
                {
                    if (item?.Text != null && idSet.Contains(item.Text))
                    {
                        item.Disabled = !isEnable;
                    }

                    if (_parent.GetActiveSheet().HasFilter)
                    {
                        // Matched with Contains, not equality, so an entry already renamed with a
                        // column name is still found on later calls.
                        if (item?.Items != null && item?.Items.Count > 0 && item.Items[0].Text.Contains(clearFilterText, StringComparison.OrdinalIgnoreCase))
                        {
                            // Gives text like the localized clear label followed by the quoted
                            // header, such as "... \"Price\"".
                            item.Items[0].Text = clearFilterText + " \"" + filterColText + "\"";
                        }
                    }
                    // The Filter submenu is built with clear at index 0 and reapply at index 1;
                    // both are enabled only while at least one column is filtered.
                    if (item?.Items != null && item?.Items.Count > 0 && item.Items[0].Text != null && item.Items[0].Text.Contains(clearFilterText, StringComparison.OrdinalIgnoreCase))
                    {
                        item.Items[0].Disabled = _parent.GetActiveSheet().FilteredColumns.Count > 0 ? false : true;
                        item.Items[1].Disabled = _parent.GetActiveSheet().FilteredColumns.Count > 0 ? false : true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Hidden on top-level items whose text is in the list. Separators have no text, so
        /// they are matched by Id instead.
        /// </summary>
        private void ShowItems(List<string> items, bool isShow)
        {
            var idSet = new HashSet<string>(items);
            if (contextMenuInstance != null)
            {
                foreach (var item in contextMenuInstance.Items)
                {
                    if ((item?.Text != null && idSet.Contains(item.Text)) || (item!.Separator && item?.Id != null && idSet.Contains(item.Id)))
                    {
                        item.Hidden = !isShow;
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnParametersSet()
        {
            // Rebuilds the menu list on each parameter update so changes to the host's
            // ContextMenuItems take effect; a null list keeps the previous one.
            base.OnParametersSet();
            if (_parent.ContextMenuItems != null)
            {
                GetMenuItems();
            }
        }

        /// <summary>
        /// Handler for "ProtectionStateChanged": a true value turns the shared "Protect Sheet"
        /// entry into an unprotect command with an unlock icon, false turns it back. Its Id stays
        /// the one built at initialization.
        /// </summary>
        private void UpdateProtectionMenuItems(object args)
        {
            if (args is bool protectSheet)
            {
                if (defaultItems.TryGetValue("Protect Sheet", out var unprotectItem))
                {
                    unprotectItem.Text = protectSheet
                        ? localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet)
                        : localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet);
                    unprotectItem.IconCss = protectSheet
                        ? "e-icons e-unlock"
                        : "e-icons e-lock";
                    unprotectItem.Id = _parent.ID + "_cmenu_" + "Protect Sheet";
                    unprotectItem.Disabled = false;
                }
            }
        }

        /// <summary>
        /// Handler for "WorkbookProtectionChanged"; ignores anything that is not a bool.
        /// </summary>
        private void UpdateWorkbookProtectionState(object args)
        {
            if (args is bool protect)
            {
                IsWorkbookProtected = protect;
            }
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Order matters here: localizer must be set before InitializeDefaultItems reads it,
            // and defaultItems must exist before GetMenuItems looks names up.
            base.OnInitialized();
            localizer = _parent.Localizer;
            InitializeDefaultItems();
            if (_parent.ContextMenuItems != null)
            {
                GetMenuItems();
            }
            // Subscriptions removed in Dispose; the handlers update state between openings.
            _parent.EventAggregator.Add("MouseDown", MouseDownHandler);
            _parent.EventAggregator.Add("ProtectionStateChanged", UpdateProtectionMenuItems);
            _parent.EventAggregator.Add("WorkbookProtectionChanged", UpdateWorkbookProtectionState);
            _parent.EventAggregator.Add("EnableContextMenuItems", HandleEnableContextMenuItems);
            _parent.EventAggregator.Add("RemoveContextMenuItems", HandleRemoveContextMenuItems);
            IsWorkbookProtected = _parent.WorkBook?.IsCellProtection ?? false;
            // The per-target lists hold localized texts and sit in the same dictionary that
            // ProcessMenuItems receives alongside the disabled and hidden lists.
            _contextMenuItemCollections.Add("headerItems", new List<string> { localizer.GetText(SpreadsheetLocaleKeys.Cut), localizer.GetText(SpreadsheetLocaleKeys.Copy), localizer.GetText(SpreadsheetLocaleKeys.Paste), localizer.GetText(SpreadsheetLocaleKeys.PasteSpecial), localizer.GetText(SpreadsheetLocaleKeys.InsertLeft), localizer.GetText(SpreadsheetLocaleKeys.InsertRight), localizer.GetText(SpreadsheetLocaleKeys.DeleteColumn), localizer.GetText(SpreadsheetLocaleKeys.InsertRowsAbove), localizer.GetText(SpreadsheetLocaleKeys.InsertRowsBelow), localizer.GetText(SpreadsheetLocaleKeys.HideColumn) });
            _contextMenuItemCollections.Add("contentItems", new List<string> { localizer.GetText(SpreadsheetLocaleKeys.Cut), localizer.GetText(SpreadsheetLocaleKeys.Copy), localizer.GetText(SpreadsheetLocaleKeys.Paste), localizer.GetText(SpreadsheetLocaleKeys.PasteSpecial), localizer.GetText(SpreadsheetLocaleKeys.Filter), localizer.GetText(SpreadsheetLocaleKeys.Sort), localizer.GetText(SpreadsheetLocaleKeys.Hyperlink), localizer.GetText(SpreadsheetLocaleKeys.ClearContents), localizer.GetText(SpreadsheetLocaleKeys.EditHyperlink), localizer.GetText(SpreadsheetLocaleKeys.OpenHyperlink), localizer.GetText(SpreadsheetLocaleKeys.RemoveHyperlink) });
            _contextMenuItemCollections.Add("footerItems", new List<string> { localizer.GetText(SpreadsheetLocaleKeys.Insert), localizer.GetText(SpreadsheetLocaleKeys.Delete), localizer.GetText(SpreadsheetLocaleKeys.Duplicate), localizer.GetText(SpreadsheetLocaleKeys.Rename), localizer.GetText(SpreadsheetLocaleKeys.Hide), localizer.GetText(SpreadsheetLocaleKeys.MoveLeft), localizer.GetText(SpreadsheetLocaleKeys.MoveRight), localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet), localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet)});
        }

        /// <summary>
        /// Every Id is the spreadsheet ID plus "_cmenu_" plus the key. "Delete Column" and "Hide
        /// Column" are built here but are not in allDefaultItems, so GetMenuItems never picks them.
        /// The "Protect Sheet" text and icon follow whether the active worksheet is password
        /// protected at this point. Filter sub-items are ordered clear, reapply, separator,
        /// filter-by-value, matching the indexes EnableItems uses.
        /// </summary>
        private void InitializeDefaultItems()
        {
            defaultItems = new Dictionary<string, MenuItem>
            {
                ["Insert"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Insert), IconCss = "e-icons e-insert-sheet", Id = _parent.ID + "_cmenu_" + "Insert" },
                ["Delete"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Delete), IconCss = "e-icons e-trash", Id = _parent.ID + "_cmenu_" + "Delete" },
                ["Duplicate"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Duplicate), IconCss = "e-icons e-duplicate", Id = _parent.ID + "_cmenu_" + "Duplicate" },
                ["Rename"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Rename), IconCss = "e-icons e-edit", Id = _parent.ID + "_cmenu_" + "Rename" },
                ["Hide"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Hide), IconCss = "e-icons e-eye-slash", Id = _parent.ID + "_cmenu_" + "Hide" },
                ["Move Right"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.MoveRight), IconCss = "e-icons e-arrow-right", Id = _parent.ID + "_cmenu_" + "Move Right" },
                ["Move Left"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.MoveLeft), IconCss = "e-icons e-arrow-left", Id = _parent.ID + "_cmenu_" + "Move Left" },
                ["Cut"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Cut), IconCss = "e-icons e-cut", Id = _parent.ID + "_cmenu_" + "Cut" },
                ["Copy"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Copy), IconCss = "e-icons e-copy", Id = _parent.ID + "_cmenu_" + "Copy" },
                ["Paste"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Paste), IconCss = "e-icons e-paste", Id = _parent.ID + "_cmenu_" + "Paste" },
                ["Paste Special"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.PasteSpecial), IconCss = "e-icons e-cut-icon", Id = _parent.ID + "_cmenu_" + "Paste Special" },
                ["Insert Left"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.InsertLeft), IconCss = "e-icons e-insert-left", Id = _parent.ID + "_cmenu_" + "Insert Left" },
                ["Insert Right"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.InsertRight), IconCss = "e-icons e-insert-right", Id = _parent.ID + "_cmenu_" + "Insert Right" },
                ["Insert Rows Above"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.InsertRowsAbove), IconCss = "e-icons e-table-insert-row", Id = _parent.ID + "_cmenu_" + "Insert Rows Above" },
                ["Insert Rows Below"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.InsertRowsBelow), IconCss = "e-icons e-table-insert-row", Id = _parent.ID + "_cmenu_" + "Insert Rows Below" },
                ["Delete Column"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.DeleteColumn), Id = _parent.ID + "_cmenu_" + "Delete Column" },
                ["Hide Column"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.HideColumn), Id = _parent.ID + "_cmenu_" + "Hide Column" },
                ["Clear Content"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.ClearContents), IconCss = "e-icons e-erase icon", Id = _parent.ID + "_cmenu_" + "Clear Content" },
                ["Protect Sheet"] = new MenuItem { Text = _parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected ? localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet) : localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet), IconCss = _parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected ? "e-icons e-unlock" : "e-icons e-lock", Id = _parent.ID + "_cmenu_" + "Protect Sheet" },
                ["Unprotect Sheet"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet), IconCss = "e-icons e-unlock", Id = _parent.ID + "_cmenu_" + "Unprotect Sheet" },
                ["Hyperlink"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Hyperlink), IconCss = "e-icons e-link", Id = _parent.ID + "_cmenu_" + "Hyperlink" },
                ["Edit Hyperlink"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.EditHyperlink), IconCss = "e-icons e-hyperlink-edit", Id = _parent.ID + "_cmenu_" + "Edit Hyperlink" },
                ["Open Hyperlink"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.OpenHyperlink), IconCss = "e-icons e-hyperlink-open", Id = _parent.ID + "_cmenu_" + "Open Hyperlink" },
                ["Remove Hyperlink"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.RemoveHyperlink), IconCss = "e-icons e-hyperlink-remove", Id = _parent.ID + "_cmenu_" + "Remove Hyperlink" },
                ["Filter"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Filter), Id = _parent.ID + "_cmenu_" + "Filter", Items = new List<MenuItem> { new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.ClearFilterFrom), IconCss = "e-icons e-filter-clear", Id = _parent.ID + "_cmenu_" + "clearfilter"}, new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Reapply), IconCss = "e-icons e-reapply", Id = _parent.ID + "_cmenu_" + "reapplyfilter" }, new MenuItem { Separator = true }, new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.FilterByCellValue), IconCss = "e-icons", Id = _parent.ID + "_cmenu_" + "filtercellvalue" } } },
                ["Sort"] = new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Sort), Id= _parent.ID + "_cmenu_" + "Sort", IconCss ="e-icons e-icons e-sort-ascending", Items = new List<MenuItem> { new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Ascending), IconCss = "e-icons e-sort-ascending", Id = _parent.ID + "_cmenu_" + "sort_asc"}, new MenuItem { Text = localizer.GetText(SpreadsheetLocaleKeys.Descending), IconCss = "e-icons e-sort-descending", Id =_parent.ID + "_cmenu_" + "sort_desc" } } }
            };
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The menu renders only when the spreadsheet has sheets and the host supplied
            // ContextMenuItems; it attaches to the element whose id is the spreadsheet ID.
            if (_parent?.Spreadsheets != null && _parent.ContextMenuItems != null)
            {
                builder.OpenComponent<SfContextMenu<MenuItem>>(0);
                builder.AddComponentParameter(1, "Target", "#" + _parent.ID);
                builder.AddComponentParameter(2, "Items", menuItems);
                builder.AddComponentParameter(3, "EnableScrolling", true);
                // Open, close and selection callbacks are wired through a MenuEvents child
                // component of the context menu.
                builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.OpenComponent<MenuEvents<MenuItem>>(5);
                    childBuilder.AddComponentParameter(6, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs<MenuItem>>(this, ContextMenuBeforeOpenEvent));
                    childBuilder.AddComponentParameter(7, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs<MenuItem>>(this, ContextMenuCloseEvent));
                    childBuilder.AddComponentParameter(8, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, ContextMenuItemClick));
                    childBuilder.CloseComponent();
                }));
                // Captures the rendered menu so later code can change its items directly.
                builder.AddComponentReferenceCapture(9, value => contextMenuInstance = (SfContextMenu<MenuItem>)value);
                builder.CloseComponent();
            }

            // The hyperlink component renders separately from the menu, whenever hyperlinks are
            // allowed.
            if (_parent?.Spreadsheets != null && _parent.AllowHyperlink)
            {
                builder.OpenComponent<Hyperlink>(10);
                builder.CloseComponent();
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Runs the disposing path and skips finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the Spreadsheet Context Menu.
        /// </summary>
        /// <param name="disposing">Specify whether the instance is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before clearing the parent so the spreadsheet's event aggregator
                // stops calling this component's handlers.
                _parent?.EventAggregator.Remove("MouseDown", MouseDownHandler);
                _parent?.EventAggregator.Remove("ProtectionStateChanged", UpdateProtectionMenuItems);
                _parent?.EventAggregator.Remove("WorkbookProtectionChanged", UpdateWorkbookProtectionState);
                _parent?.EventAggregator.Remove("EnableContextMenuItems", HandleEnableContextMenuItems);
                _parent?.EventAggregator.Remove("RemoveContextMenuItems", HandleRemoveContextMenuItems);
                (contextMenuInstance as SfBaseComponent)?.Dispose();
                // Clears the shared item dictionary, then drops every reference this component
                // holds.
                defaultItems.Clear();
                _parent = null;
                targetRowData = null!;
                localizer = null!;
                _contextMenuItemCollections = null!;
                _contextMenuTarget = null!;
                allDefaultItems = null!;
                menuItems = null!;
                defaultItems = null!;
                contextMenuInstance = null!;
            }
        }

    }
}

/*
 * Keeps the spreadsheet ribbon's enabled buttons, gridline toggle and chart menus in line with the
 * active sheet and the selected chart. Protection and overlay changes come in as handlers that
 * take an object argument. Each one re-derives button states through SetItemEnabled, then calls
 * UpdateAllRibbonButtonDisabledStates and queues a re-render. Chart menus are built once into
 * fields, and the add-element menu is rebuilt whenever the chart type or selection changes, from
 * the selected chart's type. Chart selection events set
 * _selectedChartId, _selectedTheme and _isChartSelected, and each chart command checks these
 * before calling ChartController.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Contains settings for customizing ribbon items.
    /// </summary>
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        #region Private methods
        /// <summary>
        /// Reads protection from the active worksheet itself rather than from args, and acts only
        /// on a transition, so repeated calls with an unchanged protection flag return before
        /// notifying anyone or touching any button.
        /// </summary>
        private void UpdateProtectionButtonStates(object args = null)
        {
            IWorksheet activeSheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // With no active worksheet nothing changes, and IsSheetProtected keeps its previous
            // value.
            if (activeSheet == null)
            {
                return;
            }

            // The previous flag has to be read before it is overwritten so the two can be
            // compared. For example, false then true on a newly protected sheet passes the check,
            // while true then true returns here.
            bool isProtectedState = IsSheetProtected;
            IsSheetProtected = activeSheet.IsPasswordProtected;
            if (isProtectedState == this.IsSheetProtected)
            {
                return;
            }

            // Listeners are told about the new state before the ribbon buttons are recalculated.
            _parent.EventAggregator.Notify("ProtectionStateChanged", IsSheetProtected);

            // A protected sheet goes through the rule-based path. An unprotected one goes straight
            // to enabling everything.
            if (IsSheetProtected)
            {
                UpdateRibbonButtonStates();
            }
            else
            {
                EnableAllRibbonButtons();
            }

            // Runs after the per-item SetItemEnabled calls so the collected disabled states
            // reflect them.
            UpdateAllRibbonButtonDisabledStates();
            // The re-render is queued through InvokeAsync and the returned task is discarded, so
            // this method stays synchronous.
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Updates the protection options.
        /// </summary>
        /// <param name="args">The arguments containing protection settings.</param>
        private void UpdateProtectionOptions(object args)
        {
            // Any other argument type is ignored and leaves CurrentProtectionSettings and the
            // buttons as they were.
            if (args is ProtectionSettings options)
            {
                CurrentProtectionSettings = options;
                // The settings must be stored first because UpdateRibbonButtonStates reads
                // CurrentProtectionSettings.
                UpdateRibbonButtonStates();
                UpdateAllRibbonButtonDisabledStates();
            }
        }

        /// <summary>
        /// Updates the state of ribbon buttons based on worksheet protection status.
        /// Enables or disables specific ribbon items according to protection settings.
        /// </summary>
        private void UpdateRibbonButtonStates()
        {
            if (!IsSheetProtected)
            {
                EnableAllRibbonButtons();
                return;
            }

            // Starts from everything disabled, then re-enables only what the settings and
            // selection allow. Copy and paste are not in the disable list, so they keep their
            // earlier state until they are set below.
            DisableAllRibbonButtons();
            // Allow editing operations if cell is unlocked and overlay is not active
            if (_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(_parent.GetActiveSheet().SelectedRange, false) && !_parent.ImageController.IsOverlayActive)
            {
                // Paste, insert function and clear come back only when both conditions hold, so an
                // active image overlay keeps them off even when the selection would allow edits.
                EnableEditButtons();
            }

            // With no unlocked ranges, an allowed setting enables its button everywhere. With some
            // unlocked ranges, the button is enabled only when the selection passes
            // IsOperationAllowedOnProtectedsheet.
            var unlockedRanges = SpreadsheetProtectionDialog.GetUnlockedRanges(_parent);
            // HyperLink
            if (CurrentProtectionSettings.InsertHyperlinks)
            {
                // Example: InsertHyperlinks is on, one unlocked range exists, and the selection is
                // rejected by the check. Count is 1 and the negated check is true, so the link
                // button is disabled. When InsertHyperlinks is off, the button keeps the disabled
                // state set by DisableAllRibbonButtons.
                if (unlockedRanges.Count > 0 && !_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(_parent.GetActiveSheet().SelectedRange, false))
                {
                    SetItemEnabled("linkbutton", false);
                }
                else
                {
                    SetItemEnabled("linkbutton", true);
                }
            }

            // Sort and Filter
            if (CurrentProtectionSettings.Sort || CurrentProtectionSettings.Filter)
            {
                // Sort and Filter
                if (unlockedRanges.Count > 0 && !_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(_parent.GetActiveSheet().SelectedRange, false))
                {
                    SetItemEnabled("Sortbutton", false);
                }
                else
                {
                    SetItemEnabled("Sortbutton", true);
                }
            }
            // Always enable copy operation
            SetItemEnabled("copybutton", true);
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Enables all ribbon buttons for normal editing.
        /// </summary>
        private void EnableAllRibbonButtons()
        {
            // The full set of editable items, copy and paste included, restored when protection is
            // lifted or absent.
            string[] ids = ["cutbutton", "copybutton", "pastebutton", "fontFamilybutton", "fontSizebutton", "boldbutton", "italicbutton", "underlinebutton", "strikethroughbutton", "fontcolor", "colorpicker", "borderpicker", "horizontalAlignmentGroup", "verticalAlignmentGroup", "wraptextbutton", "clearbutton", "Sortbutton", "linkbutton", "imagebutton", "insertfunction"];
            foreach (var id in ids)
            {
                // Paste stays disabled while isPasteDisabled is set, so lifting protection does
                // not turn it back on.
                if (id != "pastebutton" || !isPasteDisabled)
                {
                    SetItemEnabled(id, true);
                }
            }
        }

        /// <summary>
        /// Disables all ribbon buttons.
        /// </summary>
        private void DisableAllRibbonButtons()
        {
            // Same items as EnableAllRibbonButtons except copy and paste, which
            // UpdateRibbonButtonStates sets separately afterwards.
            string[] ids = ["cutbutton", "fontFamilybutton", "fontSizebutton", "boldbutton", "italicbutton", "underlinebutton", "strikethroughbutton", "fontcolor", "colorpicker", "borderpicker", "horizontalAlignmentGroup", "verticalAlignmentGroup", "wraptextbutton", "clearbutton", "Sortbutton", "linkbutton", "imagebutton", "insertfunction"];
            DisableItems(ids);
        }

        /// <summary>
        /// The subset re-enabled on a protected sheet when the selection allows edits. Paste still
        /// honours isPasteDisabled.
        /// </summary>
        private void EnableEditButtons()
        {
            if (!isPasteDisabled)
            {
                SetItemEnabled("pastebutton", true);
            }
            SetItemEnabled("insertfunction", true);
            SetItemEnabled("clearbutton", true);
        }

        /// <summary>
        /// Used when an overlay appears on a protected sheet, because DisableAllRibbonButtons never
        /// turns paste off.
        /// </summary>
        private void DisableEditButtons()
        {
            SetItemEnabled("pastebutton", false);
            SetItemEnabled("insertfunction", false);
            SetItemEnabled("clearbutton", false);
        }

        /// <summary>
        /// Updates ribbon button states based on overlay visibility.
        /// </summary>
        private void UpdateRibbonBasedOnOverlay(object args = null)
        {
            // The formatting, sort, link, function and gridline items that an active image overlay
            // blocks. Cut, copy, paste, clear and image are not in this list.
            string[] overlayButtonIds = [
                            "fontFamilybutton", "fontSizebutton", "boldbutton", "italicbutton", "underlinebutton", "strikethroughbutton",
                            "fontcolor", "colorpicker", "borderpicker", "horizontalAlignmentGroup", "verticalAlignmentGroup", "wraptextbutton",
                            "Sortbutton", "linkbutton", "insertfunction", "gridlinesButton"];

            // While an overlay is active, these items are disabled whatever the protection
            // settings say.
            if (_parent.ImageController.IsOverlayActive)
            {
                foreach (var id in overlayButtonIds)
                {
                    SetItemEnabled(id, false);
                }

                // On an unprotected sheet, paste, insert function and clear keep their current
                // state. On a protected one they are turned off as well.
                if (IsSheetProtected)
                {
                    DisableEditButtons();
                }

                UpdateAllRibbonButtonDisabledStates();
            }
            else
            {
                // A protected sheet is not simply re-enabled. UpdateRibbonButtonStates reapplies
                // the protection rules, and its overlay check now passes.
                if (IsSheetProtected)
                {
                    // Restore button states based on current protection settings
                    UpdateRibbonButtonStates();
                }
                else
                {
                    // On an unprotected sheet every overlay item comes back, gridlines included.
                    foreach (var id in overlayButtonIds)
                    {
                        if (id != "pastebutton" || !isPasteDisabled)
                        {
                            SetItemEnabled(id, true);
                        }
                    }
                }

                UpdateAllRibbonButtonDisabledStates();
            }

            _ = InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Bulk helpers over SetItemEnabled. Each id is set on its own, so the order of ids has no
        /// effect.
        /// </summary>
        private void EnableItems(params string[] ids)
        {
            foreach (string id in ids)
            {
                SetItemEnabled(id, true);
            }
        }

        private void DisableItems(params string[] ids)
        {
            foreach (string id in ids)
            {
                SetItemEnabled(id, false);
            }
        }

        /// <summary>
        /// Toggles the visibility of gridlines in the active worksheet.
        /// </summary>
        private void ToggleGridlines()
        {
            // Without an active worksheet there is nothing to toggle, and no action events or
            // history entries are produced.
            var sheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if (sheet == null)
            {
                return;
            }
            // A false result from TriggerActionBegin cancels the toggle before any sheet state or
            // history changes.
            if (!_parent.TriggerActionBegin("Gridlines"))
            {
                return;
            }

            // The old value is captured before flipping so the command can restore it. For
            // example, true is stored, then the sheet becomes false.
            var oldValue = sheet.IsGridLinesVisible;
            _parent.HistoryManagerModule.BeginTransaction("Toggle Gridlines");
            // Selection, sheet index, active cell and scroll offsets are recorded with the command
            // so that undoing it can bring the view back to where it was when the toggle happened.
            var item = _parent.GetActiveSheet().SelectedRange;
            var sheetIndex = _parent.ActiveSheet;
            var activeCell = _parent.GetActiveSheet().ActiveCell;
            var scrollTop = _parent.VirtualScrollController.ScrollTop;
            var scrollLeft = _parent.VirtualScrollController.ScrollLeft;
            GridlinesCommand gridlinesCommand = new GridlinesCommand(_parent, oldValue, item, sheetIndex, activeCell, scrollTop, scrollLeft);
            // Pushed before the value is flipped, inside the transaction opened above.
            _parent.HistoryManagerModule.Push(gridlinesCommand);
            sheet.IsGridLinesVisible = !oldValue;
            // Notifies content listeners so the grid redraws with or without lines.
            _parent.EventAggregator.Notify("ContentStateChange", null);
            _parent.TriggerActionComplete("Gridlines");
        }
        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Returns all tabs for rendering.
        /// </summary>
        /// <returns>List of ribbon tabs.</returns>
        internal List<SpreadsheetRibbonTab> GetAllTabs()
        {
            // Tabs, groups and visible items all come from _ribbonCustomizationController.
            // SelectTab indexes into this same tab list.
            return _ribbonCustomizationController.GetAllTabs();
        }

        /// <summary>
        /// Returns groups for a given tab in the collection order.
        /// </summary>
        /// <param name="tabId">The tab id.</param>
        /// <returns>List of groups.</returns>
        internal List<SpreadsheetRibbonGroup> GetAllGroups(string tabId)
        {
            return _ribbonCustomizationController.GetAllGroups(tabId);
        }

        /// <summary>
        /// Returns visible items for a given group in the collection order.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns>List of visible items.</returns>
        internal List<SpreadsheetRibbonItem> GetVisibleItems(string groupId)
        {
            return _ribbonCustomizationController.GetVisibleItems(groupId);
        }

        private void InitializeChartOptions()
        {
            // Each chart family is a top-level item with a single child whose Id starts with
            // "is_". The parent Ids are the keys that OnchartMenuBeforeOpen maps to a CSS class.
            _chartMenuItems = new List<MenuItem>
    {
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartColumn), Id = "chart_column", IconCss = "e-icons e-column", Items = new List<MenuItem>
            {
                new MenuItem { Id = "is_Column" }
            } },
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bar), Id = "chart_bar", IconCss = "e-icons e-bar", Items = new List<MenuItem>
            {
                new MenuItem { Text = "Bar Types", Id = "is_Bar" }
            } },
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Area), Id = "chart_area", IconCss = "e-icons e-area", Items = new List<MenuItem>
            {
                new MenuItem { Text = "Area Types", Id = "is_Area" }
            } },
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PieDougnut), Id = "chart_pie", IconCss = "e-icons e-pie-doughnut", Items = new List<MenuItem>
            {
                new MenuItem { Text = "Pie Types", Id = "is_Pie" }
            } },
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Line), Id = "chart_line", IconCss = "e-icons e-line", Items = new List<MenuItem>
            {
                new MenuItem { Text = "Line Types", Id = "is_Line" }
            } },
        new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Scatter), Id = "chart_scatter", IconCss = "e-icons e-scatter", Items = new List<MenuItem>
            {
                new MenuItem { Text = "Scatter Types", Id = "is_Scatter" }
            } }
    };
        }

        private void InitializeChartThemeOptions()
        {
            // Theme items carry lowercase Ids, but HandleThemeSelection uses the localized Text.
            // The value sent to ChartController is therefore whatever the localizer returns.
            _themeMenuItems = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Material), Id = "material" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Fabric), Id = "fabric" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bootstrap), Id = "bootstrap" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.HighContrastLight), Id = "highcontrastlight" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.MaterialDark), Id = "materialdark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FabricDark), Id = "fabricdark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.HighContrast), Id = "highcontrast" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.BootstrapDark), Id = "bootstrapdark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bootstrap4), Id = "bootstrap4" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bootstrap5Dark), Id = "bootstrap5dark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bootstrap5), Id = "bootstrap5" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.TailwindDark), Id = "tailwinddark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Tailwind), Id = "tailwind" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Tailwind3), Id = "tailwind3" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Tailwind3Dark), Id = "tailwind3dark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FluentDark), Id = "fluentdark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Fluent), Id = "fluent" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Fluent2), Id = "fluent2" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Fluent2Dark), Id = "fluent2dark" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Material3), Id = "material3" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Material3Dark), Id = "material3dark" }
        };
        }

        private void InitializeAddChartElementOptions()
        {
            // The six submenus are kept in fields so RefreshAddChartElementOptions can rearrange
            // them without rebuilding the items.
            _axisMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Axes),
                IconCss = "e-icons e-axes",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryHorizontal), Id = "PhAxes", IconCss = "e-icons e-ph-axes" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryVertical), Id = "PvAxes", IconCss = "e-icons e-pv-axes" }
        }
            };

            // The axis title entries are routed by HandleAddChartElement to a dialog instead of a
            // direct chart update.
            _axisTitleMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.AxisTitles),
                IconCss = "e-icons e-axis-title",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryHorizontal), Id = "PhAxesTitle", IconCss = "e-icons e-ph-axistitle" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryVertical), Id = "PvAxesTitle", IconCss = "e-icons e-pv-axistitle" }
        }
            };

            _chartTitleMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartTitle),
                IconCss = "e-icons e-chart-title",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.None), Id = "ChartTitleNone", IconCss = "e-icons e-ct-none" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.AboveChart), Id = "ChartTitleAboveChart", IconCss = "e-icons e-ct-abovechart" }
        }
            };

            _gridLineMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Gridlines),
                IconCss = "e-icons e-gridlines",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryMajorHorizontal), Id = "GridlinesPrimaryMajorHorizontal", IconCss = "e-icons e-gl-major-horizontal" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryMajorVertical), Id = "GridlinesPrimaryMajorVertical", IconCss = "e-icons e-gl-major-vertical" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryMinorHorizontal), Id = "GridlinesPrimaryMinorHorizontal", IconCss = "e-icons e-gl-minor-horizontal" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.PrimaryMinorVertical), Id = "GridlinesPrimaryMinorVertical", IconCss = "e-icons e-gl-minor-vertical" }
        }
            };

            _legendMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Legends),
                IconCss = "e-icons e-legends",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.None), Id = "LegendsNone", IconCss = "e-icons e-legends-none" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartRight), Id = "LegendsRight", IconCss = "e-icons e-legends-right" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartLeft), Id = "LegendsLeft", IconCss = "e-icons e-legends-left" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Bottom), Id = "LegendsBottom", IconCss = "e-icons e-legends-bottom" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Top), Id = "LegendsTop", IconCss = "e-icons e-legends-top" }
        }
            };

            _dataLabelMenu = new MenuItem
            {
                Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataLabels),
                IconCss = "e-icons e-data-labels",
                Items = new List<MenuItem>
        {
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.None), Id = "DataLabelsNone", IconCss = "e-icons e-dl-none" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Center), Id = "DataLabelsCenter", IconCss = "e-icons e-dl-center" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.InsideEnd), Id = "DataLabelsInsideEnd", IconCss = "e-icons e-dl-insideend" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.InsideBase), Id = "DataLabelsInsideBase", IconCss = "e-icons e-dl-insidebase" },
            new MenuItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.OutsideEnd), Id = "DataLabelsOutsideEnd", IconCss = "e-icons e-dl-outsideend" }
        }
            };
            // Must run after every submenu field is assigned, because it places those fields into
            // the list.
            RefreshAddChartElementOptions();
        }

        private void RefreshAddChartElementOptions()
        {
            // Example: for a non-pie chart the inserts turn [title, data labels, legends] into
            // [axes, axis titles, title, data labels, gridlines, legends]. Index 4 is counted
            // after the first two inserts.
            _addChartElementMenuItems = new List<MenuItem>
    {
        _chartTitleMenu,
        _dataLabelMenu,
        _legendMenu
    };

            // Pie and doughnut charts get no axis, axis-title or gridline menus.
            if (!IsAccumulationChart())
            {
                _addChartElementMenuItems.Insert(0, _axisMenu);
                _addChartElementMenuItems.Insert(1, _axisTitleMenu);
                _addChartElementMenuItems.Insert(4, _gridLineMenu);
            }
        }
        private void ChartDropDownClosed()
        {
            // Clearing the type drops the family CSS class.
            _chartMenuType = "";
        }

        /// <summary>
        /// Event triggered when chart menu item is about to open in spreadsheet ribbon.
        /// </summary>
        /// <param name="args">Contains information about the menu item being opened</param>
        private void OnchartMenuBeforeOpen(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            // Only submenu openings carry a ParentItem, so opening the top-level menu leaves
            // _chartMenuType unchanged.
            if (args.ParentItem != null)
            {
                // Example: opening the chart_pie submenu sets "e-pie-doughnut-chart", which
                // ChartMenuCssClass appends. An unknown Id gives "".
                _chartMenuType = args.ParentItem.Id switch
                {
                    "chart_column" => "e-column-chart",
                    "chart_bar" => "e-bar-chart",
                    "chart_line" => "e-line-chart",
                    "chart_area" => "e-area-chart",
                    "chart_pie" => "e-pie-doughnut-chart",
                    "chart_scatter" => "e-scatter-chart",
                    _ => ""
                };
            }
        }

        /// <summary>
        /// Event triggered when chart menu item in spreadsheet ribbon is about to close.
        /// </summary>
        /// <param name="args">Contains information about the menu item being closed</param>
        private void onChartMenuClose(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            // isDropDownClosed is set by HandleChartClick, so the chart dropdown button is toggled
            // once after a chart click and the flag is then reset. Later closes without a click do
            // not toggle it.
            if (isDropDownClosed)
            {
                _chartButtonRef.Toggle();
                isDropDownClosed = false;
            }
        }
        private string ChartMenuCssClass()
        {
            string baseClass = "e-menu-wrapper e-chart-menu";
            // Example: "e-menu-wrapper e-chart-menu e-bar-chart" while the bar submenu is open,
            // and just the base class otherwise.
            return string.IsNullOrEmpty(_chartMenuType)
                ? baseClass
                : baseClass + " " + _chartMenuType;
        }

        private bool SelectTab(string tabId)
        {
            // Returns false and leaves _selectedTab unchanged when no tab has this id.
            int index = GetAllTabs().FindIndex(t => t.TabId == tabId);
            if (index < 0)
            {
                return false;
            }
            _selectedTab = index;
            return true;
        }


        private void OnChartSelectionChanged(object args)
        {
            // A null argument means deselection: fields go back to their defaults and the ribbon
            // leaves the chart design tab.
            if (args == null)
            {
                _selectedChartId = null;
                _selectedTheme = "Material";
                _isChartSelected = false;
                List<SpreadsheetRibbonTab> tabs = GetAllTabs();
                // The bounds check guards against an index that no longer fits the tab list. The
                // previous tab is restored only while chartDesignTab (any case) is showing and a
                // previous tab was recorded.
                if (_selectedTab >= 0 && _selectedTab < tabs.Count &&
                    string.Equals(tabs[_selectedTab].TabId, "chartDesignTab", StringComparison.OrdinalIgnoreCase) && _previousTab >= 0)
                {
                    _selectedTab = _previousTab;
                }
                _ = InvokeAsync(StateHasChanged);
                return;
            }


            // Three payload shapes are accepted: a chart id string, a ChartInfo, or a one-item
            // Tuple holding the id. Any other type leaves the selection fields as they were but
            // still refreshes the element menu.
            if (args is string chartId)
            {
                _selectedChartId = chartId;
                // An empty string counts as no selection, although _selectedChartId keeps the
                // empty value.
                _isChartSelected = !string.IsNullOrEmpty(chartId);
                if (_isChartSelected)
                {
                    _ = SelectTab("chartDesignTab");
                }
                if (!string.IsNullOrEmpty(chartId))
                {
                    var chartInfo = _parent.ChartController.GetChartInfo(chartId);
                    // The theme falls back to "Material" when the chart has none, matching the
                    // default used on deselection.
                    _selectedTheme = chartInfo.Theme;
                    if (_selectedTheme == null)
                    {
                        _selectedTheme = "Material";
                    }
                }
            }
            else if (args is ChartInfo chartInfo)
            {
                // ChartInfo carries its own theme, so no lookup through ChartController is made in
                // this branch.
                _selectedChartId = chartInfo.Id;
                _selectedTheme = chartInfo.Theme;
                if (_selectedTheme == null)
                {
                    _selectedTheme = "Material";
                }
                _isChartSelected = !string.IsNullOrEmpty(_selectedChartId);
            }
            else if (args is Tuple<string> tuple)
            {
                _selectedChartId = tuple.Item1;
                _isChartSelected = !string.IsNullOrEmpty(_selectedChartId);
                if (!string.IsNullOrEmpty(_selectedChartId))
                {
                    var chartInfo1 = _parent.ChartController.GetChartInfo(_selectedChartId);
                    _selectedTheme = chartInfo1.Theme;
                    if (_selectedTheme == null)
                    {
                        _selectedTheme = "Material";
                    }
                }
            }
            // Shared by all payloads, so the ChartInfo and Tuple branches also switch to the chart
            // design tab.
            if (_isChartSelected)
            {
                _ = SelectTab("chartDesignTab");
            }
            // Rebuilt on every selection change. Whether the axis menus appear depends on the
            // selected chart's type.
            RefreshAddChartElementOptions();
            _ = InvokeAsync(StateHasChanged);
        }


        private async Task HandleChartClick(string chartName)
        {
            var currentRange = _parent.GetActiveSheet().SelectedRange;
            // Set before the checks below, so the menu close that follows toggles the dropdown
            // even when no chart is inserted.
            isDropDownClosed = true;
            // A chart is inserted only when charts are allowed and the selection is a single
            // range.
            if (!_parent.AllowChart || SpreadsheetUtils.IsMultiRange(currentRange))
            {
                return;
            }
            _isChartSelected = true;
            // New charts always start with the "Material" theme and use the current selection as
            // their range.
            await _parent.ChartController.InsertChartAsync(chartName, currentRange, null, "Material", false).ConfigureAwait(false);
            _ = SelectTab("chartDesignTab");
        }

        private bool IsAccumulationChart()
        {
            string type = _isChartSelected && !string.IsNullOrEmpty(_selectedChartId) ? _parent.ChartController.GetChartInfo(_selectedChartId)?.Type : null;
            return ChartRenderer.IsPieOrDoughnut(type);
        }

        private async Task HandleThemeSelection(MenuItem menuItem)
        {
            // Empty Text is ignored because the Text, not the Id, is the theme value passed on.
            if (menuItem == null || string.IsNullOrEmpty(menuItem.Text))
            {
                return;
            }
            // The theme is stored even when no chart is selected, but ChartController is called
            // only when one is.
            _selectedTheme = menuItem.Text;
            if (_isChartSelected)
            {
                await _parent.ChartController.UpdateChartThemeAsync(_selectedChartId, menuItem.Text).ConfigureAwait(false);
            }
            // The null-conditional call means a missing button reference skips the toggle.
            _themeButtonRef?.Toggle();
        }

        private async Task HandleSwitchRowColumn()
        {
            // Without a selected chart there is no id to act on, so nothing is sent to
            // ChartController.
            if (!_isChartSelected)
            {
                return;
            }

            await _parent.ChartController.SwitchRowColumnAsync(_selectedChartId).ConfigureAwait(false);
        }

        private async Task HandleChartTypeSelection(string chartType)
        {
            if (!_isChartSelected)
            {
                return;
            }

            // The element menu is refreshed afterwards for the new type.
            await _parent.ChartController.UpdateChartTypeAsync(_selectedChartId, chartType).ConfigureAwait(false);
            RefreshAddChartElementOptions();
            _chartTypeButtonRef?.Toggle();
        }

        private async Task HandleAddChartElement(MenuItem menuItem)
        {
            // Requires both the flag and a non-empty id, because the Tuple and string branches can
            // set the flag from values that are checked separately.
            if (menuItem == null || !_isChartSelected || string.IsNullOrEmpty(_selectedChartId))
            {
                return;
            }

            // Axis titles need text input, so they raise ShowChartAxisTitleDialog with the chart
            // id and "PrimaryHorizontal" or "PrimaryVertical" instead of updating the chart
            // directly.
            if (menuItem.Id == "PhAxesTitle" || menuItem.Id == "PvAxesTitle")
            {
                string axisType = menuItem.Id switch
                {
                    "PhAxesTitle" => "PrimaryHorizontal",
                    "PvAxesTitle" => "PrimaryVertical",
                    _ => null
                };
                _parent.EventAggregator.Notify("ShowChartAxisTitleDialog", new Tuple<string, string>(_selectedChartId, axisType));
            }
            else
            {
                // All other entries pass both the localized Text and the Id to
                // UpdateAddChartAsync.
                await _parent.ChartController.UpdateAddChartAsync(_selectedChartId, menuItem.Text, menuItem.Id).ConfigureAwait(false);
            }

            // Closes the element dropdown on both paths, after any awaited update has finished.
            _addChartbuttonref.Toggle();

        }

        #endregion Public methods
        /// <summary>
        /// Releases the unmanaged resources which are used by the component.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: the bool overload does the release, and SuppressFinalize
            // stops the runtime from queuing this object for finalization afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

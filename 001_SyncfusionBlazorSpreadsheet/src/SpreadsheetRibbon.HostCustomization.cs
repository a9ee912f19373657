/*
 * Connects the spreadsheet ribbon to the rest of the workbook through the parent's event
 * aggregator. Host requests to hide, enable or add tabs, items and file-menu entries arrive as
 * notifications carrying tuples or property-bearing objects. They are unpacked and checked here,
 * then applied to the live ribbon reference, the file-menu list and the customization controller's
 * model. Tab names resolve to IDs by header text first and ID second, and item positions are flat
 * indexes counted across every group and collection of a tab. Dispose removes every subscription
 * before releasing references, and the data-validation menu is routed to dialogs, highlight
 * toggles and removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Syncfusion.Blazor.Spreadsheet
{
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        /// <summary>
        /// Disposes the used resources for the Ribbon module.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // All cleanup runs only on the explicit dispose path, so nothing here executes when
            // called with false.
            if (disposing)
            {
                // Subscriptions are removed first, while _parent is still set, so aggregator
                // notifications can no longer reach handlers that would touch the references
                // cleared below. The null-conditional lets Dispose run even if the ribbon was
                // never attached to a parent.
                _parent?.EventAggregator.Remove("ModifyUndoRedoState", UpdateUndoRedoButtonStates);
                _parent?.EventAggregator.Remove("ModifyClipboardState", ModifyClipboardState);
                _parent?.EventAggregator.Remove("ReflectCellStyleInRibbon", UpdateRibbonStyleButtonState);
                _parent?.EventAggregator.Remove("OverlayStateChanged", UpdateRibbonBasedOnOverlay);
                _parent?.EventAggregator.Remove("ContentStateChange", UpdateProtectionButtonStates);
                _parent?.EventAggregator.Remove("ProtectionOptionsChanged", UpdateProtectionOptions);
                _parent?.EventAggregator.Remove("WorkbookProtectionChanged", UpdateWorkbookProtectionState);
                _parent?.EventAggregator.Remove("ModifyMergeIconState", ModifyMergeIconState);

                // These are the host-customization handlers implemented further down; each must be
                // removed under the same event name it was registered with, or the aggregator
                // keeps a reference to this ribbon.
                _parent?.EventAggregator.Remove("HideRibbonTabs", HandleHideRibbonTabs);
                _parent?.EventAggregator.Remove("EnableRibbonTabs", HandleEnableRibbonTabs);
                _parent?.EventAggregator.Remove("AddRibbonTab", HandleAddRibbonTab);
                _parent?.EventAggregator.Remove("AddRibbonItemByIndex", HandleAddRibbonItemByIndex);
                _parent?.EventAggregator.Remove("EnableRibbonItems", HandleEnableRibbonItems);
                _parent?.EventAggregator.Remove("HideRibbonItems", HandleHideRibbonItems);
                _parent?.EventAggregator.Remove("AddFileMenuItems", HandleAddFileMenuItems);
                _parent?.EventAggregator.Remove("HideFileMenuItems", HandleHideFileMenuItems);
                _parent?.EventAggregator.Remove("EnableFileMenuItems", HandleEnableFileMenuItems);
                _parent?.EventAggregator.Remove("Undo", ExecuteUndo);
                _parent?.EventAggregator.Remove("Redo", ExecuteRedo);
                _parent?.EventAggregator.Remove("ChartSelectionChanged", OnChartSelectionChanged);

                // _parent is cleared only after every Remove call above, because those calls reach
                // the aggregator through it.
                _parent = null;
                ChildContent = null;

                // Each component reference is disposed and then nulled, so a second Dispose call
                // finds null and skips the Dispose call.
                boldButtonRef?.Dispose();
                boldButtonRef = null;
                italicButtonRef?.Dispose();
                italicButtonRef = null;
                underlineButtonRef?.Dispose();
                underlineButtonRef = null;
                fontColorButtonRef?.Dispose();
                fontColorButtonRef = null;
                backgroundColorButtonRef?.Dispose();
                backgroundColorButtonRef = null;
                wrapTextButtonRef?.Dispose();
                wrapTextButtonRef = null;
                backgroundColorItemRef?.Dispose();
                backgroundColorItemRef = null;
                fontColorItemRef?.Dispose();
                fontColorItemRef = null;
                borderButtonRef?.Dispose();
                borderButtonRef = null;
                borderButton?.Dispose();
                borderButtonRef = null;
                borderMenu?.Dispose();
                borderMenu = null;
                borderColorPicker?.Dispose();
                borderColorPicker = null;
                borderMenuItems?.Clear();
                borderMenuItems = null;
                _ribbonCustomizationController?.Dispose();
                _ribbonCustomizationController = null;

                // The remaining fields are only dropped, not disposed, which releases the ribbon,
                // tooltip and item-list objects for collection.
                ribbonRef = null;
                undoTooltip = null;
                redoTooltip = null;
                cutTooltip = null;
                copyTooltip = null;
                pasteTooltip = null;
                fontFamilyTooltip = null;
                fontSizeTooltip = null;
                boldTooltip = null;
                italicTooltip = null;
                underlineTooltip = null;
                strikethroughTooltip = null;
                fontColorTooltip = null;
                fillColorTooltip = null;
                mergeCellTooltip = null;
                horizontalAlignTooltip = null;
                verticalAlignTooltip = null;
                wrapTextTooltip = null;
                findandReplace = null;
                clearTooltip = null;
                sortFilterTooltip = null;
                hyperlinkTooltip = null;
                insertPictureTooltip = null;
                insertFunctionTooltip = null;
                calculationOptionsTooltip = null;
                calculateSheetTooltip = null;
                calculateWorkbookTooltip = null;
                nameManagerTooltip = null;
                borderTooltip = null;
                numberFormatTooltip = null;
                dataValidationTooltip = null;
                CalculationOption = null;
                CurrentProtectionSettings = null;
                textFormatItems = null;
                fontFamilyItems = null;
                fontSizeItems = null;
                fieldSetings = null;
                clearItems = null;
                sortFilterItems = null;
                mergeCellItems = null;
                fileMenuItems = null;
                verticalAlignItems = null;
                horizontalAlignItems = null;
                backgroundColorButtonRef = null;
                fontColorButtonRef = null;
                numberFormatButtonRef = null;
                numberFormatPreview.Clear();
                numberFormatItems.Clear();
                numberFormatMenuItems.Clear();
                // The host-customization records are emptied before being dropped: items the user
                // enabled or disabled, hidden items and manually changed items.
                ManuallyChangedItems?.Clear();
                ManuallyChangedItems = null;
                HiddenRibbonItems?.Clear();
                HiddenRibbonItems = null;
                UserDisabledItems?.Clear();
                UserDisabledItems = null;
                _chartButtonRef = null;
                _chartTypeButtonRef = null;
                _themeButtonRef = null;
                _addChartbuttonref = null;
                _chartMenuItems = null;
            }
        }

        #region Data validation operations

        /// <summary>
        /// Determines the data bar type based on the provided identifier.
        /// </summary>
        /// <param name="dataBarId">The identifier of the data bar.</param>
        /// <returns>The corresponding <see cref="ConditionalFormatType"/> enumeration value.</returns>
        private static ConditionalFormatType DetermineDataBarType(string dataBarId)
        {
            // A switch expression on the menu item ID; any unrecognized ID, including null, falls
            // to the discard arm and yields BlueDataBar. For example, "PurpleDataBar" maps to
            // PurpleDataBar while "purpledatabar" falls back, because the constant patterns
            // compare case-sensitively.
            return dataBarId switch
            {
                "BlueDataBar" => ConditionalFormatType.BlueDataBar,
                "GreenDataBar" => ConditionalFormatType.GreenDataBar,
                "RedDataBar" => ConditionalFormatType.RedDataBar,
                "OrangeDataBar" => ConditionalFormatType.OrangeDataBar,
                "LightBlueDataBar" => ConditionalFormatType.LightBlueDataBar,
                "PurpleDataBar" => ConditionalFormatType.PurpleDataBar,
                _ => ConditionalFormatType.BlueDataBar
            };
        }

        /// <summary>
        /// Determines the color scale type based on the provided identifier.
        /// </summary>
        /// <param name="colorScaleId">The identifier of the color scale.</param>
        /// <returns>A <see cref="ConditionalFormatType"/> representing the color scale type; defaults to GreenYellowRedColorScale.</returns>
        private static ConditionalFormatType DetermineColorScaleType(string colorScaleId)
        {
            // The ID abbreviates the color order, and each arm maps it to the matching type. For
            // example, "RWBColorScale" gives RedWhiteBlueColorScale. Unknown or null IDs fall back
            // to GreenYellowRedColorScale.
            return colorScaleId switch
            {
                "GYRColorScale" => ConditionalFormatType.GreenYellowRedColorScale,
                "RYGColorScale" => ConditionalFormatType.RedYellowGreenColorScale,
                "GWRColorScale" => ConditionalFormatType.GreenWhiteRedColorScale,
                "RWGColorScale" => ConditionalFormatType.RedWhiteGreenColorScale,
                "BWRColorScale" => ConditionalFormatType.BlueWhiteRedColorScale,
                "RWBColorScale" => ConditionalFormatType.RedWhiteBlueColorScale,
                "WRColorScale" => ConditionalFormatType.WhiteRedColorScale,
                "RWColorScale" => ConditionalFormatType.RedWhiteColorScale,
                "GWColorScale" => ConditionalFormatType.GreenWhiteColorScale,
                "WGColorScale" => ConditionalFormatType.WhiteGreenColorScale,
                "GYColorScale" => ConditionalFormatType.GreenYellowColorScale,
                "YGColorScale" => ConditionalFormatType.YellowGreenColorScale,
                _ => ConditionalFormatType.GreenYellowRedColorScale
            };
        }

        /// <summary>
        /// Determines the icon set type based on the provided identifier.
        /// </summary>
        /// <param name="iconSetId">The identifier of the icon set.</param>
        /// <returns>A <see cref="ConditionalFormatType"/> representing the icon set type; defaults to ThreeArrows.</returns>
        private static ConditionalFormatType DetermineIconSetType(string iconSetId)
        {
            // One arm per supported icon set ID, matched exactly and case-sensitively. Anything
            // else, including null, becomes ThreeArrows, so a mistyped ID still applies an icon
            // set rather than failing.
            return iconSetId switch
            {
                "ThreeArrows" => ConditionalFormatType.ThreeArrows,
                "ThreeArrowsGray" => ConditionalFormatType.ThreeArrowsGray,
                "FourArrowsGray" => ConditionalFormatType.FourArrowsGray,
                "FourArrows" => ConditionalFormatType.FourArrows,
                "FiveArrowsGray" => ConditionalFormatType.FiveArrowsGray,
                "FiveArrows" => ConditionalFormatType.FiveArrows,
                "ThreeTrafficLights1" => ConditionalFormatType.ThreeTrafficLights1,
                "ThreeTrafficLights2" => ConditionalFormatType.ThreeTrafficLights2,
                "ThreeSigns" => ConditionalFormatType.ThreeSigns,
                "FourTrafficLights" => ConditionalFormatType.FourTrafficLights,
                "FourRedToBlack" => ConditionalFormatType.FourRedToBlack,
                "ThreeSymbols" => ConditionalFormatType.ThreeSymbols,
                "ThreeSymbols2" => ConditionalFormatType.ThreeSymbols2,
                "ThreeFlags" => ConditionalFormatType.ThreeFlags,
                "FourRating" => ConditionalFormatType.FourRating,
                "FiveQuarters" => ConditionalFormatType.FiveQuarters,
                "FiveRating" => ConditionalFormatType.FiveRating,
                "ThreeTriangles" => ConditionalFormatType.ThreeTriangles,
                "ThreeStars" => ConditionalFormatType.ThreeStars,
                "FiveBoxes" => ConditionalFormatType.FiveBoxes,
                _ => ConditionalFormatType.ThreeArrows
            };
        }

        /// <summary>
        /// Handles selections from the Data Validation dropdown menu.
        /// </summary>
        /// <param name="args">The menu event arguments containing the selected item.</param>
        private void OnDataValidationMenuItemSelect(MenuEventArgs args)
        {
            // Dispatches on the selected menu item's ID. IDs not listed here are ignored silently,
            // so a new menu entry needs its own case to have any effect.
            switch (args.Item.Id)
            {
                case "DataValidation":
                    HandleDataValidationClick();
                    break;

                case "HighlightInvalidData":
                    HandleHighlightInvalidClick();
                    break;

                case "ClearHighlight":
                    HandleClearHighlightClick();
                    break;

                case "ClearValidation":
                    HandleClearValidationClick();
                    break;
            }
        }

        /// <summary>
        /// Handles the Data Validation button click to open the validation dialog.
        /// </summary>
        private void HandleDataValidationClick()
        {
            // The active sheet's selection is normalized before checking, so a selection made of
            // several ranges is inspected as a whole.
            string selectedRange = SfSpreadsheet.NormalizeMultipleRanges(_parent.GetActiveSheet().SelectedRange);
            var checkResult = _parent.DataValidationController.CheckDataValidation(selectedRange);

            // When the selection spans more than one distinct validation rule, the dialog is not
            // opened. A "MultipleDataValidation" prompt is requested through the aggregator
            // instead, and the method returns.
            if (checkResult.HasMultipleValidations)
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new System.Tuple<bool, string>(true, "MultipleDataValidation"));
                return;
            }

            // Exactly one rule mixed with cells that have none also stops here. An
            // "ExtendDataValidation" prompt is requested instead of the editor.
            if (checkResult.ValidationCount == 1 && checkResult.HasNormalCell)
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new System.Tuple<bool, string>(true, "ExtendDataValidation"));
                return;
            }

            // Only a selection with no mixed or conflicting rules reaches the editor, opened on
            // the same normalized range that was checked.
            OpenDataValidationDialog(selectedRange);
        }

        /// <summary>
        /// Opens the Data Validation dialog for the specified range.
        /// </summary>
        private void OpenDataValidationDialog(string selectedRange)
        {
            // If the parent has no validation dialog, nothing opens and no notification is raised.
            if (_parent.DataValidationDialog != null)
            {
                _parent.DataValidationDialog.OpenDialog(selectedRange, false);
            }
        }

        /// <summary>
        /// Handles the Highlight Invalid Data menu item click.
        /// </summary>
        private void HandleHighlightInvalidClick()
        {
            // The highlight flag lives on the parent. "ContentRefresh" asks the content area to
            // redraw so cells failing their rules are marked.
            _parent.ShowInvalidDataHighlights = true;
            _parent.EventAggregator.Notify("ContentRefresh", null);
        }

        /// <summary>
        /// Handles the Clear Highlight menu item click.
        /// </summary>
        private void HandleClearHighlightClick()
        {
            // Mirrors the highlight handler: the flag is cleared and the same refresh removes the
            // marks.
            _parent.ShowInvalidDataHighlights = false;
            _parent.EventAggregator.Notify("ContentRefresh", null);
        }

        /// <summary>
        /// Handles the Clear Validation menu item click.
        /// </summary>
        private void HandleClearValidationClick()
        {
            // Unlike the dialog path, the stored selection is passed as is, without
            // NormalizeMultipleRanges.
            string selectedRange = _parent.GetActiveSheet().SelectedRange;
            // The removal task is started but not awaited, so this handler returns before
            // validation is removed.
            _parent.DataValidationController.RemoveValidationAsync(selectedRange).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a ribbon tab by its name (HeaderText) or ID.
        /// </summary>
        /// <param name="tabName">The name of the tab to find.</param>
        /// <returns>The ribbon tab if found; otherwise, the first tab.</returns>
        private RibbonTab GetTabByName(string tabName)
        {
            // A blank name or a ribbon with no tabs gives null. This is the only case where null
            // is returned.
            if (string.IsNullOrWhiteSpace(tabName) || ribbonRef?.Tabs == null || ribbonRef?.Tabs.Count == 0)
            {
                return null;
            }

            // The name is first matched against header text and then against IDs. If neither
            // matches, the raw name itself is tried as an ID below.
            string tabId = GetTabIDFromName(tabName) ?? tabName;
            // When no tab ID matches, case-insensitively, the first tab is returned. An unknown
            // tab name therefore sends added items to the first tab rather than being rejected.
            return ribbonRef?.Tabs.Find(t => string.Equals(t.ID, tabId, StringComparison.OrdinalIgnoreCase))
                ?? ribbonRef?.Tabs.FirstOrDefault();
        }

        #region Ribbon Event Handlers

        /// <summary>
        /// Handles the notification to hide or show ribbon tabs.
        /// </summary>
        /// <param name="args">The tabs to modify and hide/show flag.</param>
        private void HandleHideRibbonTabs(object args)
        {
            // Notifications that arrive before the ribbon has rendered, or with no payload, are
            // dropped.
            if (args == null || ribbonRef == null)
            {
                return;
            }

            // Only a Tuple of the name list and a bool is accepted: true hides the tabs, false
            // shows them. Any other payload shape is ignored.
            if (args is Tuple<List<string>, bool> hideRibbonTabsArgs)
            {
                var tabs = hideRibbonTabsArgs.Item1;
                var hideTabs = hideRibbonTabsArgs.Item2;

                if (tabs == null)
                {
                    return;
                }

                // Each name is handled independently. Blank names are skipped and surrounding
                // whitespace is trimmed, so " Home " resolves like "Home".
                foreach (var tabName in tabs)
                {
                    if (!string.IsNullOrWhiteSpace(tabName))
                    {
                        var tabID = this.GetTabIDFromName(tabName.Trim());

                        // Tabs not found on the live ribbon are looked up in the customization
                        // controller's model, by name or ID.
                        if (string.IsNullOrEmpty(tabID) && _ribbonCustomizationController != null)
                        {
                            tabID = _ribbonCustomizationController.FindTabIdByNameOrId(tabName.Trim());
                        }

                        if (!string.IsNullOrEmpty(tabID))
                        {
                            // Only the show path writes visibility into the model, and only before
                            // the ribbon call is started. On the hide path only the ribbon itself
                            // is changed.
                            if (!hideTabs)
                            {
                                this.UpdateTabModelVisibility(tabID, true);
                            }
                            // The hide or show task is started without being awaited, so the loop
                            // continues to the next tab immediately.
                            ToggleTabVisibilityAsync(tabID, hideTabs).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the notification to enable or disable ribbon tabs.
        /// </summary>
        /// <param name="args">The tabs to modify and enable/disable flag.</param>
        private void HandleEnableRibbonTabs(object args)
        {
            // Same payload rules as the hide handler: a Tuple of the tab names and a bool, where
            // true enables and false disables.
            if (args == null || ribbonRef == null)
            {
                return;
            }

            if (args is Tuple<List<string>, bool> enableRibbonTabsArgs)
            {
                var tabs = enableRibbonTabsArgs.Item1;
                var enableTabs = enableRibbonTabsArgs.Item2;

                if (tabs == null)
                {
                    return;
                }

                foreach (var tabName in tabs)
                {
                    if (!string.IsNullOrWhiteSpace(tabName))
                    {
                        // Unlike the hide handler, there is no fallback to the customization
                        // controller, so only tabs present on the live ribbon can be enabled or
                        // disabled.
                        var tabID = this.GetTabIDFromName(tabName.Trim());

                        if (!string.IsNullOrEmpty(tabID))
                        {
                            // Enable and disable calls are started without awaiting, so their
                            // order of completion against the re-render below is not enforced
                            // here.
                            if (enableTabs)
                            {
                                ribbonRef.EnableTabAsync(tabID).ConfigureAwait(false);
                            }
                            else
                            {
                                ribbonRef.DisableTabAsync(tabID).ConfigureAwait(false);
                            }
                        }
                    }
                }
            }

            // A re-render is queued whenever the ribbon exists and args is non-null, even if the
            // payload had the wrong shape or matched no tab.
            this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the notification to add a new ribbon tab.
        /// </summary>
        /// <param name="args">New tab and index to add.</param>
        private void HandleAddRibbonTab(object args)
        {
            if (args == null || ribbonRef == null)
            {
                return;
            }

            // The payload is the new tab paired with a zero-based index. The index names the tab
            // currently at that position, and that tab's ID is passed to AddTab as the reference
            // point.
            if (args is Tuple<RibbonTab, int> addRibbonTabArgs)
            {
                var item = addRibbonTabArgs.Item1;
                var index = addRibbonTabArgs.Item2;

                // An index outside the current tab range gives a null reference ID, which is
                // passed to AddTab unchanged.
                string afterTabId = this.GetTabIdByIndex(index);
                ribbonRef.AddTab(item, afterTabId, false);
            }
        }

        /// <summary>
        /// Gets the tab ID at the specified index.
        /// </summary>
        /// <param name="index">The zero-based tab index.</param>
        /// <returns>The tab ID if found; otherwise, null.</returns>
        private string GetTabIdByIndex(int index)
        {
            // Negative indexes and indexes at or past Tabs.Count yield null. For example, with 5
            // tabs, index 5 gives null and index 4 gives the last tab's ID.
            if (ribbonRef?.Tabs == null || index < 0 || index >= ribbonRef.Tabs.Count)
            {
                return null;
            }

            return ribbonRef.Tabs[index]?.ID;
        }

        /// <summary>
        /// Handles the notification to add ribbon items by index.
        /// </summary>
        /// <param name="args">The tab name, items, and insert position.</param>
        private void HandleAddRibbonItemByIndex(object args)
        {
            if (args == null || ribbonRef == null)
            {
                return;
            }

            // The payload is read by property name through reflection, so any object exposing
            // TabName, Items, Index and Group properties can be sent. A missing property reads as
            // the default.
            string tabName = GetPropertyValue<string>(args, "TabName");
            List<RibbonItem> items = GetPropertyValue<List<RibbonItem>>(args, "Items");
            // A missing or null Index becomes -1, which fails the validation below, so an index is
            // required.
            int index = GetPropertyValue<int?>(args, "Index") ?? -1;
            RibbonGroup group = GetPropertyValue<RibbonGroup>(args, "Group");

            // Nothing is added unless the tab name is non-blank, at least one item is supplied and
            // the index is zero or greater.
            if (!ValidateAddItemParameters(tabName, items, index))
            {
                return;
            }

            // An unmatched name falls back to the first tab, so null here only means the ribbon
            // has no tabs.
            var tab = GetTabByName(tabName);
            if (tab == null)
            {
                return;
            }

            string tabId = tab.ID;

            // Supplying a Group creates a new group to hold the items. Without one, the items go
            // into the existing collection found at the flat index.
            if (group != null)
            {
                AddItemsWithNewGroup(tab, tabId, index, items, group, false);
            }
            else
            {
                AddItemsToExistingCollection(tab, tabId, index, items, false);
            }
        }

        /// <summary>
        /// Safely retrieves a property value from an object using reflection.
        /// </summary>
        /// <typeparam name="T">The type of the property to retrieve.</typeparam>
        /// <param name="obj">The object to retrieve the property from.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="defaultValue">The default value to return if the property is not found.</param>
        /// <returns>The property value or the default value.</returns>
        private static T GetPropertyValue<T>(object obj, string propertyName, T defaultValue = default)
        {
            // Returns the caller's default for a null object or blank name instead of throwing.
            if (obj == null || string.IsNullOrEmpty(propertyName))
            {
                return defaultValue;
            }

            // GetProperty with no binding flags finds only public properties, and the name match
            // is case-sensitive.
            var property = obj.GetType().GetProperty(propertyName);
            // The value is cast directly to T, so a property of a different type throws
            // InvalidCastException. A null value becomes null for reference and nullable types.
            return property != null ? (T)property.GetValue(obj) : defaultValue;
        }

        /// <summary>
        /// Validates parameters for adding items.
        /// </summary>
        /// <param name="tabName">The tab name.</param>
        /// <param name="items">The items to add.</param>
        /// <param name="index">The index to add at.</param>
        /// <returns>True if parameters are valid; otherwise, false.</returns>
        private static bool ValidateAddItemParameters(string tabName, List<RibbonItem> items, int index)
        {
            // Static check shared by the add-item path. An empty item list counts as invalid, so
            // nothing is added for an empty request.
            return !string.IsNullOrWhiteSpace(tabName) && items != null && items.Count > 0 && index >= 0;
        }

        /// <summary>
        /// Adds items with a new group to the collection.
        /// </summary>
        /// <param name="tab">The ribbon tab.</param>
        /// <param name="tabId">The tab ID.</param>
        /// <param name="index">The insertion index.</param>
        /// <param name="items">The items to add.</param>
        /// <param name="group">The new group to create.</param>
        /// <param name="afterRibbonItem">Whether to insert after the item.</param>
        private void AddItemsWithNewGroup(RibbonTab tab, string tabId, int index, List<RibbonItem> items, RibbonGroup group, bool afterRibbonItem)
        {
            // The flat index selects the group that currently holds that item, and the new group
            // is placed relative to it. An index past the last item gives a null group ID.
            string insertAfterGroupId = FindGroupIdByFlatItemIndex(tab, index);
            // The group is registered on the ribbon before its collection is built, so the group's
            // InternalCollections exist to serve as the new collection's parent.
            ribbonRef?.AddGroup(group, tabId, insertAfterGroupId, afterRibbonItem);
            // The new collection is linked both to the group's internal collections and to the
            // ribbon, so it is tied into the same hierarchy as the group.
            var collection = new RibbonCollection
            {
                Parent = group.InternalCollections,
                BaseParent = ribbonRef
            };

            foreach (var item in items)
            {
                collection.Items.Add(item);
            }
            // The items are copied into the collection first, and the filled collection is then
            // attached to the group in a single Add.
            group.Collections.Add(collection);
        }

        /// <summary>
        /// Adds items to an existing collection.
        /// </summary>
        /// <param name="tab">The ribbon tab.</param>
        /// <param name="tabId">The tab ID.</param>
        /// <param name="index">The insertion index.</param>
        /// <param name="items">The items to add.</param>
        /// <param name="afterRibbonItem">Whether to insert after the item.</param>
        private void AddItemsToExistingCollection(RibbonTab tab, string tabId, int index, List<RibbonItem> items, bool afterRibbonItem)
        {
            // The flat index picks both the container and the item inside it. If the index lies
            // past every item, the tab's first collection is used, formed as the tab ID plus
            // "_collection0".
            string insertAfterContainerId = FindItemOrContainerIdByFlatIndex(tab, index, "container")
                                             ?? tabId + "_collection0";
            // This can be null when the index is out of range, in which case only the container ID
            // guides placement.
            string insertAfterItemId = FindItemOrContainerIdByFlatIndex(tab, index, "item");

            // With afterRibbonItem true, each added item becomes the anchor for the next, so the
            // items keep their list order. With false, as every caller here passes, each item is
            // placed against the same original anchor.
            foreach (var item in items)
            {
                ribbonRef?.AddItem(item, insertAfterContainerId, insertAfterItemId, afterRibbonItem);
                // For example, with anchor "b" and items x, y in chain mode, x goes after b and y
                // after x.
                if (afterRibbonItem)
                {
                    insertAfterItemId = item.ID;
                }
            }
        }

        /// <summary>
        /// Handles the notification to enable or disable ribbon items.
        /// </summary>
        /// <param name="args">The items IDs to modify and enable/disable flag.</param>
        private void HandleEnableRibbonItems(object args)
        {
            if (args == null || ribbonRef == null)
            {
                return;
            }

            // Payload is a Tuple of item IDs and a bool, where true enables and false disables.
            // Other shapes are ignored.
            if (args is Tuple<List<string>, bool> enableRibbonItemsArgs)
            {
                var items = enableRibbonItemsArgs.Item1;

                if (items == null || items.Count == 0)
                {
                    return;
                }

                // IDs are mapped through the controller's GetItemId before use. If every entry is
                // blank, the request stops here.
                var validItems = GetActualIds(items);
                if (validItems.Count == 0)
                {
                    return;
                }

                var enableItems = enableRibbonItemsArgs.Item2;
                // Enabling and disabling differ: enabling also triggers a full state refresh
                // afterwards, while disabling does not.
                if (enableItems)
                {
                    EnableRibbonItems(validItems);
                }
                else
                {
                    DisableRibbonItems(validItems);
                }
            }
        }

        /// <summary>
        /// Gets the actual IDs from the provided item IDs by normalizing CSS classes.
        /// </summary>
        /// <param name="providedItemIds">The item IDs to normalize.</param>
        /// <returns>A list of normalized item IDs.</returns>
        private static List<string> GetActualIds(List<string> providedItemIds)
        {
            var validItems = new List<string>();

            if (providedItemIds == null || providedItemIds.Count == 0)
            {
                return validItems;
            }

            foreach (var itemId in providedItemIds)
            {
                if (!string.IsNullOrWhiteSpace(itemId))
                {
                    var actualId = Syncfusion.Blazor.Spreadsheet.Internal.RibbonCustomizationController.GetItemId(itemId);
                    validItems.Add(actualId);
                }
            }

            return validItems;
        }

        /// <summary>
        /// Enables the specified ribbon items.
        /// </summary>
        /// <param name="itemIds">The IDs of items to enable.</param>
        private void EnableRibbonItems(List<string> itemIds)
        {
            // Removing the ID from UserDisabledItems first lifts the host's own lock on it. The
            // item is then recorded as manually changed and set enabled.
            foreach (var itemId in itemIds)
            {
                this.UserDisabledItems.Remove(itemId);
                this.ManuallyChangedItems.Add(itemId);
                this.SetItemEnabled(itemId, true);
            }

            // After all IDs are processed, the whole ribbon's disabled states and the undo/redo
            // buttons are recomputed once, rather than once per item.
            this.UpdateAllRibbonButtonDisabledStates();
            this.UpdateUndoRedoButtonStates(null);
        }

        /// <summary>
        /// Disables the specified ribbon items.
        /// </summary>
        /// <param name="itemIds">The IDs of items to disable.</param>
        private void DisableRibbonItems(List<string> itemIds)
        {
            // Each disabled item is recorded both as manually changed and as user-disabled. An
            // enable request later removes it from the user-disabled set.
            foreach (var itemId in itemIds)
            {
                this.ManuallyChangedItems.Add(itemId);
                this.SetItemEnabled(itemId, false);
                // Added after SetItemEnabled, so the record is written only once that call has
                // returned without throwing.
                this.UserDisabledItems.Add(itemId);
            }
        }

        /// <summary>
        /// Handles the notification to hide or show ribbon items.
        /// </summary>
        /// <param name="args">The items IDs to modify and hide/show flag.</param>
        private void HandleHideRibbonItems(object args)
        {
            if (args == null || ribbonRef == null)
            {
                return;
            }

            if (args is Tuple<List<string>, bool> hideRibbonItemsArgs)
            {
                var items = hideRibbonItemsArgs.Item1;

                if (items == null || items.Count == 0)
                {
                    return;
                }

                // Same ID mapping as the enable path. A list with only blank entries does nothing.
                var validItems = GetActualIds(items);
                if (validItems.Count == 0)
                {
                    return;
                }

                var hideItems = hideRibbonItemsArgs.Item2;

                foreach (var itemId in validItems)
                {
                    // IDs the live ribbon cannot resolve are skipped entirely, so they are neither
                    // recorded as hidden nor changed in the model.
                    var item = ribbonRef.GetItem(itemId);
                    if (item != null)
                    {
                        // The hidden-item record and the model visibility are kept in step with
                        // the requested state. Showing an item removes it from HiddenRibbonItems.
                        if (hideItems)
                        {
                            this.HiddenRibbonItems.Add(itemId);
                            this.UpdateItemModelVisibility(itemId, false);
                        }
                        else
                        {
                            this.HiddenRibbonItems.Remove(itemId);
                            this.UpdateItemModelVisibility(itemId, true);
                        }

                        // Visibility on screen is applied through the "e-hidden" CSS class rather
                        // than by removing the item, so showing it again restores it in place.
                        item.CssClass = hideItems
                            ? AddClass(item.CssClass, "e-hidden")
                            : RemoveClass(item.CssClass, "e-hidden");
                    }
                }

                // RefreshLayout is set after the loop whenever a valid tuple with usable IDs was
                // processed, even if no ID matched a ribbon item.
                RefreshLayout = true;
            }
        }

        /// <summary>
        /// Handles the notification to add file menu items.
        /// </summary>
        /// <param name="args">The menu items and index to add.</param>
        private void HandleAddFileMenuItems(object args)
        {
            if (args == null)
            {
                return;
            }

            // Payload is a Tuple of menu items and an insert index. This handler does not need the
            // ribbon to exist, since it edits only the file-menu list.
            if (args is Tuple<List<MenuItem>, int> addMenuItemsArgs)
            {
                var menuItems = addMenuItemsArgs.Item1;
                var index = addMenuItemsArgs.Item2;

                if (menuItems == null || menuItems.Count == 0)
                {
                    return;
                }

                // The list is created on first use, so items can be added before any file menu was
                // built.
                if (this.fileMenuItems == null)
                {
                    this.fileMenuItems = new List<MenuItem>();
                }

                // Indexes from 0 to Count insert in place, with Count appending at the end.
                // Anything outside that range appends too. For example, with 3 items, index 3 or 7
                // both append and index 1 inserts before the second item.
                if (index < 0 || index > this.fileMenuItems.Count)
                {
                    this.fileMenuItems.AddRange(menuItems);
                }
                else
                {
                    this.fileMenuItems.InsertRange(index, menuItems);
                }
            }
        }

        /// <summary>
        /// Handles the notification to hide file menu items.
        /// </summary>
        /// <param name="args">The menu items texts to hide and hide flag.</param>
        private void HandleHideFileMenuItems(object args)
        {
            // Hiding needs an existing file-menu list. If none was built or added, the request is
            // dropped.
            if (args == null || this.fileMenuItems == null)
            {
                return;
            }

            if (args is Tuple<List<string>, bool> hideMenuItemsArgs)
            {
                var texts = hideMenuItemsArgs.Item1;

                if (texts == null || texts.Count == 0)
                {
                    return;
                }

                var hideItems = hideMenuItemsArgs.Item2;
                // true hides the matched entries and false shows them. The walk covers nested
                // submenus too.
                UpdateFileMenuItemsRecursive(this.fileMenuItems, texts, hideItems, true);
            }
        }

        /// <summary>
        /// Handles the notification to enable file menu items.
        /// </summary>
        /// <param name="args">The menu items texts to enable and enable flag.</param>
        private void HandleEnableFileMenuItems(object args)
        {
            if (args == null || this.fileMenuItems == null)
            {
                return;
            }

            if (args is Tuple<List<string>, bool> enableMenuItemsArgs)
            {
                var texts = enableMenuItemsArgs.Item1;

                if (texts == null || texts.Count == 0)
                {
                    return;
                }

                var enableItems = enableMenuItemsArgs.Item2;
                // The flag is passed as the enabled value, and the helper writes its inverse into
                // Disabled.
                UpdateFileMenuItemsRecursive(this.fileMenuItems, texts, enableItems, false);
            }
        }

        #endregion // #region Ribbon Event Handlers

        #region Helper Methods

        /// <summary>
        /// Updates the tab model visibility in the controller.
        /// </summary>
        /// <param name="tabId">The tab ID.</param>
        /// <param name="isVisible">Whether the tab should be visible.</param>
        private void UpdateTabModelVisibility(string tabId, bool isVisible)
        {
            // Without the controller there is no model to update, and the live ribbon is not
            // touched here.
            if (_ribbonCustomizationController == null || string.IsNullOrEmpty(tabId))
            {
                return;
            }

            var tab = _ribbonCustomizationController.GetTabById(tabId);
            // The model changes, and the tab is marked as manually changed, only when visibility
            // actually differs. Repeated requests for the same state leave the manual-change
            // record alone.
            if (tab != null && tab.IsVisible != isVisible)
            {
                tab.IsVisible = isVisible;
                _ribbonCustomizationController.MarkTabAsManuallyChanged(tabId);
            }
        }

        /// <summary>
        /// Updates the item visibility model in the controller.
        /// </summary>
        /// <param name="itemId">The item ID.</param>
        /// <param name="isVisible">Whether the item should be visible.</param>
        private void UpdateItemModelVisibility(string itemId, bool isVisible)
        {
            // Only the controller's model is updated. The visible state of the item is applied by
            // the caller.
            if (_ribbonCustomizationController != null)
            {
                _ribbonCustomizationController.UpdateItemVisibility(itemId, isVisible);
            }
        }

        /// <summary>
        /// Retrieves the tab ID associated with the specified tab name.
        /// </summary>
        /// <param name="tabName">The display name or identifier of the tab.</param>
        /// <returns>The ID of the matching <see cref="RibbonTab"/>, or <c>null</c> if not found.</returns>
        /// <remarks>
        /// This method searches both the <see cref="RibbonTab.HeaderText"/> and the <see cref="RibbonTab.ID"/> properties for a match.
        /// If no tab matches the provided name, the method returns <c>null</c>.
        /// </remarks>
        private string GetTabIDFromName(string tabName)
        {
            // Returns null when the ribbon has not rendered, so callers can fall back to other
            // lookups.
            var tabs = ribbonRef?.Tabs;
            if (tabs == null || string.IsNullOrWhiteSpace(tabName))
            {
                return null;
            }

            // Check by HeaderText first
            var tabByHeaderText = tabs.FirstOrDefault(t => string.Equals(t.HeaderText, tabName, StringComparison.OrdinalIgnoreCase));
            // Header text wins over ID. If one tab's header is "Data" and another tab's ID is
            // "data", the request "data" returns the first tab's ID.
            if (tabByHeaderText != null)
            {
                return tabByHeaderText.ID;
            }

            // Check by ID as fallback
            var tabByID = tabs.FirstOrDefault(t => string.Equals(t.ID, tabName, StringComparison.OrdinalIgnoreCase));
            return tabByID?.ID; // No match found
        }

        /// <summary>
        /// Toggles the visibility of a ribbon tab by hiding or showing it based on the specified flag.
        /// </summary>
        /// <param name="tabID">The identifier of the ribbon tab to be toggled.</param>
        /// <param name="hide">A boolean value indicating whether to hide the tab (true) or show it (false).</param>
        /// <returns>A task that represents the asynchronous hide or show operation.</returns>
        private async Task ToggleTabVisibilityAsync(string tabID, bool hide)
        {
            if (ribbonRef == null)
            {
                return;
            }

            // Both branches await with ConfigureAwait(false), so the remainder of this method does
            // not resume on the captured context.
            if (hide)
            {
                await ribbonRef.HideTabAsync(tabID).ConfigureAwait(false);
            }
            else
            {
                await ribbonRef.ShowTabAsync(tabID).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Recursively updates the disabled or hide state of menu items based on the provided texts.
        /// </summary>
        /// <param name="items">The collection of menu items to update.</param>
        /// <param name="texts">The texts of the menu items to modify.</param>
        /// <param name="value">The state value to set (enabled/disabled or visible/hidden).</param>
        /// <param name="isHideOperation">True if hiding; false if enabling/disabling.</param>
        private static void UpdateFileMenuItemsRecursive(List<MenuItem> items, List<string> texts, bool value, bool isHideOperation)
        {
            // Matching ignores case, and the set is rebuilt at each nesting level from the same
            // text list.
            var textSet = new HashSet<string>(texts, StringComparer.OrdinalIgnoreCase);
            foreach (var item in items)
            {
                if (item != null)
                {
                    // An entry matches when either its Text or its Id is in the set. A request can
                    // therefore name an entry by its caption or by its ID.
                    if ((!string.IsNullOrEmpty(item.Text) && textSet.Contains(item.Text))
                        || (!string.IsNullOrEmpty(item.Id) && textSet.Contains(item.Id)))
                    {
                        // Hiding stores the flag directly. Enabling stores its inverse, so
                        // enable=true clears Disabled.
                        if (isHideOperation)
                        {
                            item.Hidden = value;
                        }
                        else
                        {
                            item.Disabled = !value;
                        }
                    }

                    // Submenus are searched even when the parent did not match, so a nested entry
                    // can be changed without naming its parent.
                    if (item.Items != null && item.Items.Count > 0)
                    {
                        UpdateFileMenuItemsRecursive(item.Items, texts, value, isHideOperation);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the ID associated with a ribbon item (IsRibbonItem = true) or a ribbon item container (IsRibbonItem = false) by its flattened index.
        /// </summary>
        /// <param name="flatIndex">The flattened index of the item.</param>
        /// <param name="idType">The type of ID requested ("item" or "container").</param>
        /// <returns>The corresponding ID, or null if not found.</returns>
        private static string FindItemOrContainerIdByFlatIndex(RibbonTab tab, int flatIndex, string idType)
        {
            // Items are counted in group order, then collection order, from zero. A null tab or
            // negative index gives null.
            if (tab == null || flatIndex < 0)
            {
                return null;
            }

            var groups = tab.Groups;
            int currentFlatIndex = 0;

            // Example: collections with 2, 0 and 4 items and a flat index of 3. The first
            // collection covers indexes 0 and 1, the empty one is skipped, and 3 falls in the
            // third collection at its position 1.
            foreach (var group in groups)
            {
                foreach (var collection in group.Collections)
                {
                    // Collections with null or empty item lists add nothing to the count, so they
                    // can never be returned.
                    int itemCount = collection.Items?.Count ?? 0;
                    if (itemCount == 0)
                    {
                        continue;
                    }

                    // The index belongs to this collection when it is below the running total plus
                    // this collection's count.
                    if (flatIndex < currentFlatIndex + itemCount)
                    {
                        // "item" is compared case-insensitively and returns the item's ID at the
                        // local offset. Any other idType returns the collection's ID.
                        return idType.Equals("item", StringComparison.OrdinalIgnoreCase)
                            ? collection.Items[flatIndex - currentFlatIndex]?.ID
                            : collection.ID;
                    }

                    currentFlatIndex += itemCount;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the ID of the group that contains the item at the given flat item index.
        /// The flat index is 0-based across all groups and their collections, in order.
        /// </summary>
        /// <param name="tab">The ribbon tab to search.</param>
        /// <param name="flatIndex">Zero-based flattened index of the item.</param>
        /// <returns>The group ID if found; otherwise, null.</returns>
        private static string FindGroupIdByFlatItemIndex(RibbonTab tab, int flatIndex)
        {
            // Same flat numbering as the item lookup, but counted a whole group at a time.
            if (tab == null || flatIndex < 0)
            {
                return null;
            }

            var groups = tab.Groups;
            int currentFlatIndex = 0;

            // Each group's size is the sum of its collections' items. Example: groups of 3 and 5
            // items, where index 4 lands in the second group because 4 is below 3 + 5.
            foreach (var group in groups)
            {
                int groupItemCount = 0;
                foreach (var collection in group.Collections)
                {
                    groupItemCount += collection.Items?.Count ?? 0;
                }

                // A group with no items spans zero indexes and is never selected, so an index at
                // its position resolves to the next non-empty group.
                if (flatIndex < currentFlatIndex + groupItemCount)
                {
                    return group.ID;
                }

                // An index at or beyond the total item count falls through every group and returns
                // null.
                currentFlatIndex += groupItemCount;
            }

            return null;
        }

        /// <summary>
        /// Adds a CSS class to the existing class string if not already present.
        /// </summary>
        /// <param name="existing">The existing CSS class string.</param>
        /// <param name="classToAdd">The class to add.</param>
        /// <returns>The updated CSS class string.</returns>
        private static string AddClass(string existing, string classToAdd)
        {
            // With nothing to add, the existing string is returned unchanged, with null normalized
            // to empty.
            if (string.IsNullOrEmpty(classToAdd))
            {
                return existing ?? string.Empty;
            }
            // Using a set means the class is never duplicated, and repeated or differently-cased
            // copies already present collapse to one. Null becomes "e-hidden" alone.
            var set = GetClassSet(existing);
            set.Add(classToAdd);
            return string.Join(" ", set);
        }

        /// <summary>
        /// Removes a CSS class from the existing class string if present.
        /// </summary>
        /// <param name="existing">The existing CSS class string.</param>
        /// <param name="classToRemove">The class to remove.</param>
        /// <returns>The updated CSS class string.</returns>
        private static string RemoveClass(string existing, string classToRemove)
        {
            // Nothing to remove from an empty string, so empty or null comes back as empty.
            if (string.IsNullOrEmpty(existing) || string.IsNullOrEmpty(classToRemove))
            {
                return existing ?? string.Empty;
            }
            var set = GetClassSet(existing);
            set.Remove(classToRemove);
            return string.Join(" ", set);
        }

        /// <summary>
        /// Gets a HashSet of CSS classes from the given string.
        /// </summary>
        /// <param name="existing">The CSS class string.</param>
        /// <returns>A HashSet containing the CSS classes.</returns>
        private static HashSet<string> GetClassSet(string existing)
        {
            // Splitting drops empty entries from runs of spaces. The case-insensitive set makes
            // "E-Hidden" and "e-hidden" the same class, so either spelling is removed by
            // RemoveClass.
            return new HashSet<string>((existing ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #endregion
    }
}

/*
 * Drives the spreadsheet ribbon's state and commands from the parent spreadsheet held in _parent.
 * Setup methods build the localized tooltips and the border menu. Created applies the first
 * enabled states and then announces "RibbonCreated" through the parent's event aggregator.
 * Clipboard, selection and protection messages arrive as strings or ranges, become SetItemEnabled
 * calls, and end with a rerender queued through InvokeAsync. Menu clicks are dispatched by
 * comparing the item's display text with localized strings, so file, save-as, calculation, merge,
 * sort and filter commands all need that text to match exactly, while IsExpanded and
 * IsRibbonToggled track whether the ribbon content is open.
 */
#nullable enable
namespace Syncfusion.Blazor.Spreadsheet
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Syncfusion.Blazor.Buttons;
    using Syncfusion.Blazor.Buttons.ButtonInternalClasses;
    using Syncfusion.Blazor.DropDowns;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.Blazor.Lists;
    using Syncfusion.Blazor.Navigations;
    using Syncfusion.Blazor.Popups;
    using Syncfusion.Blazor.Ribbon;
    using Syncfusion.Blazor.SplitButtons;
    using Syncfusion.Blazor.Spreadsheet.Internal;
    using Syncfusion.XlsIO;
    using global::Syncfusion.Blazor.Core;

    /// <summary>
    /// Represents the Ribbon UI component in the Spreadsheet control.
    /// Displays the standard Excel-style ribbon with tabs, groups, and commands.
    /// </summary>
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        /// <summary>
        /// Initializes the tooltip settings.
        /// </summary>
        private void InitializeTooltipSettings()
        {
            // Each title is read from the parent's localizer at the moment this runs, so tooltips
            // keep the culture active then; HandleTooltipShowHide later changes only their
            // CssClass, never their titles.
            this.undoTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Undo) };
            this.redoTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Redo) };
            this.cutTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Cut) };
            this.copyTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Copy) };
            this.pasteTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Paste) };
            this.fontFamilyTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Font) };
            this.fontSizeTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.FontSize) };
            this.boldTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Bold) };
            this.italicTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Italic) };
            this.underlineTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Underline) };
            this.strikethroughTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Strikethrough) };
            this.fontColorTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.FontColor) };
            this.fillColorTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.BackgroundColor) };
            this.mergeCellTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCell) };
            this.borderTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Borders) };
            this.horizontalAlignTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.HorizontalAlignment) };
            this.verticalAlignTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.VerticalAlignment) };
            this.wrapTextTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.WrapText) };
            this.findandReplace = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.FindAndReplaceTooltip) };
            this.clearTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Clear) };
            // Sort and filter share one button, so its tooltip joins the localized Sort and Filter
            // texts with " & " between them.
            this.sortFilterTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Sort) + " & " + this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Filter) };
            this.conditionalFormatTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.ConditionalFormatting) };
            this.hyperlinkTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Link) };
            this.insertPictureTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Image) };
            this.chartTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Chart) };
            this.insertFunctionTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertFunction) };
            this.calculationOptionsTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.CalculationOption) };
            this.calculateSheetTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.CalculateSheet) };
            this.calculateWorkbookTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Calculatebook) };
            this.nameManagerTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.NameManager) };
            this.numberFormatTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.NumberFormat) };
            this.dataValidationTooltip = new RibbonTooltipSettings { Title = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidation) };
        }

        /// <summary>
        /// Initializes the BorderOption.
        /// </summary>
        private void InitializeBorderOptions()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            this.borderMenuItems = new List<MenuItem>
            {
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.RightBorder), IconCss="e-icons e-right-borders", Id="RightBorder" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.BottomBorder), IconCss="e-icons e-bottom-borders", Id="BottomBorder" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.TopBorder), IconCss="e-icons e-top-borders", Id="TopBorder" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.LeftBorder), IconCss="e-icons e-left-borders", Id="LeftBorder" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.NoBorder), IconCss="e-icons e-no-borders", Id="NoBorder" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.AllBorders), IconCss = "e-icons e-all-borders", Id="AllBorders" },
                new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.OutsideBorders), IconCss = "e-icons e-outside-borders", Id="OutsideBorders" },
                new MenuItem{ Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.InsideBorders), IconCss="e-icons e-inside-borders", Id="InsideBorders" },
                new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.HorizontalBorders), IconCss = "e-icons e-horizontal-borders", Id = "HorizontalBorders" },
                new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.VerticalBorders), IconCss = "e-icons e-vertical-borders", Id = "VerticalBorders" },
                new MenuItem{ Separator = true },
                new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.BorderColor), Items = new List<MenuItem>{ new MenuItem { Id = "borderColorPicker", Text=""} } },
                new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.BorderStyle), Items = new List<MenuItem>
                {
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Thin), Id = "LineStyleThin" },
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Medium), Id = "LineStyleMedium" },
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Thick), Id = "LineStyleThick" },
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Dotted), Id = "LineStyleDotted" },
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Dashed), Id = "LineStyleDashed" },
                    new MenuItem { Text = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Double), Id = "LineStyleDouble" }
                }
                }
            };
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Gets the CSS class for the ribbon container based on expanded state.
        /// </summary>
        private string GetRibbonContainerClass()
        {
            // Both states keep the base class e-spreadsheet-ribbon, and only the expanded state
            // adds e-expanded.
            if (!this.IsExpanded)
            {
                return "e-spreadsheet-ribbon";
            }

            return "e-spreadsheet-ribbon e-expanded";
        }


        /// <summary>
        /// Cancels every ribbon expand request while IsExpanded is false, so the ribbon's own
        /// expand gesture cannot open the content. Here, ExpandCollapseRibbonContent and
        /// TabSelected are what set IsExpanded to true.
        /// </summary>
        private void RibbonExpanding(ExpandEventArgs args)
        {
            if (!this.IsExpanded)
            {
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the Created event of ribbon tabs.
        /// </summary>
        private void Created()
        {
            // Nothing runs when _parent is missing, so no states are applied and RibbonCreated is
            // never sent. General disabled and undo/redo states are set first, and
            // protection-specific states are set only when the sheet is protected. The
            // notification goes out last, so subscribers see a ribbon whose states are already in
            // place.
            if (this._parent is not null)
            {
                this.UpdateAllRibbonButtonDisabledStates();
                this.UpdateUndoRedoButtonStates();
                if (this.IsSheetProtected)
                {
                    this.UpdateRibbonButtonStates();
                }

                this._parent.EventAggregator.Notify("RibbonCreated", null);
            }
        }

        /// <summary>
        /// Gets the ribbon expand/collapse tooltip title or aria-label.
        /// </summary>
        private string GetTitleAndAriaLabel()
        {
            // The label names the action a click will take: the collapse text while expanded and
            // the expand text while collapsed.
            return this._parent.Localizer.GetText(this.IsExpanded ? SpreadsheetLocaleKeys.CollapseRibbonTab : SpreadsheetLocaleKeys.ExpandRibbonTab);
        }

        /// <summary>
        /// Handles the onclicking event of the expand-collapse button.
        /// </summary>
        private void ExpandCollapseRibbonContent()
        {
            // IsRibbonToggled is set to true on every click and is not cleared by this method.
            this.IsExpanded = !this.IsExpanded;
            this.IsRibbonToggled = true;
        }
        #region Ribbon Events and State

        internal void TogglePaste(string action)
        {
            // Paste is enabled only for Copy, Cut or CopyPaste, compared case-insensitively;
            // CutPaste, Escape and any other action disable it. For example, "cut" enables the
            // paste button, while "CutPaste" disables it and is stored as ClipboardState.
            var canEnable = !string.Equals(action, "CutPaste", System.StringComparison.OrdinalIgnoreCase) && (string.Equals(action, "Copy", System.StringComparison.OrdinalIgnoreCase) || string.Equals(action, "Cut", System.StringComparison.OrdinalIgnoreCase) || string.Equals(action, "CopyPaste", System.StringComparison.OrdinalIgnoreCase));
            this.isPasteDisabled = action == "Escape" || !canEnable;
            this.SetItemEnabled("pastebutton", canEnable);
            // ClipboardState is written only when paste is disabled, so enabling actions leave the
            // previous state in place.
            if (!canEnable)
            {
                this._parent.ClipboardState = action;
            }
        }

        /// <summary>
        /// Receives a clipboard mode string, or null to ask only for a rerender. Modes are
        /// normalized before TogglePaste: EnableImagePaste becomes CopyPaste, DisableImagePaste
        /// becomes CutPaste, and Cut and Copy both become Copy. Other strings pass through
        /// unchanged.
        /// </summary>
        private void ModifyClipboardState(object? args)
        {
            if (args == null)
            {
                this.InvokeAsync(this.StateHasChanged);
                return;
            }

            // The cast throws InvalidCastException if a non-null payload that is not a string
            // arrives.
            string mode = (string)args;
            if (mode == "EnableImagePaste")
            {
                mode = "CopyPaste";
            }
            else if (mode == "DisableImagePaste" || mode == "CutPaste")
            {
                mode = "CutPaste";
            }
            else if (mode == "Cut" || mode == "Copy")
            {
                mode = "Copy";
            }

            // TogglePaste runs for every mode, including DisableItems and EnableItems. These are
            // not in its enabling list, so they disable paste and become the stored
            // ClipboardState.
            this.TogglePaste(mode);

            if (mode == "DisableItems" || mode == "EnableItems")
            {
                // Bulk toggling happens only while the sheet is unprotected; on a protected sheet
                // only the paste change above and the rerender take place.
                if (!this.IsSheetProtected)
                {
                    var buttonsToToggle = new List<string>
                    {
                        "cutbutton", "copybutton", "fontFamilybutton", "fontSizebutton",
                        "boldbutton", "italicbutton", "underlinebutton", "strikethroughbutton", "fontcolor", "colorpicker",
                        "mergecellbutton", "borderpicker", "horizontalAlignmentGroup", "verticalAlignmentGroup",
                        "wraptextbutton", "clearbutton", "Sortbutton", "linkbutton", "imagebutton", "calculationoption",
                        "calculatesheet", "calculateworkbook", "insertfunction", "namemanager", "protectSheetButton", "protectWorkbookButton"
                    };

                    var worksheet = this._parent.ExcelLibrary.GetActiveWorksheet();
                    var sheet = this._parent.GetActiveSheet();
                    // The active cell address indexes the worksheet to learn whether that cell
                    // lies in a merged area.
                    var isActiveCellMerged = worksheet[sheet.ActiveCell].IsMerged;
                    var enableCondition = mode == "EnableItems";
                    // When enabling with a single unmerged cell selected, the merge button is
                    // taken out of the list and keeps its current state. For example, with an
                    // unmerged A1 selected, merge stays disabled if it was disabled before.
                    if (enableCondition && !isActiveCellMerged && SpreadsheetUtils.IsSingleCell(sheet.SelectedRange))
                    {
                        buttonsToToggle.Remove("mergecellbutton");
                    }

                    foreach (var buttonId in buttonsToToggle)
                    {
                        // In automatic calculation mode, where isCalculationDisable is false, the
                        // calculate sheet and calculate workbook buttons are disabled whatever the
                        // mode. Only in manual mode do they follow EnableItems or DisableItems.
                        if (buttonId == "calculatesheet" || buttonId == "calculateworkbook")
                        {
                            if (!this.isCalculationDisable)
                            {
                                this.SetItemEnabled(buttonId, false);
                                continue;
                            }
                        }

                        if (enableCondition)
                        {
                            this.SetItemEnabled(buttonId, true);
                        }
                        else
                        {
                            this.SetItemEnabled(buttonId, false);
                        }
                    }

                    // Runs after the loop, so the general disabled-state rules are laid on top of
                    // the bulk change.
                    this.UpdateAllRibbonButtonDisabledStates();
                }
            }

            // InvokeAsync queues StateHasChanged on the component's dispatcher, and the returned
            // task is not awaited.
            this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// An item is hidden when its own IsVisible is false or its ItemId is in HiddenRibbonItems.
        /// Because of the Trim, an empty baseCss yields "e-hidden" rather than " e-hidden".
        /// </summary>
        private string GetItemCss(SpreadsheetRibbonItem item, string baseCss)
        {
            if (!item.IsVisible || this.HiddenRibbonItems.Contains(item.ItemId))
            {
                return (baseCss + " e-hidden").Trim();
            }
            return baseCss;
        }

        /// <summary>
        /// Splits the selection text on spaces and disables merge as soon as any part is a single
        /// cell; for "A1:B2 C3", the C3 part disables it. Otherwise merge is enabled only when
        /// AllowMerge is set and the sheet is unprotected, and if neither branch applies the button
        /// keeps its state. A null or blank range yields no parts, so it counts as not single-cell.
        /// </summary>
        private void ModifyMergeIconState(object currentRange)
        {
            var range = currentRange?.ToString() ?? string.Empty;
            var ranges = range.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var isSingleCell = false;

            foreach (var selectedRange in ranges)
            {
                isSingleCell = SpreadsheetUtils.IsSingleCell(selectedRange);
                if (isSingleCell)
                {
                    break;
                }
            }

            if (isSingleCell)
            {
                this.SetItemEnabled("mergecellbutton", false);
            }
            else if (this._parent.AllowMerge && !this.IsSheetProtected)
            {
                this.SetItemEnabled("mergecellbutton", true);
            }

            this.InvokeAsync(this.StateHasChanged);
        }

        private async Task HandleFilemenuSelection(FileMenuItemSelectEventArgs args)
        {
            // The file menu is dispatched purely on the clicked item's display text.
            await this.UpdateContent(args.Item.Text).ConfigureAwait(false);
        }

        private async Task UpdateContent(string text)
        {
            // Each branch compares the text exactly against a localized or fixed string, and text
            // that matches no branch does nothing.
            if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Link))
            {
                this._parent.EventAggregator.Notify("HyperlinkDialogOpen", true);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Image))
            {
                // If TriggerActionBegin returns false, the insert stops before the browser call.
                // Otherwise the browser-side imageInsert is awaited, and only then is InsertImage
                // reported complete.
                if (!this._parent.TriggerActionBegin("InsertImage"))
                {
                    return;
                }

                await this._parent.InvokeMethod("sfBlazor.Spreadsheet.imageInsert", this._parent.DataId).ConfigureAwait(false);
                this._parent.TriggerActionComplete("InsertImage");
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Open))
            {
                // Opening is handed entirely to the browser-side openWorkbook function for this
                // spreadsheet's DataId.
                await this._parent.InvokeMethod("sfBlazor.Spreadsheet.openWorkbook", this._parent.DataId).ConfigureAwait(false);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.New))
            {
                // New only raises ShowValidationDialog with the pair (true, menu text); nothing in
                // the workbook changes here.
                this._parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, text));
            }
            else if (text == "Microsoft Excel")
            {
                // Both Excel formats and PDF are matched on fixed, unlocalized text, while CSV is
                // matched on its localized label.
                await this.HandleSaveAsFormat(SaveType.Xlsx).ConfigureAwait(false);
            }
            else if (text == "Microsoft Excel 97-2003")
            {
                await this.HandleSaveAsFormat(SaveType.Xls).ConfigureAwait(false);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.CommaSeparatedValues))
            {
                await this.HandleSaveAsFormat(SaveType.Csv).ConfigureAwait(false);
            }
            else if (text == "PDF Document")
            {
                await this.HandleSaveAsFormat(SaveType.Pdf).ConfigureAwait(false);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.CalculateSheet))
            {
                // Only the active worksheet is recalculated, and then ContentStateChange is raised
                // with that sheet's name.
                this._parent.ExcelLibrary.GetActiveWorksheet().Calculate();
                this._parent.EventAggregator.Notify("ContentStateChange", this._parent.GetActiveSheet().Name);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Calculatebook))
            {
                // Every worksheet in the workbook is recalculated, but the notification still
                // carries only the active sheet's name.
                foreach (IWorksheet sheet in this._parent.WorkBook.Worksheets)
                {
                    sheet.Calculate();
                }

                this._parent.EventAggregator.Notify("ContentStateChange", this._parent.GetActiveSheet().Name);
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertFunction))
            {
                this._parent.EventAggregator.Notify("InsertFunctionDialog", "OpenInsertfunctionDialog");
            }
            else if (text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCell))
            {
                var currentRange = this._parent.GetActiveSheet().SelectedRange;
                // For a multi-range selection, only the first space-separated range decides
                // between merging and unmerging; for "A1:B2 D1:E2", only A1:B2 is checked.
                var rangeToCheck = SpreadsheetUtils.IsMultiRange(currentRange) ? currentRange.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0] : currentRange;
                // A range that already holds merged cells is unmerged. Otherwise the merge either
                // shows a dialog first, when ShouldShowMergeDialog asks for one, or runs directly.
                if (this._parent.MergeCellController.RangeContainsMergedCells(rangeToCheck))
                {
                    await this._parent.MergeCellController.UpdateMergeCell(this._parent.Localizer.GetText(SpreadsheetLocaleKeys.UnMergeCells), null).ConfigureAwait(false);
                }
                else
                {
                    if (this._parent.MergeCellController.ShouldShowMergeDialog(rangeToCheck))
                    {
                        this._parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, this._parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter)));
                    }
                    else
                    {
                        await this._parent.MergeCellController.UpdateMergeCell(this._parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells), null).ConfigureAwait(false);
                    }
                }
            }
        }

        private async Task HandleSaveAsFormat(SaveType saveType)
        {
            // The request starts with file name Sample, portrait orientation and no
            // fit-to-one-page, and the BeforeSave handler may change or cancel any of these.
            BeforeSaveEventArgs args = new BeforeSaveEventArgs
            {
                FileName = "Sample",
                Cancel = false,
                SaveType = saveType,
                PdfLayoutSettings = new PdfLayoutSettings
                {
                    FitSheetOnOnePage = false,
                    Orientation = PdfPageOrientation.Portrait
                }
            };

            // The callback is awaited, so any changes it makes to args are in place before the
            // cancel check.
            await this._parent.BeforeSave.InvokeAsync(args).ConfigureAwait(false);
            if (!args.Cancel)
            {
                // Name, type and layout come from the handler's args rather than the parameter, so
                // a handler can switch the format. Cancelling skips the dialog and leaves the
                // earlier saveAsFileName and selectedSaveType untouched.
                this.saveAsFileName = args.FileName;
                this.selectedSaveType = args.SaveType;
                this._parent.PopupController.LayoutSettings = args.PdfLayoutSettings;
                this._parent.EventAggregator.Notify("ShowSaveAsDialog", new Tuple<string, SaveType>(this.saveAsFileName, this.selectedSaveType));
            }
        }

        /// <summary>
        /// Gets the selected border line style based on the menu item ID.
        /// </summary>
        /// <param name="styleId">The menu item ID (LineStyleThin, LineStyleMedium, etc.)</param>
        /// <returns>The corresponding Excel line style</returns>
        private static ExcelLineStyle GetSelectedLine(string styleId)
        {
            // Any Id not listed here falls back to Thin.
            return styleId switch
            {
                "LineStyleThin" => ExcelLineStyle.Thin,
                "LineStyleMedium" => ExcelLineStyle.Medium,
                "LineStyleThick" => ExcelLineStyle.Thick,
                "LineStyleDotted" => ExcelLineStyle.Dotted,
                "LineStyleDashed" => ExcelLineStyle.Dashed,
                "LineStyleDouble" => ExcelLineStyle.Double,
                _ => ExcelLineStyle.Thin
            };
        }
        private async void UpdateCalculationOption(MenuEventArgs args)
        {
            var activeSheet = this._parent.ExcelLibrary.GetActiveWorksheet();
            // Only the item whose text equals the localized Manual string selects manual mode, and
            // any other item switches to automatic. The stored flag also decides how
            // ModifyClipboardState treats the calculate buttons.
            this.isCalculationDisable = args.Item.Text == this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Manual);
            if (this.isCalculationDisable)
            {
                // Sheet calculations are switched on the active worksheet only, while the
                // calculation mode is set for the whole workbook.
                activeSheet.DisableSheetCalculations();
                this._parent.WorkBook.CalculationOptions.CalculationMode = ExcelCalculationMode.Manual;
            }
            else
            {
                activeSheet.EnableSheetCalculations();
                // Returning to automatic also raises ContentRefresh, which the manual branch never
                // does.
                this._parent.EventAggregator.Notify("ContentRefresh", null);
                this._parent.WorkBook.CalculationOptions.CalculationMode = ExcelCalculationMode.Automatic;
            }

            // Runs after both branches so the calculate buttons match the new mode.
            this.UpdateCalculationButtonStates();
        }

        private async Task UpdateSortAndFilter(MenuEventArgs args)
        {
            string ascending = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Ascending);
            string descending = this._parent.Localizer.GetText(SpreadsheetLocaleKeys.Descending);

            // Ascending and Descending are recognized by their localized text, and every other
            // item text is passed unchanged to the filter module's FilterUIHandler.
            if (args.Item.Text == ascending || args.Item.Text == descending)
            {
                SortDirection direction = args.Item.Text == ascending ? SortDirection.Ascending : SortDirection.Descending;
                await this._parent.SortController.ApplySorting(direction).ConfigureAwait(false);
            }
            else
            {
                await this.HandleFilterOperation(args).ConfigureAwait(false);
            }
        }

        private async Task HandleFilterOperation(MenuEventArgs args)
        {
            await this._parent.FilterModule.FilterUIHandler(args.Item.Text).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates the sort and filter items state based on sheet protection and filtering status.
        /// </summary>
        /// <param name="args">The DropDownPopupOpenEventArgs containing the event data.</param>
        private void UpdateFilterItemsState(DropDownPopupOpenEventArgs args)
        {
            // Item positions are fixed: indices 0 and 1 follow sort permission, indices 3 to 5
            // follow filter permission, and 4 and 5 also need an existing filter. Index 2 is never
            // touched, and the popup must list at least six items.
            var activeSheet = this._parent.ExcelLibrary.GetActiveWorksheet();
            var items = args.Items;
            // Protection here is read from the worksheet's IsPasswordProtected flag rather than
            // from IsSheetProtected.
            bool isSheetProtected = activeSheet.IsPasswordProtected;
            // Sorting is off when AllowSorting is false, or when the sheet is protected without
            // the Sort permission.
            bool isSortDisabled = !this._parent.AllowSorting || (isSheetProtected && !this.CurrentProtectionSettings.Sort);
            items[0].Disabled = isSortDisabled;
            items[1].Disabled = isSortDisabled;
            if (this._parent.AllowFiltering)
            {
                // With no filtered columns on the active sheet, items 4 and 5 are disabled; when
                // AllowFiltering is false, they keep whatever Disabled value they had.
                var isNotFiltered = this._parent.GetActiveSheet().FilteredColumns.Count <= 0;
                items[4].Disabled = isNotFiltered;
                items[5].Disabled = isNotFiltered;
            }

            // This check runs last, so protection without the Filter permission overrides the
            // filter-status result above.
            if (isSheetProtected && !this.CurrentProtectionSettings.Filter)
            {
                items[3].Disabled = true;
                items[4].Disabled = true;
                items[5].Disabled = true;
            }
        }

        /// <summary>
        /// Handles the event triggered when a tab is selected.
        /// </summary>
        /// <param name="args">The TabSelectedEventArgs containing the event data.</param>
        private void TabSelected(TabSelectedEventArgs args)
        {
            // The selected index is stored in _previousTab on every selection. Picking a tab while
            // collapsed also expands the ribbon and sets IsRibbonToggled, just as the expand
            // button does.
            this._previousTab = args.SelectedIndex;
            if (!this.IsExpanded)
            {
                this.IsRibbonToggled = true;
                this.IsExpanded = true;
            }
        }

        /// <summary>
        /// Opens the name manager dialog.
        /// </summary>
        private void OpenNameManager()
        {
            this._parent.OpenNameManagerDialog();
        }

        /// <summary>
        /// Handles the show/hide tooltip events for ribbon items.
        /// </summary>
        /// <param name="itemID">The ID of the ribbon item.</param>
        /// <param name="isClose">Indicates whether to close the tooltip.</param>
        private async Task HandleTooltipShowHide(string itemID, bool isClose)
        {
            // With isClose false, the item's tooltip gets the e-popup-temp-close class, and with
            // isClose true it is cleared back to an empty string. Null checks skip tooltips that
            // InitializeTooltipSettings has not yet built, and ids not listed do nothing. No await
            // occurs, so the returned task completes synchronously.
            switch (itemID)
            {
                case "fontFamilybutton":
                    if (this.fontFamilyTooltip is not null)
                    {
                        this.fontFamilyTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
                case "fontSizebutton":
                    if (this.fontSizeTooltip is not null)
                    {
                        this.fontSizeTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
                case "calculationoption":
                    if (this.calculationOptionsTooltip is not null)
                    {
                        this.calculationOptionsTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
                case "fontcolor":
                    if (this.fontColorTooltip is not null)
                    {
                        this.fontColorTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    // Besides the tooltip change, the font color case always turns showButton off,
                    // turns the font color picker on and records "FontColor" as the popup, whether
                    // opening or closing.
                    this.showButton = false;
                    this.showFontColorPicker = true;
                    this.popup = "FontColor";
                    break;
                case "colorpicker":
                    if (this.fillColorTooltip is not null)
                    {
                        this.fillColorTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    // The fill color case does the same with the background picker and the popup
                    // name "backgroundColor".
                    this.showButton = false;
                    this.showBackGroundColorPicker = true;
                    this.popup = "backgroundColor";
                    break;
                case "borderpicker":
                    if (this.borderTooltip is not null)
                    {
                        this.borderTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    // The border picker clears popup instead of naming one and changes no picker
                    // flags.
                    this.popup = null;
                    break;
                case "numberFormatbutton":
                    if (this.numberFormatTooltip is not null)
                    {
                        this.numberFormatTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
                case "conditionalFormattingbutton":
                    if (this.conditionalFormatTooltip is not null)
                    {
                        this.conditionalFormatTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
                case "dataValidationbutton":
                    if (this.dataValidationTooltip is not null)
                    {
                        this.dataValidationTooltip.CssClass = isClose ? "" : "e-popup-temp-close";
                    }

                    break;
            }
        }
        #endregion
    }
}

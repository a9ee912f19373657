/*
 * Turns ribbon clicks into calls on the parent spreadsheet's controllers and event aggregator, and
 * keeps the ribbon's toggles, previews and enabled states in step with the active cell and sheet.
 * Menu and button handlers pass the chosen item's Id or localized text to the merge, font-style,
 * number-format, clear, conditional-format, history and protection logic of the parent, and
 * sometimes raise an aggregator notice that opens a dialog instead. The flag
 * _keepBorderDropdownOpen is shared by the border menu's select, mode-switch, open and close
 * handlers, so one dropdown can stay open while line style and colour are chosen.
 * UpdateRibbonStyleButtonState reads the active cell's XlsIO style to set the format toggles and
 * number-format previews. The Update*State methods work out each disabled flag from edit mode,
 * overlays, protection and feature switches, then pass it through SetItemEnabled, where user
 * customisation and the user-disabled list take precedence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Ribbon;
using Microsoft.AspNetCore.Components;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents a ribbon component in a spreadsheet component, used for handling various user interactions.
    /// </summary>
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        /// <summary>
        /// Updates the selected status of the "Merge & Center" dropdown button and toggles the merge cells.
        /// </summary>
        /// <param name="args">The event arguments containing information about the menu item clicked.</param>
        private async Task UpdateMergeCells(MenuEventArgs args)
        {
            // Menu items are told apart by their localized text, so this compares against the
            // current locale's unmerge label and not a fixed string.
            if (args.Item.Text == _parent.Localizer.GetText(SpreadsheetLocaleKeys.UnMergeCells))
            {
                // Unmerging never needs confirmation, so it goes straight to the controller.
                await _parent.MergeCellController.UpdateMergeCell(args.Item.Text, null).ConfigureAwait(false);
            }
            else
            {
                string key = _parent.GetActiveSheet().SelectedRange;
                // When the controller reports that the current selection needs confirmation, the
                // merge is handed to the validation dialog with the chosen item text; otherwise it
                // is applied at once.
                if (_parent.MergeCellController.ShouldShowMergeDialog(key))
                {
                    _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, args.Item.Text));
                }
                else
                {
                    await _parent.MergeCellController.UpdateMergeCell(args.Item.Text, null).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Updates the cellStyle of the selected cell or range based on the chosen option from the font size button.
        /// </summary>
        /// <param name="args">The event arguments containing information about the menu item clicked.</param>
        private void UpdateFontSize(MenuEventArgs args)
        {
            // The second argument tells UpdateFontStyle which attribute the text carries: true for
            // size here, false for family in UpdateFontFamily.
            _parent.FontStyleController.UpdateFontStyle(args.Item.Text, true);
        }

        /// <summary>
        /// Updates the cellStyle of the selected cell or range based on the chosen option from the font family button.
        /// </summary>
        /// <param name="args">The event arguments containing information about the menu item clicked.</param>
        private void UpdateFontFamily(MenuEventArgs args)
        {
            _parent.FontStyleController.UpdateFontStyle(args.Item.Text, false);
        }

        /// <summary>
        /// The background button can reach this handler from a colour-picker event or from a plain
        /// click; ApplyColorChange covers both cases.
        /// </summary>
        private void HandleBackgroundColorChange(object args)
        {
            ApplyColorChange(args, true);
            // The picker popup is toggled shut and hidden only when the background-colour popup is
            // the one recorded as open.
            if (string.Equals(popup, "backgroundColor", StringComparison.Ordinal))
            {
                backgroundColorButtonRef?.Toggle();
                showBackGroundColorPicker = false;
            }
        }
        /// <summary>
        /// Only stores the colour; it is applied later, when a border type is picked in
        /// OnBorderMenuItemSelect.
        /// </summary>
        private void HandleBorderColorChange(ColorPickerEventArgs args)
        {
            BorderColor = args.CurrentValue.Hex;

            showBorderColorPicker = false;
            // Setting the flag makes OnClose cancel the close that picking a colour would
            // otherwise cause, so the border dropdown stays open.
            _keepBorderDropdownOpen = true;
        }
        private void HandleFontColorChange(object args)
        {
            ApplyColorChange(args, false);
            // Closes the font-colour popup only when it is the one recorded as open, the same way
            // the background handler does.
            if (string.Equals(popup, "FontColor", StringComparison.Ordinal))
            {
                fontColorButtonRef?.Toggle();
                showFontColorPicker = false;
            }
        }
        /// <summary>
        /// Applies the background or font colour to the selection and rolls the stored colours back
        /// if the controller refuses the change.
        /// </summary>
        private void ApplyColorChange(object args, bool isBackground)
        {
            var colorArgs = args as ColorPickerEventArgs;
            // When args is not ColorPickerEventArgs, for example a click on the button face, no
            // new colour is read and the colour already stored is reapplied.
            bool hasArgs = colorArgs != null;
            // Both colour fields are saved before the update so that either one can be restored
            // after a failure.
            var backup = backgroundColor;
            var fontBackup = fontColor;

            if (hasArgs && colorArgs != null)
            {
                var hex = colorArgs.CurrentValue.Hex;
                if (isBackground)
                {
                    backgroundColor = hex;
                }
                else
                {
                    fontColor = hex;
                }
            }

            var colorToApply = isBackground ? backgroundColor : fontColor;
            var success = _parent.FontStyleController.HandleColorChange(isBackground, colorToApply);
            // On failure both fields go back to their saved values. For example, a background set
            // to a new hex that the controller rejects returns to its earlier value, and the
            // button shows the old colour again.
            if (!success)
            {
                backgroundColor = backup;
                fontColor = fontBackup;
            }
        }

        /// <summary>
        /// Maps a border type Id to the icon classes shown on the border button; an unknown type
        /// leaves the current icon unchanged.
        /// </summary>
        private void UpdateBorderIcon(string borderType)
        {
            BorderIconCss = borderType switch
            {
                "RightBorder" => "e-icons e-right-borders",
                "BottomBorder" => "e-icons e-bottom-borders",
                "LeftBorder" => "e-icons e-left-borders",
                "TopBorder" => "e-icons e-top-borders",
                "AllBorders" => "e-icons e-all-borders",
                "OutsideBorders" => "e-icons e-outside-borders",
                "InsideBorders" => "e-icons e-inside-borders",
                "HorizontalBorders" => "e-icons e-horizontal-borders",
                "VerticalBorders" => "e-icons e-vertical-borders",
                "NoBorder" => "e-icons e-no-borders",
                _ => BorderIconCss
            };
        }

        /// <summary>
        /// Handles the border menu item selection event.
        /// </summary>
        /// <param name="args">The event arguments containing information about the menu item clicked.</param>
        private void OnBorderMenuItemSelect(MenuEventArgs<MenuItem> args)
        {
            // Line-style items only record the style for the next border application. They keep
            // the dropdown open and apply nothing.
            if (args.Item.Id.Contains("LineStyle", StringComparison.OrdinalIgnoreCase))
            {
                SelectedLine = args.Item.Id switch
                {
                    "LineStyleThin" => ExcelLineStyle.Thin,
                    "LineStyleMedium" => ExcelLineStyle.Medium,
                    "LineStyleThick" => ExcelLineStyle.Thick,
                    "LineStyleDotted" => ExcelLineStyle.Dotted,
                    "LineStyleDashed" => ExcelLineStyle.Dashed,
                    "LineStyleDouble" => ExcelLineStyle.Double,
                    _ => SelectedLine
                };
                _keepBorderDropdownOpen = true;
                return;
            }

            // The colour picker item and the "Border Style" and "Border Color" parent entries open
            // sub-content, so they also keep the dropdown open.
            if (args.Item.Id == "borderColorPicker" || args.Item.Text == "Border Style" || args.Item.Text == "Border Color")
            {
                _keepBorderDropdownOpen = true;
                return;
            }

            // Any other item is a border type, and its Id is the value ApplyBorders and
            // UpdateBorderIcon expect, such as "AllBorders".
            var borderType = args.Item.Id;
            // Applies the border type with the line style and colour chosen earlier while the
            // dropdown was held open.
            var success = _parent.FontStyleController.ApplyBorders(borderType, SelectedLine, BorderColor);

            if (!success)
            {
                UpdateBorderIcon(borderType);
            }

            // The flag is cleared before Toggle, so OnClose lets this close go through.
            _keepBorderDropdownOpen = false;
            borderButton?.Toggle();
        }

        /// <summary>
        /// Close requests on the border menu are cancelled while _keepBorderDropdownOpen is set,
        /// which lets several choices be made in one opening.
        /// </summary>
        private void OnClose(BeforeOpenCloseMenuEventArgs args)
        {
            if (_keepBorderDropdownOpen)
            {
                args.Cancel = true;
                return;
            }

            args.Cancel = false;
        }
        /// <summary>
        /// Toggles the visibility of the Color Picker based on the mode.
        /// </summary>
        private void OnModeSwitched(ModeSwitchEventArgs args)
        {
            // The button is shown only in Picker mode; in any other mode it is hidden.
            showButton = (args.Mode == ColorPickerMode.Picker);
        }

        /// <summary>
        /// Keeps the Border dropdown open when the border color mode is switched.
        /// </summary>
        private void OnBorderColorModeSwitched(ModeSwitchEventArgs args)
        {
            _keepBorderDropdownOpen = true;
        }
        /// <summary>
        /// Each opening starts with the flag cleared and the border colour picker rendered, and the
        /// border button's tooltip is hidden while the dropdown is open.
        /// </summary>
        private void BorderDropDownOpened(OpenCloseMenuEventArgs args)
        {
            _keepBorderDropdownOpen = false;
            showBorderColorPicker = true;
            HandleTooltipShowHide("borderpicker", false);
        }
        private void BorderDropDownClosed(OpenCloseMenuEventArgs args)
        {
            // Shows the tooltip again once the dropdown has closed.
            HandleTooltipShowHide("borderpicker", true);
        }

        private void BorderMenuOpened()
        {
            // Opening a submenu holds the parent dropdown open until BorderMenuClosed clears the
            // flag.
            _keepBorderDropdownOpen = true;
        }

        /// <summary>
        /// Initializes the number format dropdown items based on the available formats.
        /// </summary>
        private void InitializeNumberFormatMenu()
        {
            // Each item keeps the unlocalized key as its Id, which SelectNumberFormat maps to an
            // XlsIO format, and shows the localized label as its Text.
            numberFormatMenuItems = new List<MenuItem>();
            foreach (var key in numberFormatItems)
            {
                var label = LocalizeNumberFormatLabel(key);
                numberFormatMenuItems.Add(new MenuItem { Id = key, Text = label });
            }

            // The button starts on the localized "General" label until
            // UpdateRibbonStyleButtonState reads the active cell's format.
            selectedNumberFormat = LocalizeNumberFormatLabel("General");
        }

        /// <summary>
        /// Gets the preview value for a number format item.
        /// </summary>
        /// <param name="label">The display label.</param>
        /// <returns>The preview string.</returns>
        private string GetNumberFormatPreview(string label)
        {
            // Previews are built only in UpdateRibbonStyleButtonState when number formatting is
            // allowed, so before that, or for a label without a preview, an empty string is
            // returned.
            if (numberFormatPreview != null && numberFormatPreview.TryGetValue(label, out string preview))
            {
                return preview;
            }
            return string.Empty;
        }

        /// <summary>
        /// Selects a number format and applies it to the selected cell.
        /// </summary>
        /// <param name="key">The numeric pipe format key.</param>
        private void SelectNumberFormat(string key)
        {
            // The button label is localized from the key, but the XlsIO mapping uses the key
            // itself, so the format applied does not depend on the UI language.
            selectedNumberFormat = LocalizeNumberFormatLabel(key);
            var excelFormat = NumberFormatController.MapLabelToXlsIoFormat(key);
            _parent.NumberFormatController.ApplyNumberFormat(excelFormat);
            // Toggling closes the number-format dropdown after the format is applied.
            numberFormatButtonRef?.Toggle();
        }

        private async Task BorderMenuClosed()
        {
            // Clears the hold set by BorderMenuOpened so the next close of the border dropdown is
            // not cancelled.
            _keepBorderDropdownOpen = false;
        }

        /// <summary>
        /// Called when the border color picker menu is opened.
        /// Enables rendering of the border color picker.
        /// </summary>
        private void OnOpenMenu()
        {
            showBorderColorPicker = true;
        }

        /// <summary>
        /// Handles the close event of the border color picker dropdown.
        /// Sets the flag to false so the color picker is not rendered during subsequent re-renders.
        /// </summary>
        private void OnCloseHandler(BeforeOpenCloseEventArgs args)
        {
            showBorderColorPicker = false;
        }
        /// <summary>
        /// Hides the font colour picker on close so it is not rendered during later re-renders.
        /// </summary>
        private void OnCloseFontColorHandler(BeforeOpenCloseEventArgs args)
        {
            showFontColorPicker = false;
        }
        /// <summary>
        /// Hides the background colour picker on close so it is not rendered during later
        /// re-renders.
        /// </summary>
        private void OnCloseBackGroundColorHandler(BeforeOpenCloseEventArgs args)
        {
            showBackGroundColorPicker = false;
        }
        private void HandleHorizontalAlignment(GroupButtonClickEventArgs args)
        {
            // The clicked group button's Content is passed as the alignment value; true marks
            // horizontal and false marks vertical.
            _parent.FontStyleController.HandleAlignment(args.CurrentItem.Content, true);
        }

        private void HandleVerticalAlignment(GroupButtonClickEventArgs args)
        {
            _parent.FontStyleController.HandleAlignment(args.CurrentItem.Content, false);
        }

        private void ToggleFontStyle(FontStyleAction style)
        {
            _parent.FontStyleController.ToggleFontStyle(style);
        }

        /// <summary>
        /// Synchronizes Ribbon controls (buttons, group buttons, fonts, alignment) with the
        /// current cell's style and computed values. Invoked when content changes or when the
        /// active selection/cell context updates.
        /// </summary>
        /// <param name="args">Event payload (unused).</param>
        /// <seealso cref="UpdateRibbonStyleButtonState"/>
        private void UpdateRibbonStyleButtonState(object args)
        {
            // The XlsIO worksheet supplies the style and values, while the sheet model supplies
            // the active cell address.
            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            var address = _parent.GetActiveSheet().ActiveCell;

            // With no active cell there is nothing to sync, and the ribbon keeps its previous
            // state.
            if (address == null)
            {
                return;
            }

            IStyle cellStyle = worksheet[address].CellStyle;

            // Update the number format label and previews
            if (_parent.AllowNumberFormatting)
            {
                // The cell's XlsIO format string is mapped back to a format key, which is then
                // localized for the button label.
                var range = worksheet[address];
                var label = NumberFormatController.MapXlsioFormatToLabel(range.NumberFormat);
                selectedNumberFormat = LocalizeNumberFormatLabel(label);

                var value2 = range.Value2;
                var cellValue = range.Value;
                var displayText = _parent.ExcelLibrary.GetCellDisplayText(range);
                // For formula cells the calculated value replaces all three preview inputs, so the
                // previews format the result and not the formula text.
                if (range.HasFormula)
                {
                    cellValue = range.CalculatedValue;
                    value2 = cellValue;
                    displayText = cellValue;
                }
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                numberFormatPreview = NumberFormatController.BuildPreviews(value2, cellValue, displayText, culture);
            }

            // The index is the button's position in the three-item vertical group: top is 2,
            // center is 1, and bottom or any other value falls to 0.
            int verticalAlign = cellStyle.VerticalAlignment switch
            {
                ExcelVAlign.VAlignTop => 2,
                ExcelVAlign.VAlignCenter => 1,
                _ => 0
            };

            // Right is 2, center and center-across-selection are both 1, and left, general or any
            // other value is 0.
            int horizontalAlign = cellStyle.HorizontalAlignment switch
            {
                ExcelHAlign.HAlignRight => 2,
                ExcelHAlign.HAlignCenter or ExcelHAlign.HAlignCenterAcrossSelection => 1,
                _ => 0
            };

            // The group item lists can be null before the ribbon has built them, so selection is
            // updated only once both exist.
            if (verticalAlignItems != null && horizontalAlignItems != null)
            {
                UpdateSelectionState(verticalAlignItems, verticalAlign);
                UpdateSelectionState(horizontalAlignItems, horizontalAlign);
            }

            IFont currentFont = cellStyle.Font;
            fontFamily = currentFont.FontName;
            // Math.Round rounds half to even by default, so a size of 10.5 shows as "10" and 11.5
            // as "12"; the invariant culture keeps the digits free of culture-specific formatting.
            fontSize = Math.Round(currentFont.Size).ToString(CultureInfo.InvariantCulture);
            HasStrikethrough = currentFont.Strikethrough;
            HasBoldFormat = currentFont.Bold;
            HasItalicFormat = currentFont.Italic;
            // Only single underline turns the toggle on; double and other underline styles show as
            // not underlined.
            HasUnderline = currentFont.Underline == ExcelUnderline.Single;
            HasWrapText = cellStyle.WrapText;
#pragma warning disable CA2016,BL0005
            // The re-render is queued on the component's dispatcher and not awaited, so this
            // handler can run from aggregator notifications that come from outside the render
            // cycle.
            InvokeAsync(StateHasChanged);
#pragma warning restore CA2016,BL0005
        }

        /// <summary>
        /// Expects exactly three items and an index from 0 to 2. Modulo 3 clears the other two; for
        /// index 2 it clears items 0 and 1, since (2+1)%3 = 0 and (2+2)%3 = 1.
        /// </summary>
        private static void UpdateSelectionState(List<GroupButtonItem> items, int selectedIndex)
        {
            items[selectedIndex].Selected = true;
            items[(selectedIndex + 1) % 3].Selected = false;
            items[(selectedIndex + 2) % 3].Selected = false;
        }

        /// <summary>
        /// Updates the disabled state of "Formats" and "Hyperlinks" items in the Clear menu.
        /// Items are only disabled when an overlay is active or the sheet is protected
        /// and the respective protection setting (FormatCells / InsertHyperlinks) is not enabled.
        /// When the sheet is not protected, these items remain enabled.
        /// Other menu items are unaffected.
        /// </summary>
        /// <param name="args">The event arguments containing the dropdown menu items.</param>
        private void UpdateClearItemsState(DropDownPopupOpenEventArgs args)
        {
            // The name isOverlayActive also covers a protected sheet, so either condition can lead
            // to the items being disabled.
            bool isOverlayActive = _parent.ImageController.IsOverlayActive || IsSheetProtected;
            // Protection settings are read only for a protected sheet. With only an overlay active
            // they stay null, the permission checks below fail, and both items are disabled.
            ProtectionSettings settings = IsSheetProtected ? SpreadsheetProtectionDialog.GetProtectedSettings(_parent) : null;

            foreach (DropDownMenuItem item in args.Items)
            {
                bool isFormatItem = item.Text == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearFormats);
                bool isHyperlinkItem = item.Text == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearHyperlinks);

                if (isFormatItem || isHyperlinkItem)
                {
                    // An item is disabled only when its own permission is missing. For example, a
                    // protected sheet with FormatCells on and InsertHyperlinks off leaves Clear
                    // Formats enabled and Clear Hyperlinks disabled.
                    item.Disabled = isOverlayActive && (
                        (!isFormatItem || settings?.FormatCells != true) &&
                        (!isHyperlinkItem || settings?.InsertHyperlinks != true)
                    );
                }
            }
        }

        private void ClearEvents(MenuEventArgs args)
        {
            ClearOperationType operationType;

            // Like the merge menu, the clear type is chosen by matching the localized item text.
            string itemText = args.Item.Text;
            if (itemText == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearContents))
            {
                operationType = ClearOperationType.ClearContents;
            }
            else if (itemText == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearAll))
            {
                operationType = ClearOperationType.ClearAll;
            }
            else if (itemText == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearHyperlinks))
            {
                operationType = ClearOperationType.ClearHyperlinks;
            }
            else if (itemText == _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearFormats))
            {
                operationType = ClearOperationType.ClearFormats;
            }
            else
            {
                // Text that matches no known label falls back to clearing contents only.
                operationType = ClearOperationType.ClearContents;
            }

            _parent.ClearController.ApplyClear(operationType);
        }

        private async Task OnConditionalFormattingMenuItemSelect(MenuEventArgs<MenuItem> args)
        {
            // Items without an Id, such as group headers, are ignored.
            if (args?.Item?.Id == null)
                return;

            string itemId = args.Item.Id;
            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();

            // The Highlight Cells rules open the conditional-formatting dialog, which receives a
            // display title built from the item Id.
            if (itemId == "GreaterThan" || itemId == "LessThan" || itemId == "Between" || 
                itemId == "EqualTo" || itemId == "TextThatContains" || itemId == "ADateOccurring" || 
                itemId == "DuplicateValues")
            {
                string dialogType = itemId switch
                {
                    "GreaterThan" => "Greater Than",
                    "LessThan" => "Less Than",
                    "Between" => "Between",
                    "EqualTo" => "Equal To",
                    "TextThatContains" => "Text That Contains",
                    "ADateOccurring" => "A Date Occurring",
                    "DuplicateValues" => "Duplicate Values",
                    _ => "Highlight Cells"
                };
                
                // The dropdown is closed before the dialog is awaited.
                conditionalFormatButton?.Toggle();
                await _parent.conditionalFormattingDialogRef.ShowDialog(dialogType).ConfigureAwait(false);
            }
            else if (itemId == "Top10Items" || itemId == "Top10Percent" || itemId == "Bottom10Items" || 
                        itemId == "Bottom10Percent" || itemId == "AboveAverage" || itemId == "BelowAverage")
            {
                string dialogType = itemId switch
                {
                    "Top10Items" => "Top 10 Items",
                    "Top10Percent" => "Top 10 Percent",
                    "Bottom10Items" => "Bottom 10 Items",
                    "Bottom10Percent" => "Bottom 10 Percent",
                    "AboveAverage" => "Above Average",
                    "BelowAverage" => "Below Average",
                    _ => "Top/Bottom"
                };

                conditionalFormatButton?.Toggle();
                await _parent.conditionalFormattingDialogRef.ShowDialog(dialogType).ConfigureAwait(false);
            }
            else if (itemId == "ClearRulesFromSelectedCells")
            {
                conditionalFormatButton?.Toggle();
                var activeSheet = _parent.GetActiveSheet();
                var selectedRange = activeSheet.SelectedRange;
                // A content refresh is raised before the rules are cleared, and an empty selection
                // clears nothing.
                _parent.EventAggregator.Notify("ContentRefresh", null);
                if (!string.IsNullOrEmpty(selectedRange))
                {
                    await _parent.ClearConditionalFormatsAsync(selectedRange).ConfigureAwait(false);
                }
            }
            else if (itemId == "ClearRulesFromEntireSheet")
            {
                conditionalFormatButton?.Toggle();
                // A null range makes ClearConditionalFormatsAsync act on the whole sheet, as this
                // item requires.
                await _parent.ClearConditionalFormatsAsync(null).ConfigureAwait(false);
            }
        }

        private void CFDropDownClosed()
        {
            // Resets the submenu class so the next opening starts with only the base CSS classes.
            _currentconditionalFormatMenuType = "";
            HandleTooltipShowHide("conditionalFormattingbutton", true);
        }

        private void OnconditionalFormatMenuBeforeOpen(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            // Only submenu openings have a parent item. Its Id chooses an extra class for styling
            // the data bar, colour scale or icon set previews.
            if (args.ParentItem != null)
            {
                _currentconditionalFormatMenuType = args.ParentItem.Id switch
                {
                    "DataBars" => "e-databars",
                    "ColorScales" => "e-colorscales",
                    "IconSets" => "e-iconsets",
                    _ => ""
                };
            }
        }

        /// <summary>
        /// For example, after the DataBars submenu opens this returns "e-cf-menu e-menu-wrapper
        /// e-databars"; with no submenu type it returns the base classes alone.
        /// </summary>
        private string GetconditionalFormatMenuCssClass()
        {
            string baseClass = "e-cf-menu e-menu-wrapper";
            return !string.IsNullOrEmpty(_currentconditionalFormatMenuType) 
                ? $"{baseClass} {_currentconditionalFormatMenuType}" 
                : baseClass;
        }

        /// <summary>
        /// Builds a data-bar rule for the current selection and hands it to the parent, which
        /// applies it.
        /// </summary>
        private async Task HandleDataBarClick(string dataBarId)
        {
            conditionalFormatButton?.Toggle();
            var activeSheet = _parent.GetActiveSheet();
            var selectedRange = activeSheet.SelectedRange;
            // The rule type comes from DetermineDataBarType, and the bar colour is set separately
            // from the same Id below.
            var dataBarType = DetermineDataBarType(dataBarId);

            var rule = new ConditionalFormatRule
            {
                ConditionalFormatType = dataBarType,
                Range = selectedRange,
                PrimaryValue = string.Empty,
                Format = new CellFormat()
            };

            // An unrecognised Id uses the same colour as BlueDataBar.
            rule.Format.BackgroundColor = dataBarId switch
            {
                "BlueDataBar" => "#5A8AC6",
                "GreenDataBar" => "#63BE7B",
                "RedDataBar" => "#F8696B",
                "OrangeDataBar" => "#FFB628",
                "LightBlueDataBar" => "#008AEF",
                "PurpleDataBar" => "#D6007B",
                _ => "#5A8AC6"
            };

            await _parent.ConditionalFormatAsync(rule).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a colour-scale rule for the selection. Only the rule type differs between scales,
        /// so no format colour is set here.
        /// </summary>
        private async Task HandleColorScaleClick(string colorScaleId)
        {
            conditionalFormatButton?.Toggle();
            var activeSheet = _parent.GetActiveSheet();
            var selectedRange = activeSheet.SelectedRange;
            var colorScaleType = DetermineColorScaleType(colorScaleId);

            var rule = new ConditionalFormatRule
            {
                ConditionalFormatType = colorScaleType,
                Range = selectedRange,
                PrimaryValue = string.Empty,
                Format = new CellFormat()
            };

            await _parent.ConditionalFormatAsync(rule).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds an icon-set rule for the selection, with the set chosen by the rule type alone.
        /// </summary>
        private async Task HandleIconSetClick(string iconSetId)
        {
            conditionalFormatButton?.Toggle();
            var activeSheet = _parent.GetActiveSheet();
            var selectedRange = activeSheet.SelectedRange;
            var iconSetType = DetermineIconSetType(iconSetId);

            var rule = new ConditionalFormatRule
            {
                ConditionalFormatType = iconSetType,
                Range = selectedRange,
                PrimaryValue = string.Empty,
                Format = new CellFormat()
            };

            await _parent.ConditionalFormatAsync(rule).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the undo operation by adding a <see langword="default"/> command to the redo stack and invoking the undo operation.
        /// </summary>
        /// <param name="args">The arguments for the execution (not used).</param>
        private void ExecuteUndo(object? args = null)
        {
            var manager = _parent.HistoryManagerModule;
            // Does nothing when there is nothing to undo, then refreshes the button states to
            // match the new stack sizes.
            if (manager.UndoStack.Count > 0)
            {
                manager.RedoStack.Push(null); // Adding a dummy command to the redo stack
                manager.Undo(); // Perform the undo operation
                UpdateUndoRedoButtonStates(null);
            }
        }

        /// <summary>
        /// Executes the redo operation by adding a <see langword="default"/> command to the undo stack and invoking the redo operation.
        /// </summary>
        /// <param name="args">The arguments for the execution (not used).</param>
        private void ExecuteRedo(object? args = null)
        {
            var manager = _parent.HistoryManagerModule;
            // Mirrors ExecuteUndo: runs only when the redo stack has entries, then refreshes the
            // buttons.
            if (manager.RedoStack.Count > 0)
            {
                manager.UndoStack.Push(null); // Adding a dummy command to the undo stack
                manager.Redo(); // Perform the redo operation
                UpdateUndoRedoButtonStates(null);
            }
        }

        /// <summary>
        /// Shows the find and replace dialog.
        /// </summary>
        /// <param name="args">The event arguments (not used).</param>
        private async Task ShowFindAndReplaceDialog(object? args = null)
        {
            // Opening the dialog is handed to the parent, which owns it.
            if (_parent != null)
            {
                await _parent.ShowFindAndReplaceDialogAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the ContentStateChange event to update the undo/redo button states.
        /// </summary>
        private void UpdateUndoRedoButtonStates(object? args = null)
        {
            if (_parent != null)
            {
                // Both buttons stay disabled during cell editing, even when history entries exist.
                bool isEdit = _parent.EditController.IsEdit;

                var historyManager = _parent.HistoryManagerModule;
                isUndoDisabled = historyManager.UndoStack.Count == 0 || isEdit;
                isRedoDisabled = historyManager.RedoStack.Count == 0 || isEdit;

                // The final state still passes through SetItemEnabled, so user customisation can
                // override it.
                SetItemEnabled("undoButton", !isUndoDisabled);
                SetItemEnabled("redoButton", !isRedoDisabled);

#pragma warning disable CA2016,BL0005
                InvokeAsync(StateHasChanged);
#pragma warning restore CA2016,BL0005
            }
        }

        /// <summary>
        /// Updates the disabled state of the ribbon item if not disabled by user and absent of user disabled items collection.
        /// </summary>
        /// <param name="itemName">The name of the ribbon item to update.</param>
        /// <param name="isEnabled">Whether to enable or disable the ribbon item.</param>
        private void SetItemEnabled(string itemName, bool isEnabled)
        {
            // An item the user configured, and that has not been changed by hand at runtime, takes
            // its IsEnabled value from the customisation and not from the computed state.
            if (!ManuallyChangedItems.Contains(itemName)
                && _ribbonCustomizationController != null
                && _ribbonCustomizationController.IsItemEnabledByUser(itemName))
            {
                var item = _ribbonCustomizationController.GetItemById(itemName);
                if (item.IsEnabled.HasValue)
                {
                    isEnabled = item.IsEnabled.Value;
                }
            }

            // Items in UserDisabledItems are never touched here, so they keep whatever state the
            // user gave them.
            if (UserDisabledItems.Contains(itemName))
            {
                return;
            }

            // With no ribbon reference, nothing changes in the UI, but the computed flags are
            // still kept by the callers.
            if (isEnabled)
                ribbonRef?.EnableItem(itemName);
            else
                ribbonRef?.DisableItem(itemName);
        }

        /// <summary>
        /// Updates the enabled/disabled state of all ribbon buttons based on current conditions.
        /// </summary>
        private void UpdateAllRibbonButtonDisabledStates()
        {
            // Every button is recomputed only when both the ribbon and the parent are available;
            // otherwise nothing is updated.
            if (ribbonRef != null && _parent != null)
            {
                IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
                // The paste flag is kept elsewhere and only pushed to the ribbon here.
                SetItemEnabled("pastebutton", !isPasteDisabled); 

                UpdateCutButtonState(worksheet);
                UpdateCopyButtonState();
                UpdateNumberFormatButtonState();
                UpdateConditionalFormatButtonState();
                UpdateChartButtonState(worksheet);
                UpdateDataValidationButtonState();
                UpdateFormattingButtonStates();
                UpdateSortButtonState(worksheet);
                UpdateLinkButtonState(worksheet);
                UpdateImageButtonState(worksheet);
                UpdateCalculationButtonStates();
                UpdateGridlinesButtonState();
            }
        }

        private void UpdateCutButtonState(IWorksheet worksheet)
        {
            // Cut is disabled on a password-protected sheet, while copy below depends only on the
            // clipboard switch.
            IsCutButtonDisabled = worksheet.IsPasswordProtected || !_parent.EnableClipboard;
            SetItemEnabled("cutbutton", !IsCutButtonDisabled);
        }

        private void UpdateCopyButtonState()
        {
            IsCopyButtonDisabled = !_parent.EnableClipboard;
            SetItemEnabled("copybutton", !IsCopyButtonDisabled);
        }

        private void UpdateNumberFormatButtonState()
        {
            // Number formatting needs both general formatting to be allowed and its own feature
            // switch.
            IsNumberFormatDisabled = FormattingDisabled || !_parent.AllowNumberFormatting;
            SetItemEnabled("numberFormatbutton", !IsNumberFormatDisabled);
        }

        private void UpdateConditionalFormatButtonState()
        {
            IsConditionalFormatDisabled = FormattingDisabled || !_parent.AllowConditionalFormat;
            SetItemEnabled("conditionalFormattingbutton", !IsConditionalFormatDisabled);
        }

        private void UpdateChartButtonState(IWorksheet worksheet)
        {
            // Charts are disabled on a password-protected sheet whatever the protection settings
            // allow.
            IsChartButtonDisabled = worksheet.IsPasswordProtected || !_parent.AllowChart;
            SetItemEnabled("chartbutton", !IsChartButtonDisabled);
        }

        private void UpdateDataValidationButtonState()
        {
            // Data validation is disabled by editing, an active overlay, sheet protection or its
            // feature switch turned off.
            IsDataValidationDisabled = _parent.EditController.IsEdit || _parent.ImageController.IsOverlayActive || IsSheetProtected || !_parent.AllowDataValidation;
            SetItemEnabled("dataValidationbutton", !IsDataValidationDisabled);
        }

        private void UpdateSortButtonState(IWorksheet worksheet)
        {
            // On a protected sheet the button stays enabled when either Sort or Filter is
            // permitted, because it serves both.
            if (worksheet.IsPasswordProtected && !CurrentProtectionSettings.Sort && !CurrentProtectionSettings.Filter)
            {
                IsSortButtonDisabled = true;
            }
            else if ((!_parent.AllowSorting && !_parent.AllowFiltering) || _parent.EditController.IsEdit)
            {
                IsSortButtonDisabled = true;
            }
            else if (_parent.ImageController.IsOverlayActive)
            {
                IsSortButtonDisabled  = true;
            }
            else
            {
                IsSortButtonDisabled = false;
            }
            SetItemEnabled("Sortbutton", !IsSortButtonDisabled);
        }

        private void UpdateLinkButtonState(IWorksheet worksheet)
        {
            if (worksheet.IsPasswordProtected)
            {
                // The selection can hold several ranges separated by spaces; "A1:B2 D4" splits
                // into two ranges, each checked in turn.
                var range = _parent.GetActiveSheet().SelectedRange;
                var ranges = range.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                bool canInsert = false;
                foreach (var rng in ranges)
                {
                    // Each range is rearranged before the protection check.
                    var r = SpreadsheetUtils.RearrangingSelectedRange(rng);
                    // One range that allows the operation, together with the InsertHyperlinks
                    // permission, is enough to enable the button.
                    if (_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(r, false) && CurrentProtectionSettings.InsertHyperlinks)
                    {
                        canInsert = true;
                        break;
                    }
                }

                IsLinkButtonDisabled = !canInsert;
            }
            else
            {
                // On an unprotected sheet, the feature switch, an active overlay and editing each
                // disable the button.
                IsLinkButtonDisabled = !_parent.AllowHyperlink || _parent.ImageController.IsOverlayActive || _parent.EditController.IsEdit;
            }
            SetItemEnabled("linkbutton", !IsLinkButtonDisabled);
        }

        private void UpdateImageButtonState(IWorksheet worksheet)
        {
            // Images are disabled on any password-protected sheet and during editing.
            IsImageButtonDisabled = worksheet.IsPasswordProtected || !_parent.AllowImage || _parent.EditController.IsEdit;
            SetItemEnabled("imagebutton", !IsImageButtonDisabled);
        }

        private void UpdateCalculationButtonStates()
        {
            // Both calculate buttons are enabled only when isCalculationDisable is true.
            IsCalculateSheetDisabled = !isCalculationDisable;
            IsCalculateWorkbookDisabled = !isCalculationDisable;
            SetItemEnabled("calculatesheet", !IsCalculateSheetDisabled);
            SetItemEnabled("calculateworkbook", !IsCalculateWorkbookDisabled);
        }

        private void UpdateGridlinesButtonState()
        {
            bool isEdit = _parent.EditController.IsEdit;
            SetItemEnabled("gridlinesButton", !isEdit);
        }

        private void UpdateFormattingButtonStates()
        {
            bool isFormattingEnabled = !FormattingDisabled;
            // These twelve controls all follow the single FormattingDisabled flag.
            string[] formattingItems = ["fontFamilybutton", "fontSizebutton", "boldbutton", "italicbutton", "underlinebutton", "strikethroughbutton", "fontcolor", "colorpicker", "borderpicker", "horizontalAlignmentGroup", "verticalAlignmentGroup", "wraptextbutton"];
            foreach (var item in formattingItems)
            {
                SetItemEnabled(item, isFormattingEnabled);
            }

            // This runs after the loop, so turning off text wrapping overrides the general
            // formatting state for the wrap button only.
            if (!_parent.AllowTextWrap)
            {
                SetItemEnabled("wraptextbutton", false);
            }
        }

        private async Task ShowProtectionDialog()
        {
            // On a protected sheet this button unprotects; on an unprotected sheet it opens the
            // protection dialog.
            IWorksheet ws = _parent.ExcelLibrary?.GetActiveWorksheet();
            if (ws != null && ws.IsPasswordProtected)
            {
                try
                {
                    // An action-begin handler can cancel the unprotect, and the sheet is then left
                    // as it was.
                    if(!_parent.TriggerActionBegin("UnprotectSheet"))
                    {
                        return;
                    }
                    // When Unprotect throws any of the three exception types caught below, no UI
                    // update runs and the unprotect dialog is shown instead.
                    ws.Unprotect("");
                    SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");

                    // Update UI state after unprotect
                    await UnprotectWorksheetAsync().ConfigureAwait(false);
                    // The stored protection settings are reset, and action-complete is raised only
                    // after the UI has been updated.
                    _parent.EventAggregator.Notify("ResetProtectionSettings", null);
                    _parent.TriggerActionComplete("UnprotectSheet");
                }
                catch (ArgumentException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
                catch (UnauthorizedAccessException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
                catch (InvalidOperationException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
            }
            else
            {
                _parent.EventAggregator.Notify("ShowProtectionDialog", null);
            }
        }

        private async Task UnprotectWorksheetAsync()
        {
            // Other components are told about the unprotect before the client-side selection
            // options change.
            _parent.EventAggregator.Notify("ContentStateChange", "Unprotect");

            var options = _parent.GetClientOption();
            // All cells become selectable again, because selection is no longer limited to
            // unlocked cells.
            options.isSelectionAllowed = true;
            options.selectUnlockedCellsOnly = false;
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.showSelectionElements", _parent.DataId, options).ConfigureAwait(false);
            // The content is refreshed after the client options are applied.
            _parent.EventAggregator.Notify("ContentRefresh", null);
        }

        private async Task ShowWorkbookProtectionDialog()
        {
            // Workbook protection follows the same pattern as the sheet: unprotect when
            // IsCellProtection is set, otherwise open the protection dialog.
            IWorkbook wb = _parent.WorkBook;
            if (wb != null && wb.IsCellProtection)
            {
                try
                {
                    // An action-begin handler can cancel the unprotect here too.
                    if (!_parent.TriggerActionBegin("UnprotectWorkbook"))
                    {
                        return;
                    }
                    // Any of the three exception types caught below leads to the workbook
                    // unprotect dialog, and no client update is made.
                    wb.Unprotect("");

                    SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");

                    // Update UI state after unprotect
                    await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateWorkbookOptions", _parent.DataId, false).ConfigureAwait(false);
                    // The client workbook options are updated first, and listeners then get false
                    // to mark the workbook as unprotected.
                    _parent.EventAggregator.Notify("WorkbookProtectionChanged", false);
                    _parent.TriggerActionComplete("UnprotectWorkbook");
                }
                catch (UnauthorizedAccessException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectWorkbookDialog", null);
                }
                catch (InvalidOperationException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectWorkbookDialog", null);
                }
                catch (ArgumentException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectWorkbookDialog", null);
                }
            }
            else
            {
                _parent.EventAggregator.Notify("ShowWorkbookProtectionDialog", null);
            }
        }
    }
}

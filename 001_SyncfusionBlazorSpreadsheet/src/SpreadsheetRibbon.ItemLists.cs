/*
 * Builds the item lists that the ribbon's Home, Data, Formula and File controls bind to, with one
 * private Initialize method per list, each overwriting a single field. Visible labels mostly come
 * from the parent spreadsheet's Localizer, while Value and Id strings stay fixed, so a chosen
 * entry can be matched without depending on the display language. Each method reads the parent's
 * settings when it is called, such as the sorting and filtering flags, the active sheet's filtered
 * columns and the calculation mode, so a list reflects state only as of its last build. None of
 * the methods needs another to have run first, but all of them dereference _parent and so need it
 * set. Only InitializeCalculationOptions changes anything beyond its own fields: when the mode is
 * manual, it also reaches into the worksheet, the workbook and the ribbon.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the spreadsheet ribbon
    /// </summary>
    /// <summary xml:space="preserve">
    /// Represents the spreadsheet ribbon
    /// </summary>
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        /// <summary>
        /// To initialize the list of font options used in the Home tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of font options used in the Home tab items
        /// </summary>
        private void InitializeFontOptions()
        {
            // The combo box reads each item's fields by the names held here, and both names are
            // the fixed property names Text and Value. They pair with the Text and
            // Value properties set on the ComboBoxItem entries in textFormatItems below.
            fieldSetings = new FieldSettingsModel() { Text = "Text", Value = "Value" };
            // Each number format has a localized Text for display and a fixed English Value. Value
            // does not change between locales, so it is the stable way to identify a chosen
            // format. The twelve entries appear in the order listed, with Custom last.
            textFormatItems = new List<ComboBoxItem>()
            {
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.General), Value = "General"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Number), Value = "Number"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Currency), Value = "Currency"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Accounting), Value = "Accounting"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ShortDate), Value = "Short Date"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.LongDate), Value = "Long Date"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Time), Value = "Time"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Percentage), Value = "Percentage"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Fraction), Value = "Fraction"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Scientific), Value = "Scientific"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Text), Value = "Text"},
                new ComboBoxItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Custom), Value = "Custom"}
            };
            // Font names also go through the localizer, and the items carry no Id or Value. A
            // chosen font is therefore known only by the Text the current locale returns for it.
            // The list holds sixteen entries in the order written here.
            fontFamilyItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Algerian), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Arial), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Calibri), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Cambria), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.CambriaMath), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.CourierNew), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Candara), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Georgia), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Impact), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.SegoePrint), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.SegoeScript), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.SegoeUI),},
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Symbol), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.TimesNewRoman) },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Verdana), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Wingdings) }
            };
            // Sizes are literal strings that the localizer does not touch, running from 8 to 96.
            // They go up in steps of one to 12 and steps of two to 28, then jump to 36, 48, 72 and
            // 96. The items hold no numeric field, so a chosen size is available only as text.
            fontSizeItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = "8" },
                new DropDownMenuItem() { Text = "9" },
                new DropDownMenuItem() { Text = "10" },
                new DropDownMenuItem() { Text = "11" },
                new DropDownMenuItem() { Text = "12" },
                new DropDownMenuItem() { Text = "14" },
                new DropDownMenuItem() { Text = "16" },
                new DropDownMenuItem() { Text = "18" },
                new DropDownMenuItem() { Text = "20" },
                new DropDownMenuItem() { Text = "22" },
                new DropDownMenuItem() { Text = "24" },
                new DropDownMenuItem() { Text = "26" },
                new DropDownMenuItem() { Text = "28" },
                new DropDownMenuItem() { Text = "36" },
                new DropDownMenuItem() { Text = "48" },
                new DropDownMenuItem() { Text = "72" },
                new DropDownMenuItem() { Text = "96" }
            };
        }

        /// <summary>
        /// To initialize the list of clear options used in the Home tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of clear options used in the Home tab items
        /// </summary>
        private void InitializeClearOptions()
        {
            // Four clear actions, in the order All, Formats, Contents, Hyperlinks. Like the font
            // items, they have no Id, so a chosen action can be told apart only by its localized
            // Text.
            clearItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearAll), },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearFormats) },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearContents) },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearHyperlinks) }
            };
        }

        /// <summary>
        /// To initialize the list of validation options used in the  Data tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of validation options used in the  Data tab items
        /// </summary>
        private void InitializeDataValidationOptions()
        {
            // Unlike the clear items, each validation entry has an Id equal to the name of its
            // locale key. This gives a language-independent way to tell which of the four was
            // picked.
            dataValidationItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.DataValidation), Id = "DataValidation" },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.HighlightInvalidData), Id = "HighlightInvalidData" },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearHighlight), Id = "ClearHighlight" },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearValidation), Id = "ClearValidation" }
            };
        }

        /// <summary>
        /// To initialize the list of calculation options used in the Formula tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of calculation options used in the Formula tab items
        /// </summary>
        private void InitializeCalculationOptions()
        {
            // Both calculation labels are literal and never localized. The "Manual" label is the
            // same string that the next line compares CalculationMode against.
            CalculationOption = new List<DropDownMenuItem>() { new DropDownMenuItem { Text = "Automatic" }, new DropDownMenuItem { Text = "Manual" } };
            // String equality here is ordinal and case-sensitive. Only the exact value "Manual"
            // turns the flag on; "manual", "Automatic" or null all leave it false.
            isCalculationDisable = _parent.CalculationMode == "Manual";
            // All side effects happen inside this branch. When the mode is not manual, the method
            // only rebuilds the list: it does not restore automatic calculation or disable the
            // recalculation buttons, so any earlier manual state stays as it was.
            if (isCalculationDisable)
            {
                // This call goes through ExcelLibrary and affects only the worksheet that is
                // active at this moment. The workbook-wide mode is set separately a few lines
                // below.
                _parent.ExcelLibrary.GetActiveWorksheet().DisableSheetCalculations();
                // The null-conditional call skips this step silently when ribbonRef is null. In
                // that case the button keeps whatever enabled state it already had.
                ribbonRef?.EnableItem("calculatesheet");
                // Same guard as the line above, here for the workbook button. With automatic
                // recalculation stopped, the sheet and workbook recalculation commands are the
                // ones that need to be available.
                ribbonRef?.EnableItem("calculateworkbook");
                // This sets the mode on the XlsIO workbook model itself, in addition to the
                // sheet-level call above. Both run only when the flag is true.
                _parent.WorkBook.CalculationOptions.CalculationMode = Syncfusion.XlsIO.ExcelCalculationMode.Manual;
            }
        }

        /// <summary>
        /// To initialize the list of sort options used in the Data tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of sort options used in the Data tab items
        /// </summary>
        private void InitializeSortFilterOptions()
        {
            // Each item's Disabled state is evaluated once, at build time. Ascending and
            // Descending follow AllowSorting, Filter follows AllowFiltering, and Clear and Reapply
            // depend only on whether the active sheet has any filtered columns. For example, with
            // AllowFiltering false and two filtered columns, Filter is disabled while Clear and
            // Reapply stay enabled. The separator splits the sorting entries from the filtering
            // entries. GetActiveSheet is called twice, so an active sheet must exist.
            sortFilterItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Ascending), IconCss = "e-icons e-sort-asc",  Disabled = !_parent.AllowSorting },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Descending), IconCss = "e-icons e-sort-desc",  Disabled = !_parent.AllowSorting },
                new DropDownMenuItem() { Separator = true },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Filter), IconCss = "e-icons e-filter-apply",  Disabled = !_parent.AllowFiltering },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Clear), IconCss = "e-icons e-filter-clear", Disabled = _parent.GetActiveSheet().FilteredColumns.Count <= 0 },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Reapply), IconCss = "e-icons e-filter-reapply", Disabled = _parent.GetActiveSheet().FilteredColumns.Count <= 0 }
            };
        }

        /// <summary>
        /// To initialize the list of merge cells options used in the Home tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of merge cells options used in the Home tab items
        /// </summary>
        private void InitializeMergeCellOptions()
        {
            // Three merge modes come first, followed by a separator and then unmerge. Like the
            // clear items, every entry is identified only by its localized Text.
            mergeCellItems = new List<DropDownMenuItem>()
            {
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.MergeCenter) },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.MergeAcross) },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.MergeCells) },
                new DropDownMenuItem() { Separator = true },
                new DropDownMenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.UnMergeCells) }
            };
        }

        /// <summary>
        /// To initialize the list of File menu options
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of File menu options
        /// </summary>
        private void InitializeFileMenuOptions()
        {
            // New and Open are leaf items with Ids "new" and "open". SaveAs, with Id "save", is
            // the only entry with children: four export targets whose Ids combine the
            // sfspreadsheet_ prefix with the format name. Only the CSV label is localized; the two
            // Excel labels and the PDF label are fixed English text.
            fileMenuItems = new List<Syncfusion.Blazor.Navigations.MenuItem>()
            {
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.New), IconCss = "e-icons e-file-new", Id = "new" },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Open), IconCss = "e-icons e-folder-open", Id = "open" },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.SaveAs), IconCss = "e-icons e-save", Id = "save",
                    Items = new List<Syncfusion.Blazor.Navigations.MenuItem>()
                    {
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = "Microsoft Excel", IconCss = "e-icons e-export-excel", Id = "sfspreadsheet_Xlsx" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = "Microsoft Excel 97-2003", IconCss = "e-icons e-export-xls", Id = "sfspreadsheet_Xls" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.CommaSeparatedValues), IconCss = "e-icons e-export-csv", Id = "sfspreadsheet_Csv" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = "PDF Document", IconCss = "e-icons e-export-pdf", Id = "sfspreadsheet_Pdf" }
                    }
                }
            };
        }

        /// <summary>
        /// To initialize the list of conditional format options used in the Home tab items
        /// </summary>
        /// <summary xml:space="preserve">
        /// To initialize the list of conditional format options used in the Home tab items
        /// </summary>
        private void InitializeConditionalFormattingOptions()
        {
            // There are six top-level groups, each with an Id and icon class. Most Ids equal their
            // locale key names, but the GreaterThan, LessThan and Between Ids drop the Dot suffix
            // their keys carry, so an Id cannot be derived from a key name. The data bar and
            // colour scale children have empty or missing Text and are told apart only by Ids
            // ending in a number (db_icons1 to 2, cs_icons1 to 3). Icon sets hold a single child
            // whose Text and Id are both is_icons. Clear rules offers two scopes: the selected
            // cells or the entire sheet.
            conditionalFormatMenuItems = new List<Syncfusion.Blazor.Navigations.MenuItem>()
            {
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.HighlightCellsRules), Id = "HighlightCellsRules", IconCss = "e-icons e-hlcellrules", Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() {
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.GreaterThanDot), Id = "GreaterThan", IconCss = "e-icons e-greaterthan" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.LessThanDot), Id = "LessThan", IconCss = "e-icons e-lessthan" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.BetweenDot), Id = "Between", IconCss = "e-icons e-between" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.EqualTo), Id = "EqualTo", IconCss = "e-icons e-equalto" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.TextThatContains), Id = "TextThatContains", IconCss = "e-icons e-textcontains" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ADateOccurring), Id = "ADateOccurring", IconCss = "e-icons e-adateoccuring" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.DuplicateValues), Id = "DuplicateValues", IconCss = "e-icons e-duplicate" },
                    }
                },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.TopBottomRules), Id = "TopBottomRules", IconCss = "e-icons e-topbottomrules", Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() {
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Top10Items), Id = "Top10Items", IconCss = "e-icons e-top10items" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Top10Percent), Id = "Top10Percent", IconCss = "e-icons e-top10" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Bottom10Items), Id = "Bottom10Items", IconCss = "e-icons e-bottom10items" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.Bottom10Percent), Id = "Bottom10Percent", IconCss = "e-icons e-bottom10" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.AboveAverage), Id = "AboveAverage", IconCss = "e-icons e-aboveaverage" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.BelowAverage), Id = "BelowAverage", IconCss = "e-icons e-belowaverage" },
                    }
                },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.DataBars), Id = "DataBars", IconCss = "e-icons e-databars",
                    Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() {
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = "", Id = "db_icons1" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Text = "", Id = "db_icons2" }
                    }
                },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ColorScales), Id = "ColorScales", IconCss = "e-icons e-colorscales",
                    Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() {
                        new Syncfusion.Blazor.Navigations.MenuItem() { Id = "cs_icons1" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Id = "cs_icons2" },
                        new Syncfusion.Blazor.Navigations.MenuItem() { Id = "cs_icons3" }
                    }
                },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.IconSets), Id = "IconSets", IconCss = "e-icons e-iconsets",
                    Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() { new Syncfusion.Blazor.Navigations.MenuItem() { Text = "is_icons", Id = "is_icons" }}
                },
                new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearRules), Id = "ClearRules", IconCss = "e-icons e-clearrules", Items = new List<Syncfusion.Blazor.Navigations.MenuItem>() {
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearRulesFromSelectedCells), Id = "ClearRulesFromSelectedCells" },
                            new Syncfusion.Blazor.Navigations.MenuItem() { Text = _parent.Localizer.GetText(Internal.SpreadsheetLocaleKeys.ClearRulesFromEntireSheet), Id = "ClearRulesFromEntireSheet" }
                    }
                }
            };
        }
    }
}

/*
 * Returns every localization key the spreadsheet reads as a read-only static string. Each key
 * joins the shared Prefix to a fixed suffix, so File gives "Spreadsheet_File". The class holds no
 * state besides Prefix and needs no setup or call order, so any key can be read at any time within
 * the assembly. Every getter runs again on each read, so a key is rebuilt by concatenation each
 * time rather than stored. Because Prefix is a property and not a constant, none of these keys can
 * appear where C# demands a compile-time constant, such as a switch case label or an attribute
 * argument.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>Constant keys for localization of spreadsheet locale resources</summary>
    internal class SpreadsheetLocaleKeys
    {
        // Spreadsheet keys
        internal static string Prefix => "Spreadsheet_";
        /// <summary>
        /// Every property below follows one pattern: the getter returns Prefix plus a string
        /// literal that repeats the property name. File returns "Spreadsheet_" (12 characters) plus
        /// "File" (4), giving the 16-character "Spreadsheet_File". The literal decides the key, not
        /// the property name. Renaming a property therefore leaves its key unchanged, while editing
        /// a literal changes the key and needs a resource entry of the new name.
        /// </summary>
        internal static string File => Prefix + "File";
        internal static string Insert => Prefix + "Insert";
        internal static string Delete => Prefix + "Delete";
        internal static string Duplicate => Prefix + "Duplicate";
        internal static string Rename => Prefix + "Rename";
        /// <summary>
        /// RenameSheet and RenameSheetTo are separate keys even though one suffix begins with the
        /// other. A lookup must ask for the whole key, because a prefix match on
        /// "Spreadsheet_RenameSheet" would also match "Spreadsheet_RenameSheetTo".
        /// </summary>
        internal static string RenameSheet => Prefix + "RenameSheet";
        internal static string RenameSheetTo => Prefix + "RenameSheetTo";
        internal static string EnterName => Prefix + "EnterName";
        internal static string CopyCut => Prefix + "CopyCut";
        /// <summary>
        /// MultiRange and SingleRange are two independent literals. Neither is built from the other
        /// or from a shared "Range" part, so changing one leaves the other key as it was.
        /// </summary>
        internal static string MultiRange => Prefix + "MultiRange";
        internal static string SingleRange => Prefix + "SingleRange";
        internal static string WorkBook => Prefix + "WorkBook";
        internal static string DeleteSheet => Prefix + "DeleteSheet";
        /// <summary>
        /// DeleteWarning, like the other message keys, holds no placeholder data; the class returns
        /// only the key string. Whatever text or arguments belong with that key are not part of
        /// this value.
        /// </summary>
        internal static string DeleteWarning => Prefix + "DeleteWarning";
        /// <summary>
        /// Spreadsheet returns "Spreadsheet_Spreadsheet". The suffix repeats the word already in
        /// Prefix, and the two parts are joined without any check, giving a 23-character key (12
        /// plus 11).
        /// </summary>
        internal static string Spreadsheet => Prefix + "Spreadsheet";
        internal static string Hide => Prefix + "Hide";
        internal static string MoveRight => Prefix + "MoveRight";
        internal static string MoveLeft => Prefix + "MoveLeft";
        /// <summary>
        /// Cut, Copy and Paste are three independent getters; none refers to another. Adding,
        /// removing or reordering properties here never changes the value of any other key.
        /// </summary>
        internal static string Cut => Prefix + "Cut";
        internal static string Copy => Prefix + "Copy";
        internal static string Paste => Prefix + "Paste";
        internal static string PasteSpecial => Prefix + "PasteSpecial";
        /// <summary>
        /// Filter and Sort return the bare keys "Spreadsheet_Filter" and "Spreadsheet_Sort". Longer
        /// keys further down, such as SortAscending, ClearFilter and SORTFormula, are separate
        /// literals, so editing these two affects only themselves.
        /// </summary>
        internal static string Filter => Prefix + "Filter";
        internal static string Sort => Prefix + "Sort";
        internal static string Hyperlink => Prefix + "Hyperlink";
        internal static string EditHyperlink => Prefix + "EditHyperlink";
        internal static string OpenHyperlink => Prefix + "OpenHyperlink";
        internal static string RemoveHyperlink => Prefix + "RemoveHyperlink";
        /// <summary>
        /// LinkReferenceMissing, LinkOpenFailed and InvalidLinkAddress are message keys and carry
        /// nothing but their name. No address or reference is checked in this class; it only
        /// returns the key text.
        /// </summary>
        internal static string LinkReferenceMissing => Prefix + "LinkReferenceMissing";
        internal static string LinkOpenFailed => Prefix + "LinkOpenFailed";
        internal static string InvalidLinkAddress => Prefix + "InvalidLinkAddress";
        internal static string InsertLeft => Prefix + "InsertLeft";
        internal static string InsertRight => Prefix + "InsertRight";
        internal static string DeleteColumn => Prefix + "DeleteColumn";
        internal static string HideColumn => Prefix + "HideColumn";
        /// <summary>
        /// OkButton, Save and Cancel return plain keys with no state. Reading one twice gives two
        /// strings that compare equal with == or string.Equals. Compare keys that way rather than
        /// with object.ReferenceEquals, because each read runs the concatenation again.
        /// </summary>
        internal static string OkButton => Prefix + "OkButton";
        internal static string Update => Prefix + "Update";
        internal static string Save => Prefix + "Save";
        internal static string Cancel => Prefix + "Cancel";
        internal static string InsertLink => Prefix + "InsertLink";
        internal static string EditLink => Prefix + "EditLink";
        internal static string NameBox => Prefix + "NameBox";
        /// <summary>
        /// InsertFunction, FormulaBar and the expand and collapse keys are all parameterless reads.
        /// No key in this class changes with the state of the bar or ribbon; any choice between
        /// ExpandFormulaBar and CollapseFormulaBar is made by the caller.
        /// </summary>
        internal static string InsertFunction => Prefix + "InsertFunction";
        internal static string FormulaBar => Prefix + "FormulaBar";
        internal static string ExpandFormulaBar => Prefix + "ExpandFormulaBar";
        internal static string CollapseFormulaBar => Prefix + "CollapseFormulaBar";
        internal static string ExpandRibbonTab => Prefix + "ExpandRibbonTab";
        internal static string CollapseRibbonTab => Prefix + "CollapseRibbonTab";
        /// <summary>
        /// The text-style keys Bold, Italic, Underline and Strikethrough each yield their own
        /// string, for example "Spreadsheet_Strikethrough", with no shared part beyond Prefix.
        /// </summary>
        internal static string Bold => Prefix + "Bold";
        internal static string Italic => Prefix + "Italic";
        internal static string Underline => Prefix + "Underline";
        internal static string Strikethrough => Prefix + "Strikethrough";
        internal static string VerticalAlignment => Prefix + "VerticalAlignment";
        internal static string HorizontalAlignment => Prefix + "HorizontalAlignment";
        internal static string WrapText => Prefix + "WrapText";
        internal static string FontColor => Prefix + "FontColor";
        internal static string BackgroundColor => Prefix + "BackgroundColor";
        /// <summary>
        /// Font, FontColor here and FontSize further down begin with the same text but are separate
        /// literals. Nothing in the class derives one from another, so an exact match is needed to
        /// tell "Spreadsheet_Font" from the longer keys.
        /// </summary>
        internal static string Font => Prefix + "Font";
        internal static string Clear => Prefix + "Clear";
        internal static string Link => Prefix + "Link";
        internal static string Image => Prefix + "Image";
        /// <summary>
        /// New, Open, Print and Clipboard are independent keys. Their position among the formatting
        /// keys has no effect on their values.
        /// </summary>
        internal static string New => Prefix + "New";
        internal static string Clipboard => Prefix + "Clipboard";
        internal static string ChangeCase => Prefix + "ChangeCase";
        internal static string Open => Prefix + "Open";
        internal static string Print => Prefix + "Print";
        internal static string Text => Prefix + "Text";
        internal static string Value => Prefix + "Value";
        /// <summary>
        /// The six alignment keys AlignLeft through AlignBottom each return their own string, for
        /// example "Spreadsheet_AlignMiddle". They differ from ChartLeft, ChartRight, InsertLeft
        /// and InsertRight, which use other literals.
        /// </summary>
        internal static string AlignLeft => Prefix + "AlignLeft";
        internal static string AlignRight => Prefix + "AlignRight";
        internal static string AlignCenter => Prefix + "AlignCenter";
        internal static string AlignTop => Prefix + "AlignTop";
        internal static string AlignMiddle => Prefix + "AlignMiddle";
        internal static string AlignBottom => Prefix + "AlignBottom";
        internal static string Home => Prefix + "Home";
        /// <summary>
        /// SaveAs and the two file-type keys after it are plain literals. The digits in the second
        /// file-type key are part of its text, not a computed value.
        /// </summary>
        internal static string SaveAs => Prefix + "SaveAs";
        internal static string MicrosoftExcel => Prefix + "MicrosoftExcel";
        internal static string MicrosoftExcel972003 => Prefix + "MicrosoftExcel972003";
        internal static string FileName => Prefix + "FileName";
        /// <summary>
        /// KeepSourceFormat, MergeFormat and KeepTextOnly are three separate keys. MergeFormat
        /// shares no part with MergeCell or MergeCells further down beyond the word at its start.
        /// </summary>
        internal static string KeepSourceFormat => Prefix + "KeepSourceFormat";
        internal static string MergeFormat => Prefix + "MergeFormat";
        internal static string KeepTextOnly => Prefix + "KeepTextOnly";
        /// <summary>
        /// ClearAll, ClearFormats, ClearContents and ClearHyperlinks all begin with the text of
        /// Clear above. Each is still its own literal, so "Spreadsheet_Clear" is a prefix of all
        /// four and only exact matching tells them apart.
        /// </summary>
        internal static string ClearAll => Prefix + "ClearAll";
        internal static string ClearFormats => Prefix + "ClearFormats";
        internal static string ClearContents => Prefix + "ClearContents";
        internal static string ClearHyperlinks => Prefix + "ClearHyperlinks";
        /// <summary>
        /// Ascending and Descending are distinct from SortAscending and SortDescending further
        /// down. "Spreadsheet_Ascending" and "Spreadsheet_SortAscending" are different strings, so
        /// each needs its own resource entry.
        /// </summary>
        internal static string Ascending => Prefix + "Ascending";
        internal static string Descending => Prefix + "Descending";
        internal static string CustomSort => Prefix + "CustomSort";
        internal static string Reapply => Prefix + "Reapply";
        /// <summary>
        /// Number returns "Spreadsheet_Number". NumberFormat here and NumberFilter below begin with
        /// the same text but are distinct keys. In the same way Time here differs from TimeFilter
        /// and TIMEFormula.
        /// </summary>
        internal static string General => Prefix + "General";
        internal static string Number => Prefix + "Number";
        internal static string Currency => Prefix + "Currency";
        internal static string Accounting => Prefix + "Accounting";
        internal static string ShortDate => Prefix + "ShortDate";
        internal static string LongDate => Prefix + "LongDate";
        internal static string Time => Prefix + "Time";
        internal static string Percentage => Prefix + "Percentage";
        internal static string Fraction => Prefix + "Fraction";
        internal static string Scientific => Prefix + "Scientific";
        internal static string Custom => Prefix + "Custom";
        internal static string NumberFormat => Prefix + "NumberFormat";
        /// <summary>
        /// The font keys from Algerian to Wingdings follow the same pattern. Each yields Prefix
        /// plus the literal exactly as written, with no spaces and the casing shown, so a resource
        /// name must match that spelling.
        /// </summary>
        internal static string Algerian => Prefix + "Algerian";
        internal static string Arial => Prefix + "Arial";
        internal static string Calibri => Prefix + "Calibri";
        internal static string Cambria => Prefix + "Cambria";
        internal static string CambriaMath => Prefix + "CambriaMath";
        internal static string CourierNew => Prefix + "CourierNew";
        internal static string Candara => Prefix + "Candara";
        internal static string Georgia => Prefix + "Georgia";
        internal static string Impact => Prefix + "Impact";
        internal static string SegoePrint => Prefix + "SegoePrint";
        internal static string SegoeScript => Prefix + "SegoeScript";
        internal static string SegoeUI => Prefix + "SegoeUI";
        internal static string Symbol => Prefix + "Symbol";
        internal static string TimesNewRoman => Prefix + "TimesNewRoman";
        internal static string Verdana => Prefix + "Verdana";
        internal static string Wingdings => Prefix + "Wingdings";
        /// <summary>
        /// DataOperations, ExcelExport and DownloadPDF are separate literals. The casing inside
        /// each, such as the capital PDF, is part of the key.
        /// </summary>
        internal static string DataOperations => Prefix + "DataOperations";
        internal static string ExcelExport => Prefix + "ExcelExport";
        internal static string DownloadPDF => Prefix + "DownloadPDF";
        /// <summary>
        /// InsertRowsAbove and InsertRowsBelow are separate from InsertRows and InsertColumns
        /// further down. The longer suffixes are not built from the shorter ones.
        /// </summary>
        internal static string InsertRowsAbove => Prefix + "InsertRowsAbove";
        internal static string InsertRowsBelow => Prefix + "InsertRowsBelow";
        /// <summary>
        /// The protection keys from AllUsers through UnlockRange only name texts. No password, lock
        /// or protection state is held or checked in this class.
        /// </summary>
        internal static string AllUsers => Prefix + "AllUsers";
        internal static string SelectLockedCells => Prefix + "SelectLockedCells";
        internal static string SelectUnLockedCells => Prefix + "SelectUnLockedCells";
        internal static string FormatCells => Prefix + "FormatCells";
        internal static string FormatColumns => Prefix + "FormatColumns";
        internal static string FormatRows => Prefix + "FormatRows";
        internal static string InsertColumns => Prefix + "InsertColumns";
        internal static string InsertRows => Prefix + "InsertRows";
        internal static string InsertHyperlinks => Prefix + "InsertHyperlinks";
        internal static string UnlockedRanges => Prefix + "UnlockedRanges";
        internal static string RangeName => Prefix + "RangeName";
        internal static string RangeValue => Prefix + "RangeValue";
        internal static string AddRange => Prefix + "AddRange";
        internal static string UpdateRange => Prefix + "UpdateRange";
        internal static string EnterRangeName => Prefix + "EnterRangeName";
        /// <summary>
        /// RequiredPassword, Password, EnterPassword and ConfirmPassword share the word Password,
        /// but each literal stands alone. "Spreadsheet_Password" must be matched exactly, since it
        /// is contained in the other three.
        /// </summary>
        internal static string RequiredPassword => Prefix + "RequiredPassword";
        internal static string Password => Prefix + "Password";
        internal static string EnterPassword => Prefix + "EnterPassword";
        internal static string ConfirmPassword => Prefix + "ConfirmPassword";
        internal static string ProtectError => Prefix + "ProtectError";
        internal static string SelectedRange => Prefix + "SelectedRange";
        internal static string SingleCell => Prefix + "SingleCell";
        internal static string Review => Prefix + "Review";
        internal static string Protection => Prefix + "Protection";
        internal static string ProtectSheet => Prefix + "ProtectSheet";
        internal static string Protectbook => Prefix + "Protectbook";
        internal static string UnprotectSheet => Prefix + "UnprotectSheet";
        internal static string Unprotectbook => Prefix + "Unprotectbook";
        internal static string BookError => Prefix + "BookError";
        internal static string IncorrectPassword => Prefix + "IncorrectPassword";
        internal static string PasswordOptional => Prefix + "PasswordOptional";
        internal static string PasswordMatch => Prefix + "PasswordMatch";
        internal static string InvalidPassword => Prefix + "InvalidPassword";
        internal static string ManageProtection => Prefix + "ManageProtection";
        internal static string UnlockRange => Prefix + "UnlockRange";
        internal static string SheetOptions => Prefix + "SheetOptions";
        /// <summary>
        /// EnterValue, FilterValue and the keys that follow up to FilterByCellValue return plain
        /// strings. FilterValue here and FindValue further down differ only in their first word.
        /// </summary>
        internal static string EnterValue => Prefix + "EnterValue";
        internal static string FilterValue => Prefix + "FilterValue";
        internal static string NoResult => Prefix + "NoResult";
        internal static string Blanks => Prefix + "Blanks";
        internal static string Search => Prefix + "Search";
        internal static string SelectAll => Prefix + "SelectAll";
        internal static string AddCurrentSelectionFilter => Prefix + "AddCurrentSelectionFilter";
        internal static string ShowRowsWhere => Prefix + "ShowRowsWhere";
        /// <summary>
        /// AND and OR return "Spreadsheet_AND" and "Spreadsheet_OR". The keys ANDFormula and
        /// ORFormula further down end in Formula, so the same word yields two different keys.
        /// </summary>
        internal static string AND => Prefix + "AND";
        internal static string OR => Prefix + "OR";
        internal static string MatchCase => Prefix + "MatchCase";
        internal static string ChooseTime => Prefix + "ChooseTime";
        internal static string CustomFilterDatePlaceHolder => Prefix + "CustomFilterDatePlaceHolder";
        /// <summary>
        /// The operator keys from StartsWith to GreaterThanOrEqual are all independent.
        /// DoesNotStartWith is a separate literal rather than StartsWith with a negation applied,
        /// and the same holds for each Does-Not and Not pair.
        /// </summary>
        internal static string StartsWith => Prefix + "StartsWith";
        internal static string DoesNotStartWith => Prefix + "DoesNotStartWith";
        internal static string EndsWith => Prefix + "EndsWith";
        internal static string DoesNotEndWith => Prefix + "DoesNotEndWith";
        internal static string Contains => Prefix + "Contains";
        internal static string DoesNotContain => Prefix + "DoesNotContain";
        internal static string Equal => Prefix + "Equal";
        internal static string NotEqual => Prefix + "NotEqual";
        internal static string LessThan => Prefix + "LessThan";
        internal static string LessThanOrEqual => Prefix + "LessThanOrEqual";
        internal static string GreaterThan => Prefix + "GreaterThan";
        internal static string GreaterThanOrEqual => Prefix + "GreaterThanOrEqual";
        /// <summary>
        /// Between returns "Spreadsheet_Between". NotBetween and BetweenDot further down are
        /// separate keys, and none is built from this one.
        /// </summary>
        internal static string Between => Prefix + "Between";
        internal static string CustomFilter => Prefix + "CustomFilter";
        internal static string FilterOperator => Prefix + "FilterOperator";
        internal static string ClearFilter => Prefix + "ClearFilter";
        internal static string NumberFilter => Prefix + "NumberFilter";
        internal static string TextFilter => Prefix + "TextFilter";
        internal static string DateFilter => Prefix + "DateFilter";
        internal static string TimeFilter => Prefix + "TimeFilter";
        internal static string DateTimeFilter => Prefix + "DateTimeFilter";
        /// <summary>
        /// SortDescending and SortAscending are listed in that order here and in the reverse order
        /// for Ascending and Descending above. Order in the class has no effect on any value.
        /// </summary>
        internal static string SortDescending => Prefix + "SortDescending";
        internal static string SortAscending => Prefix + "SortAscending";
        internal static string ClearFilterFrom => Prefix + "ClearFilterFrom";
        internal static string FilterByCellValue => Prefix + "FilterByCellValue";
        /// <summary>
        /// The relative-date keys from Tomorrow to LastYear are fifteen independent literals. Today
        /// here gives "Spreadsheet_Today", which differs from "Spreadsheet_TODAYFormula" by more
        /// than letter case.
        /// </summary>
        internal static string Tomorrow => Prefix + "Tomorrow";
        internal static string Today => Prefix + "Today";
        internal static string Yesterday => Prefix + "Yesterday";
        internal static string NextWeek => Prefix + "NextWeek";
        internal static string ThisWeek => Prefix + "ThisWeek";
        internal static string LastWeek => Prefix + "LastWeek";
        internal static string NextMonth => Prefix + "NextMonth";
        internal static string ThisMonth => Prefix + "ThisMonth";
        internal static string LastMonth => Prefix + "LastMonth";
        internal static string NextQuarter => Prefix + "NextQuarter";
        internal static string ThisQuarter => Prefix + "ThisQuarter";
        internal static string LastQuarter => Prefix + "LastQuarter";
        internal static string NextYear => Prefix + "NextYear";
        internal static string ThisYear => Prefix + "ThisYear";
        internal static string LastYear => Prefix + "LastYear";
        /// <summary>
        /// InvalidNameRule1 to InvalidNameRule3 carry their digit inside the literal. No member
        /// builds a key from a number, so a fourth rule would need its own property.
        /// </summary>
        internal static string InvalidNameSyntax => Prefix + "InvalidNameSyntax";
        internal static string InvalidNameRule1 => Prefix + "InvalidNameRule1";
        internal static string InvalidNameRule2 => Prefix + "InvalidNameRule2";
        internal static string InvalidNameRule3 => Prefix + "InvalidNameRule3";
        /// <summary>
        /// EmptyFileName and InvalidFileNameMessage hold no file name and perform no check. They
        /// only return the key strings.
        /// </summary>
        internal static string EmptyFileName => Prefix + "EmptyFileName";
        internal static string InvalidFileNameMessage => Prefix + "InvalidFileNameMessage";
        /// <summary>
        /// NameExists, RangeNotFound, NoDataInRange and the keys up to NameManager are independent
        /// literals. ManageNames and NameManager are two different keys even though they use the
        /// same words.
        /// </summary>
        internal static string NameExists => Prefix + "NameExists";
        internal static string RangeNotFound => Prefix + "RangeNotFound";
        internal static string NoDataInRange => Prefix + "NoDataInRange";
        internal static string CellReference => Prefix + "CellReference";
        internal static string NameRequired => Prefix + "NameRequired";
        internal static string RangeRequired => Prefix + "RangeRequired";
        internal static string InvalidRangeFormat => Prefix + "InvalidRangeFormat";
        internal static string Scope => Prefix + "Scope";
        internal static string ManageNames => Prefix + "ManageNames";
        internal static string NameManager => Prefix + "NameManager";
        internal static string NoRecords => Prefix + "NoRecords";
        internal static string Description => Prefix + "Description";
        /// <summary>
        /// PickCategory is the last key before the function keys. Description just above it and
        /// each function key below are unrelated strings in this class.
        /// </summary>
        internal static string PickCategory => Prefix + "PickCategory";
        /// <summary>
        /// From ABS to ZTEST each key is Prefix plus the name in capitals, so ABS returns
        /// "Spreadsheet_ABS". The keys are mostly in alphabetical order, but position has no effect
        /// on any value.
        /// </summary>
        internal static string ABS => Prefix + "ABS";
        internal static string ACOS => Prefix + "ACOS";
        internal static string ACOSH => Prefix + "ACOSH";
        internal static string ADDRESS => Prefix + "ADDRESS";
        /// <summary>
        /// ANDFormula returns "Spreadsheet_ANDFormula". The Formula ending keeps it apart from the
        /// filter key AND above. HYPERLINKFormula, ORFormula, SEARCHFormula, SORTFormula,
        /// TEXTFormula, TIMEFormula, TODAYFormula and VALUEFormula carry the same ending, and each
        /// shares its word with another key in this class.
        /// </summary>
        internal static string ANDFormula => Prefix + "ANDFormula";
        internal static string AREAS => Prefix + "AREAS";
        internal static string ARRAYTOTEXT => Prefix + "ARRAYTOTEXT";
        internal static string ASC => Prefix + "ASC";
        internal static string ASIN => Prefix + "ASIN";
        internal static string ASINH => Prefix + "ASINH";
        internal static string ATAN => Prefix + "ATAN";
        internal static string ATAN2 => Prefix + "ATAN2";
        internal static string ATANH => Prefix + "ATANH";
        internal static string AVEDEV => Prefix + "AVEDEV";
        internal static string AVERAGE => Prefix + "AVERAGE";
        internal static string AVERAGEA => Prefix + "AVERAGEA";
        internal static string AVERAGEIF => Prefix + "AVERAGEIF";
        internal static string AVERAGEIFS => Prefix + "AVERAGEIFS";
        /// <summary>
        /// BESSELI, BESSELJ, BESSELK and BESSELY differ only in their last letter. An exact,
        /// case-preserving match is needed to pick the right one.
        /// </summary>
        internal static string BESSELI => Prefix + "BESSELI";
        internal static string BESSELJ => Prefix + "BESSELJ";
        internal static string BESSELK => Prefix + "BESSELK";
        internal static string BESSELY => Prefix + "BESSELY";
        /// <summary>
        /// Digits in names such as BIN2DEC, ATAN2 and LOG10 are part of the literal. BIN2DEC gives
        /// "Spreadsheet_BIN2DEC" with the 2 kept as written.
        /// </summary>
        internal static string BIN2DEC => Prefix + "BIN2DEC";
        internal static string BIN2HEX => Prefix + "BIN2HEX";
        internal static string BIN2OCT => Prefix + "BIN2OCT";
        internal static string BINOMDIST => Prefix + "BINOMDIST";
        internal static string BYCOL => Prefix + "BYCOL";
        internal static string BYROW => Prefix + "BYROW";
        internal static string CEILING => Prefix + "CEILING";
        internal static string CELL => Prefix + "CELL";
        internal static string CHAR => Prefix + "CHAR";
        internal static string CHIDIST => Prefix + "CHIDIST";
        internal static string CHIINV => Prefix + "CHIINV";
        internal static string CHITEST => Prefix + "CHITEST";
        internal static string CHOOSE => Prefix + "CHOOSE";
        internal static string CHOOSECOLS => Prefix + "CHOOSECOLS";
        internal static string CHOOSEROWS => Prefix + "CHOOSEROWS";
        internal static string CLEAN => Prefix + "CLEAN";
        internal static string CODE => Prefix + "CODE";
        internal static string COLUMN => Prefix + "COLUMN";
        internal static string COLUMNS => Prefix + "COLUMNS";
        internal static string COMBIN => Prefix + "COMBIN";
        internal static string COMPLEX => Prefix + "COMPLEX";
        internal static string CONCAT => Prefix + "CONCAT";
        internal static string CONCATENATE => Prefix + "CONCATENATE";
        internal static string CONFIDENCE => Prefix + "CONFIDENCE";
        internal static string CONVERT => Prefix + "CONVERT";
        internal static string CORREL => Prefix + "CORREL";
        internal static string COS => Prefix + "COS";
        internal static string COSH => Prefix + "COSH";
        /// <summary>
        /// COUNT, COUNTA, COUNTBLANK and COUNTIF all begin with "Spreadsheet_COUNT". A lookup that
        /// matched on a prefix would return the wrong text for three of them.
        /// </summary>
        internal static string COUNT => Prefix + "COUNT";
        internal static string COUNTA => Prefix + "COUNTA";
        internal static string COUNTBLANK => Prefix + "COUNTBLANK";
        internal static string COUNTIF => Prefix + "COUNTIF";
        internal static string COVAR => Prefix + "COVAR";
        internal static string CRITBINOM => Prefix + "CRITBINOM";
        internal static string CUMIPMT => Prefix + "CUMIPMT";
        internal static string CUMPRINC => Prefix + "CUMPRINC";
        /// <summary>
        /// DATE gives "Spreadsheet_DATE". There is no mixed-case Date key in this class; the
        /// validation option uses DataValidationDate and the filter uses DateFilter.
        /// </summary>
        internal static string DATE => Prefix + "DATE";
        internal static string DATEVALUE => Prefix + "DATEVALUE";
        internal static string DAY => Prefix + "DAY";
        internal static string DAYS360 => Prefix + "DAYS360";
        internal static string DB => Prefix + "DB";
        internal static string DDB => Prefix + "DDB";
        internal static string DEC2BIN => Prefix + "DEC2BIN";
        internal static string DECHEX => Prefix + "DECHEX";
        internal static string DEC2OCT => Prefix + "DEC2OCT";
        internal static string DEGREES => Prefix + "DEGREES";
        internal static string DELTA => Prefix + "DELTA";
        internal static string DEVSQ => Prefix + "DEVSQ";
        internal static string DISC => Prefix + "DISC";
        internal static string DOLLAR => Prefix + "DOLLAR";
        internal static string DOLLARDE => Prefix + "DOLLARDE";
        internal static string DOLLARFR => Prefix + "DOLLARFR";
        internal static string DURATION => Prefix + "DURATION";
        internal static string EDATE => Prefix + "EDATE";
        internal static string EFFECT => Prefix + "EFFECT";
        internal static string EOMONTH => Prefix + "EOMONTH";
        internal static string ERF => Prefix + "ERF";
        internal static string ERFC => Prefix + "ERFC";
        /// <summary>
        /// ERRORTYPE is written as one word in both name and literal, so its key is
        /// "Spreadsheet_ERRORTYPE" with nothing between the two words.
        /// </summary>
        internal static string ERRORTYPE => Prefix + "ERRORTYPE";
        internal static string EVEN => Prefix + "EVEN";
        internal static string EXACT => Prefix + "EXACT";
        internal static string EXP => Prefix + "EXP";
        internal static string EXPONDIST => Prefix + "EXPONDIST";
        internal static string FACT => Prefix + "FACT";
        internal static string FACTDOUBLE => Prefix + "FACTDOUBLE";
        internal static string FDIST => Prefix + "FDIST";
        internal static string FIND => Prefix + "FIND";
        internal static string FINDB => Prefix + "FINDB";
        internal static string FINV => Prefix + "FINV";
        internal static string FISHER => Prefix + "FISHER";
        internal static string FISHERINV => Prefix + "FISHERINV";
        internal static string FIXED => Prefix + "FIXED";
        internal static string FLOOR => Prefix + "FLOOR";
        internal static string FORECAST => Prefix + "FORECAST";
        internal static string FV => Prefix + "FV";
        internal static string FVSCHEDULE => Prefix + "FVSCHEDULE";
        internal static string GAMMADIST => Prefix + "GAMMADIST";
        internal static string GAMMAINV => Prefix + "GAMMAINV";
        internal static string GAMMALN => Prefix + "GAMMALN";
        internal static string GCD => Prefix + "GCD";
        internal static string GEOMEAN => Prefix + "GEOMEAN";
        internal static string GESTEP => Prefix + "GESTEP";
        internal static string GROWTH => Prefix + "GROWTH";
        internal static string HARMEAN => Prefix + "HARMEAN";
        internal static string HEX2BIN => Prefix + "HEX2BIN";
        internal static string HEX2DEC => Prefix + "HEX2DEC";
        internal static string HEX2OCT => Prefix + "HEX2OCT";
        internal static string HLOOKUP => Prefix + "HLOOKUP";
        internal static string HOUR => Prefix + "HOUR";
        /// <summary>
        /// HYPERLINKFormula gives "Spreadsheet_HYPERLINKFormula" and Hyperlink above gives
        /// "Spreadsheet_Hyperlink". Even under a case-insensitive comparison the two differ because
        /// of the Formula ending.
        /// </summary>
        internal static string HYPERLINKFormula => Prefix + "HYPERLINKFormula";
        internal static string HYPGEOMDIST => Prefix + "HYPGEOMDIST";
        /// <summary>
        /// IF, IFERROR and IFS have suffixes that begin alike. "Spreadsheet_IF" is a prefix of both
        /// other keys, so only exact matching keeps them apart.
        /// </summary>
        internal static string IF => Prefix + "IF";
        internal static string IFERROR => Prefix + "IFERROR";
        internal static string IFS => Prefix + "IFS";
        /// <summary>
        /// The keys from IMABS to IMSUM share the IM start, and IMAGINARY also begins with it. Each
        /// is still a whole literal of its own.
        /// </summary>
        internal static string IMABS => Prefix + "IMABS";
        internal static string IMAGINARY => Prefix + "IMAGINARY";
        internal static string IMARGUMENT => Prefix + "IMARGUMENT";
        internal static string IMCONJUGATE => Prefix + "IMCONJUGATE";
        internal static string IMCOS => Prefix + "IMCOS";
        internal static string IMDIV => Prefix + "IMDIV";
        internal static string IMEXP => Prefix + "IMEXP";
        internal static string IMLN => Prefix + "IMLN";
        internal static string IMLOG10 => Prefix + "IMLOG10";
        internal static string IMLOG2 => Prefix + "IMLOG2";
        internal static string IMPOWER => Prefix + "IMPOWER";
        internal static string IMPRODUCT => Prefix + "IMPRODUCT";
        internal static string IMREAL => Prefix + "IMREAL";
        internal static string IMSIN => Prefix + "IMSIN";
        internal static string IMSQRT => Prefix + "IMSQRT";
        internal static string IMSUB => Prefix + "IMSUB";
        internal static string IMSUM => Prefix + "IMSUM";
        internal static string INDEX => Prefix + "INDEX";
        internal static string INDIRECT => Prefix + "INDIRECT";
        internal static string INFO => Prefix + "INFO";
        internal static string INT => Prefix + "INT";
        internal static string INTERCEPT => Prefix + "INTERCEPT";
        internal static string INTRATE => Prefix + "INTRATE";
        internal static string IPMT => Prefix + "IPMT";
        internal static string IRR => Prefix + "IRR";
        /// <summary>
        /// The keys from ISBLANK to ISTEXT follow the same rule. ISERR is contained in ISERROR, so
        /// the shorter key must be matched exactly.
        /// </summary>
        internal static string ISBLANK => Prefix + "ISBLANK";
        internal static string ISERR => Prefix + "ISERR";
        internal static string ISERROR => Prefix + "ISERROR";
        internal static string ISEVEN => Prefix + "ISEVEN";
        internal static string ISLOGICAL => Prefix + "ISLOGICAL";
        internal static string ISNA => Prefix + "ISNA";
        internal static string ISNONTEXT => Prefix + "ISNONTEXT";
        internal static string ISNUMBER => Prefix + "ISNUMBER";
        internal static string ISODD => Prefix + "ISODD";
        internal static string ISPMT => Prefix + "ISPMT";
        internal static string ISREF => Prefix + "ISREF";
        internal static string ISTEXT => Prefix + "ISTEXT";
        internal static string KURT => Prefix + "KURT";
        internal static string LAMBDA => Prefix + "LAMBDA";
        internal static string LARGE => Prefix + "LARGE";
        internal static string LCM => Prefix + "LCM";
        /// <summary>
        /// LEFT and LEFTB differ only by a trailing B, as do LEN and LENB, MID and MIDB, REPLACE
        /// and REPLACEB, RIGHT and RIGHTB, and FIND and FINDB. Each needs its own resource entry.
        /// </summary>
        internal static string LEFT => Prefix + "LEFT";
        internal static string LEFTB => Prefix + "LEFTB";
        internal static string LEN => Prefix + "LEN";
        internal static string LENB => Prefix + "LENB";
        internal static string LET => Prefix + "LET";
        internal static string LN => Prefix + "LN";
        internal static string LOG => Prefix + "LOG";
        internal static string LOG10 => Prefix + "LOG10";
        internal static string LOGEST => Prefix + "LOGEST";
        internal static string LOGINV => Prefix + "LOGINV";
        internal static string LOGNORMDIST => Prefix + "LOGNORMDIST";
        internal static string LOOKUP => Prefix + "LOOKUP";
        internal static string LOWER => Prefix + "LOWER";
        internal static string MATCH => Prefix + "MATCH";
        /// <summary>
        /// MAX, MAXA and MAXIFS, and MIN, MINA and MINIFS below, are three-key groups that differ
        /// only in their endings.
        /// </summary>
        internal static string MAX => Prefix + "MAX";
        internal static string MAXA => Prefix + "MAXA";
        internal static string MAXIFS => Prefix + "MAXIFS";
        internal static string MDETERM => Prefix + "MDETERM";
        internal static string MEDIAN => Prefix + "MEDIAN";
        internal static string MID => Prefix + "MID";
        internal static string MIDB => Prefix + "MIDB";
        internal static string MIN => Prefix + "MIN";
        internal static string MINA => Prefix + "MINA";
        internal static string MINIFS => Prefix + "MINIFS";
        internal static string MINUTE => Prefix + "MINUTE";
        internal static string MINVERSE => Prefix + "MINVERSE";
        internal static string MIRR => Prefix + "MIRR";
        internal static string MMULT => Prefix + "MMULT";
        internal static string MOD => Prefix + "MOD";
        internal static string MODE => Prefix + "MODE";
        internal static string MONTH => Prefix + "MONTH";
        internal static string MROUND => Prefix + "MROUND";
        internal static string MULTINOMIAL => Prefix + "MULTINOMIAL";
        /// <summary>
        /// N and NA produce short keys, "Spreadsheet_N" at 13 characters and "Spreadsheet_NA" at
        /// 14. Like every key here, they are read through a property, not a constant.
        /// </summary>
        internal static string N => Prefix + "N";
        internal static string NA => Prefix + "NA";
        internal static string NEGBINOMDIST => Prefix + "NEGBINOMDIST";
        internal static string NETWORKDAYS => Prefix + "NETWORKDAYS";
        internal static string NORMDIST => Prefix + "NORMDIST";
        internal static string NORMINV => Prefix + "NORMINV";
        internal static string NORMSDIST => Prefix + "NORMSDIST";
        internal static string NORMSINV => Prefix + "NORMSINV";
        internal static string NOT => Prefix + "NOT";
        internal static string NOW => Prefix + "NOW";
        internal static string NPER => Prefix + "NPER";
        internal static string NPV => Prefix + "NPV";
        internal static string OCT2BIN => Prefix + "OCT2BIN";
        internal static string OCT2DEC => Prefix + "OCT2DEC";
        internal static string OCT2HEX => Prefix + "OCT2HEX";
        internal static string ODD => Prefix + "ODD";
        internal static string OFFSET => Prefix + "OFFSET";
        /// <summary>
        /// ORFormula returns "Spreadsheet_ORFormula", distinct from "Spreadsheet_OR" returned by
        /// the OR key above.
        /// </summary>
        internal static string ORFormula => Prefix + "ORFormula";
        internal static string PEARSON => Prefix + "PEARSON";
        internal static string PERCENTILE => Prefix + "PERCENTILE";
        internal static string PERCENTRANK => Prefix + "PERCENTRANK";
        internal static string PERMUT => Prefix + "PERMUT";
        internal static string PI => Prefix + "PI";
        internal static string PMT => Prefix + "PMT";
        internal static string POISSON => Prefix + "POISSON";
        internal static string POWER => Prefix + "POWER";
        internal static string PPMT => Prefix + "PPMT";
        internal static string PROB => Prefix + "PROB";
        internal static string PRODUCT => Prefix + "PRODUCT";
        internal static string PROPER => Prefix + "PROPER";
        internal static string PV => Prefix + "PV";
        internal static string QUARTILE => Prefix + "QUARTILE";
        internal static string QUOTIENT => Prefix + "QUOTIENT";
        internal static string RADIANS => Prefix + "RADIANS";
        /// <summary>
        /// RAND and RANDBETWEEN are separate keys. "Spreadsheet_RAND" is a prefix of the other.
        /// </summary>
        internal static string RAND => Prefix + "RAND";
        internal static string RANDBETWEEN => Prefix + "RANDBETWEEN";
        internal static string RANK => Prefix + "RANK";
        internal static string RATE => Prefix + "RATE";
        internal static string RECEIVED => Prefix + "RECEIVED";
        internal static string REPLACE => Prefix + "REPLACE";
        internal static string REPLACEB => Prefix + "REPLACEB";
        internal static string REPT => Prefix + "REPT";
        internal static string RIGHT => Prefix + "RIGHT";
        internal static string RIGHTB => Prefix + "RIGHTB";
        internal static string ROMAN => Prefix + "ROMAN";
        internal static string ROUND => Prefix + "ROUND";
        internal static string ROUNDDOWN => Prefix + "ROUNDDOWN";
        internal static string ROUNDUP => Prefix + "ROUNDUP";
        internal static string ROW => Prefix + "ROW";
        internal static string ROWS => Prefix + "ROWS";
        internal static string RSQ => Prefix + "RSQ";
        /// <summary>
        /// SEARCHFormula differs from the Search key above by more than letter case. SEARCHB on the
        /// next line has no Formula ending, and its literal is exactly "SEARCHB".
        /// </summary>
        internal static string SEARCHFormula => Prefix + "SEARCHFormula";
        internal static string SEARCHB => Prefix + "SEARCHB";
        internal static string SECOND => Prefix + "SECOND";
        internal static string SERIESSUM => Prefix + "SERIESSUM";
        internal static string SIGN => Prefix + "SIGN";
        internal static string SIN => Prefix + "SIN";
        internal static string SINH => Prefix + "SINH";
        internal static string SKEW => Prefix + "SKEW";
        internal static string SLN => Prefix + "SLN";
        internal static string SLOPE => Prefix + "SLOPE";
        /// <summary>
        /// SORTFormula stands before SMALL. Position in the class has no effect on any value, so
        /// order only affects reading.
        /// </summary>
        internal static string SORTFormula => Prefix + "SORTFormula";
        internal static string SMALL => Prefix + "SMALL";
        internal static string SQRT => Prefix + "SQRT";
        internal static string SQRTPI => Prefix + "SQRTPI";
        internal static string STANDARDIZE => Prefix + "STANDARDIZE";
        internal static string STDEV => Prefix + "STDEV";
        internal static string STDEVA => Prefix + "STDEVA";
        internal static string STDEVP => Prefix + "STDEVP";
        internal static string STDEVPA => Prefix + "STDEVPA";
        internal static string STEYX => Prefix + "STEYX";
        internal static string SUBSTITUTE => Prefix + "SUBSTITUTE";
        internal static string SUBTOTAL => Prefix + "SUBTOTAL";
        /// <summary>
        /// SUM returns "Spreadsheet_SUM". SUMIF, SUMPRODUCT, SUMSQ and the SUMX keys begin with the
        /// same 15 characters and are told apart only by their full text.
        /// </summary>
        internal static string SUM => Prefix + "SUM";
        internal static string SUMIF => Prefix + "SUMIF";
        internal static string SUMPRODUCT => Prefix + "SUMPRODUCT";
        internal static string SUMSQ => Prefix + "SUMSQ";
        internal static string SUMX2MY2 => Prefix + "SUMX2MY2";
        internal static string SUMX2PY2 => Prefix + "SUMX2PY2";
        internal static string SUMXMY2 => Prefix + "SUMXMY2";
        internal static string SWITCH => Prefix + "SWITCH";
        internal static string SYD => Prefix + "SYD";
        /// <summary>
        /// T yields "Spreadsheet_T", 13 characters. TAN and TANH follow with longer keys that begin
        /// with the same letter.
        /// </summary>
        internal static string T => Prefix + "T";
        internal static string TAN => Prefix + "TAN";
        internal static string TANH => Prefix + "TANH";
        /// <summary>
        /// TEXTFormula carries the Formula ending and Text above does not, so the two keys differ
        /// in more than letter case. TEXTBEFORE, TEXTJOIN and TEXTSPLIT keep their bare names as
        /// literals.
        /// </summary>
        internal static string TEXTFormula => Prefix + "TEXTFormula";
        internal static string TEXTBEFORE => Prefix + "TEXTBEFORE";
        internal static string TEXTJOIN => Prefix + "TEXTJOIN";
        internal static string TEXTSPLIT => Prefix + "TEXTSPLIT";
        /// <summary>
        /// TIMEFormula and TODAYFormula follow the same rule as TEXTFormula. Each differs from the
        /// Time and Today keys above by its ending.
        /// </summary>
        internal static string TIMEFormula => Prefix + "TIMEFormula";
        internal static string TIMEVALUE => Prefix + "TIMEVALUE";
        internal static string TOCOL => Prefix + "TOCOL";
        internal static string TODAYFormula => Prefix + "TODAYFormula";
        internal static string TOROW => Prefix + "TOROW";
        internal static string TRANSPOSE => Prefix + "TRANSPOSE";
        internal static string TRIM => Prefix + "TRIM";
        internal static string TRIMMEAN => Prefix + "TRIMMEAN";
        internal static string TRUNC => Prefix + "TRUNC";
        internal static string TYPE => Prefix + "TYPE";
        internal static string UNIQUE => Prefix + "UNIQUE";
        internal static string UPPER => Prefix + "UPPER";
        /// <summary>
        /// VALUEFormula gives "Spreadsheet_VALUEFormula" and Value above gives "Spreadsheet_Value".
        /// VALUETOTEXT on the next line is a separate literal.
        /// </summary>
        internal static string VALUEFormula => Prefix + "VALUEFormula";
        internal static string VALUETOTEXT => Prefix + "VALUETOTEXT";
        internal static string VAR => Prefix + "VAR";
        internal static string VARA => Prefix + "VARA";
        internal static string VARP => Prefix + "VARP";
        internal static string VARPA => Prefix + "VARPA";
        internal static string VDB => Prefix + "VDB";
        internal static string VLOOKUP => Prefix + "VLOOKUP";
        internal static string WEEKDAY => Prefix + "WEEKDAY";
        internal static string WEEKNUM => Prefix + "WEEKNUM";
        internal static string WEIBULL => Prefix + "WEIBULL";
        internal static string WORKDAY => Prefix + "WORKDAY";
        internal static string XIRR => Prefix + "XIRR";
        internal static string XLOOKUP => Prefix + "XLOOKUP";
        internal static string XMATCH => Prefix + "XMATCH";
        internal static string YEAR => Prefix + "YEAR";
        internal static string YEARFRAC => Prefix + "YEARFRAC";
        internal static string ZTEST => Prefix + "ZTEST";
        /// <summary>
        /// FALSE and TRUE are ordinary property names, since the C# keywords are lowercase false
        /// and true. They return the strings "Spreadsheet_FALSE" and "Spreadsheet_TRUE", not
        /// Boolean values.
        /// </summary>
        internal static string FALSE => Prefix + "FALSE";
        internal static string TRUE => Prefix + "TRUE";
        /// <summary>
        /// function and operation use lowercase property names and lowercase literals, giving
        /// "Spreadsheet_function" and "Spreadsheet_operation". The lowercase letters are part of
        /// each key, so a capitalized resource name would not match an exact comparison.
        /// </summary>
        internal static string function => Prefix + "function";
        internal static string operation => Prefix + "operation";
        /// <summary>
        /// Formulas, CalculationOption, Automatic, Manual and the two calculate keys only name
        /// texts. No calculation mode is held or switched in this class.
        /// </summary>
        internal static string Formulas => Prefix + "Formulas";
        internal static string CalculationOption => Prefix + "CalculationOption";
        internal static string Automatic => Prefix + "Automatic";
        internal static string Manual => Prefix + "Manual";
        internal static string CalculateSheet => Prefix + "CalculateSheet";
        internal static string Calculatebook => Prefix + "Calculatebook";
        internal static string Undo => Prefix + "Undo";
        internal static string Redo => Prefix + "Redo";
        /// <summary>
        /// FontSize belongs with Font and FontColor above. Its position after Undo and Redo has no
        /// effect on its value.
        /// </summary>
        internal static string FontSize => Prefix + "FontSize";
        internal static string UnsupportedFile => Prefix + "UnsupportedFile";
        internal static string CircularReference => Prefix + "CircularReference";
        internal static string WebPage => Prefix + "WebPage";
        internal static string ThisDocument => Prefix + "ThisDocument";
        internal static string DisplayText => Prefix + "DisplayText";
        internal static string Url => Prefix + "Url";
        internal static string Sheet => Prefix + "Sheet";
        internal static string ReferenceCell => Prefix + "ReferenceCell";
        /// <summary>
        /// DataLimitExceed and FileLimitExceed hold no limit value. The class returns only key
        /// text, and any figure in a message is not part of it.
        /// </summary>
        internal static string DataLimitExceed => Prefix + "DataLimitExceed";
        internal static string FileLimitExceed => Prefix + "FileLimitExceed";
        internal static string PasswordPrompt => Prefix + "PasswordPrompt";
        internal static string View => Prefix + "View";
        /// <summary>
        /// MergeCell, MergeCellDialog and MergeCellSize begin alike, and MergeCells further down
        /// differs from MergeCell only by a trailing s. Each needs an exact match.
        /// </summary>
        internal static string MergeCell => Prefix + "MergeCell";
        internal static string MergeCellDialog => Prefix + "MergeCellDialog";
        internal static string MergeCellSize => Prefix + "MergeCellSize";
        internal static string MergeCenter => Prefix + "MergeCenter";
        internal static string MergeAcross => Prefix + "MergeAcross";
        internal static string MergeCells => Prefix + "MergeCells";
        internal static string UnMergeCells => Prefix + "UnMergeCells";
        /// <summary>
        /// The border keys from Borders to VerticalBorders are independent literals. Borders and
        /// AllBorders are two different keys.
        /// </summary>
        internal static string Borders => Prefix + "Borders";
        internal static string RightBorder => Prefix + "RightBorder";
        internal static string BottomBorder => Prefix + "BottomBorder";
        internal static string CopyCells => Prefix + "CopyCells";
        internal static string FillSeries => Prefix + "FillSeries";
        internal static string FillFormattingOnly => Prefix + "FillFormattingOnly";
        internal static string FillWithoutFormatting => Prefix + "FillWithoutFormatting";
        internal static string TopBorder => Prefix + "TopBorder";
        internal static string LeftBorder => Prefix + "LeftBorder";
        internal static string NoBorder => Prefix + "NoBorder";
        internal static string AllBorders => Prefix + "AllBorders";
        internal static string OutsideBorders => Prefix + "OutsideBorders";
        internal static string InsideBorders => Prefix + "InsideBorders";
        internal static string HorizontalBorders => Prefix + "HorizontalBorders";
        internal static string VerticalBorders => Prefix + "VerticalBorders";
        internal static string BorderColor => Prefix + "BorderColor";
        internal static string BorderStyle => Prefix + "BorderStyle";
        /// <summary>
        /// Thin, Medium, Thick, Dotted, Dashed and Double are style-name keys. Double is a legal
        /// property name because it is not the keyword double, and it holds a string key, not a
        /// number.
        /// </summary>
        internal static string Thin => Prefix + "Thin";
        internal static string Medium => Prefix + "Medium";
        internal static string Thick => Prefix + "Thick";
        internal static string Dotted => Prefix + "Dotted";
        internal static string Dashed => Prefix + "Dashed";
        internal static string Double => Prefix + "Double";
        /// <summary>
        /// ShowGridlines and HideGridlines differ from the chart key Gridlines further down, which
        /// returns the bare "Spreadsheet_Gridlines".
        /// </summary>
        internal static string ShowGridlines => Prefix + "ShowGridlines";
        internal static string HideGridlines => Prefix + "HideGridlines";
        internal static string CommaSeparatedValues => Prefix + "CommaSeparatedValues";
        /// <summary>
        /// Data validation keys start here. The option keys Any, WholeNumber, Decimal and List are
        /// bare words, while the date option is DataValidationDate, distinct from the DATE function
        /// key.
        /// </summary>
        internal static string DataValidation => Prefix + "DataValidation";
        internal static string Any => Prefix + "Any";
        internal static string WholeNumber => Prefix + "WholeNumber";
        /// <summary>
        /// Decimal, like Double, is a property name here rather than the decimal keyword, and
        /// returns the string "Spreadsheet_Decimal".
        /// </summary>
        internal static string Decimal => Prefix + "Decimal";
        internal static string DataValidationDate => Prefix + "DataValidationDate";
        internal static string TextLength => Prefix + "TextLength";
        internal static string List => Prefix + "List";
        internal static string NotBetween => Prefix + "NotBetween";
        internal static string DataValidationCellRange => Prefix + "DataValidationCellRange";
        internal static string DataValidationEnterCellRange => Prefix + "DataValidationEnterCellRange";
        internal static string DataValidationAllow => Prefix + "DataValidationAllow";
        internal static string DataValidationData => Prefix + "DataValidationData";
        internal static string DataValidationMinimum => Prefix + "DataValidationMinimum";
        internal static string DataValidationMaximum => Prefix + "DataValidationMaximum";
        internal static string DataValidationSource => Prefix + "DataValidationSource";
        internal static string DataValidationFormula => Prefix + "DataValidationFormula";
        internal static string DataValidationInCellDropdown => Prefix + "DataValidationInCellDropdown";
        internal static string DataValidationIgnoreBlank => Prefix + "DataValidationIgnoreBlank";
        internal static string Apply => Prefix + "Apply";
        /// <summary>
        /// DataValidationMustEnterAValue through DataValidationValidFormula are message keys. None
        /// carries a limit, range or formula; they return only their names.
        /// </summary>
        internal static string DataValidationMustEnterAValue => Prefix + "DataValidationMustEnterAValue";
        internal static string DataValidationMaximumGreaterThanMinimum => Prefix + "DataValidationMaximumGreaterThanMinimum";
        internal static string DataValidationListLengthLimit => Prefix + "DataValidationListLengthLimit";
        internal static string DataValidationListSourceSingleRowOrColumn => Prefix + "DataValidationListSourceSingleRowOrColumn";
        internal static string DataValidationNamedRangeNotFound => Prefix + "DataValidationNamedRangeNotFound";
        internal static string DataValidationValidFormula => Prefix + "DataValidationValidFormula";
        internal static string HighlightInvalidData => Prefix + "HighlightInvalidData";
        internal static string ClearHighlight => Prefix + "ClearHighlight";
        internal static string ClearValidation => Prefix + "ClearValidation";
        internal static string ExtendValidationWarning => Prefix + "ExtendValidationWarning";
        internal static string EditValidationError => Prefix + "EditValidationError";
        internal static string MultipleValidationWarning => Prefix + "MultipleValidationWarning";
        /// <summary>
        /// Yes, No and Retry are short answer keys. "Spreadsheet_No" is a prefix of
        /// "Spreadsheet_None", "Spreadsheet_NoResult" and other keys, so it must be matched
        /// exactly.
        /// </summary>
        internal static string Yes => Prefix + "Yes";
        internal static string No => Prefix + "No";
        internal static string Retry => Prefix + "Retry";
        /// <summary>
        /// WholeNumberError, DecimalError, DateError, TimeError and TextLengthError each add Error
        /// to a word that also has a key of its own. For example, "Spreadsheet_DecimalError" is
        /// separate from "Spreadsheet_Decimal".
        /// </summary>
        internal static string WholeNumberError => Prefix + "WholeNumberError";
        internal static string DecimalError => Prefix + "DecimalError";
        internal static string DateError => Prefix + "DateError";
        internal static string TimeError => Prefix + "TimeError";
        internal static string TextLengthError => Prefix + "TextLengthError";
        internal static string DataValidationGeneralError => Prefix + "DataValidationGeneralError";
        internal static string ConditionalFormatting => Prefix + "ConditionalFormatting";
        internal static string HighlightCellsRules => Prefix + "HighlightCellsRules";
        internal static string TopBottomRules => Prefix + "TopBottomRules";
        internal static string DataBars => Prefix + "DataBars";
        internal static string ColorScales => Prefix + "ColorScales";
        internal static string IconSets => Prefix + "IconSets";
        internal static string ClearRules => Prefix + "ClearRules";
        internal static string ClearRulesFromSelectedCells => Prefix + "ClearRulesFromSelectedCells";
        internal static string ClearRulesFromEntireSheet => Prefix + "ClearRulesFromEntireSheet";
        /// <summary>
        /// GreaterThanDot, LessThanDot and BetweenDot are separate from GreaterThan, LessThan and
        /// Between above. The Dot ending is literal text in the key, for example
        /// "Spreadsheet_GreaterThanDot".
        /// </summary>
        internal static string GreaterThanDot => Prefix + "GreaterThanDot";
        internal static string LessThanDot => Prefix + "LessThanDot";
        internal static string BetweenDot => Prefix + "BetweenDot";
        internal static string EqualTo => Prefix + "EqualTo";
        internal static string TextThatContains => Prefix + "TextThatContains";
        internal static string ADateOccurring => Prefix + "ADateOccurring";
        internal static string DuplicateValues => Prefix + "DuplicateValues";
        /// <summary>
        /// The 10 in Top10Items, Top10Percent and the two Bottom keys is literal text. No property
        /// here takes a parameter, so no count is ever filled into a key.
        /// </summary>
        internal static string Top10Items => Prefix + "Top10Items";
        internal static string Top10Percent => Prefix + "Top10Percent";
        internal static string Bottom10Items => Prefix + "Bottom10Items";
        internal static string Bottom10Percent => Prefix + "Bottom10Percent";
        internal static string AboveAverage => Prefix + "AboveAverage";
        internal static string BelowAverage => Prefix + "BelowAverage";
        /// <summary>
        /// The keys from FormatCellsGreaterThan to FormatCellsRankIn all begin with the text of
        /// FormatCells above. FormatCellsContain is a prefix of FormatCellsContainText, so the two
        /// need exact matching.
        /// </summary>
        internal static string FormatCellsGreaterThan => Prefix + "FormatCellsGreaterThan";
        internal static string FormatCellsLessThan => Prefix + "FormatCellsLessThan";
        internal static string FormatCellsBetween => Prefix + "FormatCellsBetween";
        internal static string FormatCellsEqualTo => Prefix + "FormatCellsEqualTo";
        internal static string FormatCellsContainText => Prefix + "FormatCellsContainText";
        internal static string FormatCellsContain => Prefix + "FormatCellsContain";
        internal static string FormatCellsAboveAverage => Prefix + "FormatCellsAboveAverage";
        internal static string FormatCellsBelowAverage => Prefix + "FormatCellsBelowAverage";
        internal static string FormatCellsDateOccurring => Prefix + "FormatCellsDateOccurring";
        internal static string FormatCellsRankIn => Prefix + "FormatCellsRankIn";
        internal static string LightRedFillDarkRedText => Prefix + "LightRedFillDarkRedText";
        internal static string YellowFillDarkYellowText => Prefix + "YellowFillDarkYellowText";
        internal static string GreenFillDarkGreenText => Prefix + "GreenFillDarkGreenText";
        internal static string RedFill => Prefix + "RedFill";
        internal static string RedText => Prefix + "RedText";
        internal static string UniqueValues => Prefix + "UniqueValues";
        /// <summary>
        /// AndKeyword is a third key for the word and. "Spreadsheet_AndKeyword" differs from both
        /// "Spreadsheet_AND" and "Spreadsheet_ANDFormula" by its ending.
        /// </summary>
        internal static string AndKeyword => Prefix + "AndKeyword";
        internal static string WithKeyword => Prefix + "WithKeyword";
        /// <summary>
        /// Each Title key pairs with a key above that lacks the ending. For example,
        /// DuplicateValues and DuplicateValuesTitle give two separate resource names for the same
        /// rule.
        /// </summary>
        internal static string DuplicateValuesTitle => Prefix + "DuplicateValuesTitle";
        internal static string Top10ItemsTitle => Prefix + "Top10ItemsTitle";
        internal static string Top10PercentTitle => Prefix + "Top10PercentTitle";
        internal static string Bottom10ItemsTitle => Prefix + "Bottom10ItemsTitle";
        internal static string Bottom10PercentTitle => Prefix + "Bottom10PercentTitle";
        internal static string AboveAverageTitle => Prefix + "AboveAverageTitle";
        internal static string BelowAverageTitle => Prefix + "BelowAverageTitle";
        internal static string ADateOccurringTitle => Prefix + "ADateOccurringTitle";
        /// <summary>
        /// FindAndReplace and FindAndReplaceTooltip are two keys. The second is the first plus
        /// Tooltip, written out in full in its own literal.
        /// </summary>
        internal static string FindAndReplace => Prefix + "FindAndReplace";
        internal static string FindAndReplaceTooltip => Prefix + "FindAndReplaceTooltip";
        internal static string FindWhat => Prefix + "FindWhat";
        internal static string FindValue => Prefix + "FindValue";
        internal static string ReplaceWith => Prefix + "ReplaceWith";
        internal static string ReplaceValue => Prefix + "ReplaceValue";
        internal static string SearchWithin => Prefix + "SearchWithin";
        internal static string WorkbookValue => Prefix + "WorkbookValue";
        internal static string SearchBy => Prefix + "SearchBy";
        internal static string ByRows => Prefix + "ByRows";
        internal static string ByColumns => Prefix + "ByColumns";
        internal static string MatchEntireCell => Prefix + "MatchEntireCell";
        internal static string FindPrevious => Prefix + "FindPrevious";
        internal static string FindNext => Prefix + "FindNext";
        internal static string ReplaceButton => Prefix + "ReplaceButton";
        internal static string ReplaceAll => Prefix + "ReplaceAll";
        /// <summary>
        /// FindValidation and ReplaceAllValidation are message keys whose suffixes join two words
        /// that also have keys of their own. Each is still one literal.
        /// </summary>
        internal static string FindValidation => Prefix + "FindValidation";
        internal static string ReplaceAllValidation => Prefix + "ReplaceAllValidation";
        /// <summary>
        /// Chart keys start here. ChartColumn, ChartLeft and ChartRight have Chart in the literal,
        /// so "Spreadsheet_ChartLeft" stays separate from AlignLeft and InsertLeft, while Top,
        /// Bottom and Center are bare words.
        /// </summary>
        internal static string Chart => Prefix + "Chart";
        internal static string Bar => Prefix + "Bar";
        internal static string Area => Prefix + "Area";
        internal static string Pie => Prefix + "Pie";
        internal static string PieDougnut => Prefix + "PieDougnut";
        internal static string Line => Prefix + "Line";
        internal static string Scatter => Prefix + "Scatter";
        internal static string ChartColumn => Prefix + "ChartColumn";
        internal static string ChartDesign => Prefix + "ChartDesign";
        internal static string AddChartElement => Prefix + "AddChartElement";
        internal static string Axes => Prefix + "Axes";
        internal static string PrimaryHorizontal => Prefix + "PrimaryHorizontal";
        internal static string PrimaryVertical => Prefix + "PrimaryVertical";
        internal static string AxisTitles => Prefix + "AxisTitles";
        internal static string ChartTitle => Prefix + "ChartTitle";
        /// <summary>
        /// None returns "Spreadsheet_None". It is a string key like the rest, not an enum member.
        /// </summary>
        internal static string None => Prefix + "None";
        internal static string AboveChart => Prefix + "AboveChart";
        internal static string Gridlines => Prefix + "Gridlines";
        internal static string PrimaryMajorHorizontal => Prefix + "PrimaryMajorHorizontal";
        internal static string PrimaryMinorHorizontal => Prefix + "PrimaryMinorHorizontal";
        internal static string PrimaryMinorVertical => Prefix + "PrimaryMinorVertical";
        internal static string PrimaryMajorVertical => Prefix + "PrimaryMajorVertical";
        internal static string Legends => Prefix + "Legends";
        internal static string Top => Prefix + "Top";
        internal static string Bottom => Prefix + "Bottom";
        internal static string ChartLeft => Prefix + "ChartLeft";
        internal static string ChartRight => Prefix + "ChartRight";
        internal static string DataLabels => Prefix + "DataLabels";
        internal static string Center => Prefix + "Center";
        internal static string InsideEnd => Prefix + "InsideEnd";
        internal static string InsideBase => Prefix + "InsideBase";
        internal static string OutsideEnd => Prefix + "OutsideEnd";
        internal static string SwitchRowColumn => Prefix + "SwitchRowColumn";
        internal static string ChartType => Prefix + "ChartType";
        /// <summary>
        /// AxisTitleDialogHeaderTitle, HorizontalAxisTitle, VerticalAxisTitle and
        /// AxisTitlePlaceholder all differ from AxisTitles above. AxisTitles ends in s and is a
        /// separate literal.
        /// </summary>
        internal static string AxisTitleDialogHeaderTitle => Prefix + "AxisTitleDialogHeaderTitle";
        internal static string HorizontalAxisTitle => Prefix + "HorizontalAxisTitle";
        internal static string VerticalAxisTitle => Prefix + "VerticalAxisTitle";
        internal static string AxisTitlePlaceholder => Prefix + "AxisTitlePlaceholder";
        /// <summary>
        /// The theme keys from here to the end follow the same pattern. Each dark or numbered
        /// variant is its own literal rather than being derived from the base name, so each needs
        /// its own resource entry.
        /// </summary>
        internal static string Material => Prefix + "Material";
        internal static string Fabric => Prefix + "Fabric";
        internal static string Bootstrap => Prefix + "Bootstrap";
        internal static string HighContrastLight => Prefix + "HighContrastLight";
        internal static string MaterialDark => Prefix + "MaterialDark";
        internal static string FabricDark => Prefix + "FabricDark";
        internal static string HighContrast => Prefix + "HighContrast";
        internal static string BootstrapDark => Prefix + "BootstrapDark";
        internal static string Bootstrap4 => Prefix + "Bootstrap4";
        internal static string Bootstrap5 => Prefix + "Bootstrap5";
        internal static string Bootstrap5Dark => Prefix + "Bootstrap5Dark";
        internal static string Tailwind => Prefix + "Tailwind";
        internal static string TailwindDark => Prefix + "TailwindDark";
        internal static string Tailwind3 => Prefix + "Tailwind3";
        internal static string Tailwind3Dark => Prefix + "Tailwind3Dark";
        internal static string Fluent => Prefix + "Fluent";
        internal static string FluentDark => Prefix + "FluentDark";
        internal static string Fluent2 => Prefix + "Fluent2";
        internal static string Fluent2Dark => Prefix + "Fluent2Dark";
        internal static string Material3 => Prefix + "Material3";
        /// <summary>
        /// This is the last key. A new key only needs a new property in the same
        /// Prefix-plus-literal form; there is no list or registry in this class to update.
        /// </summary>
        internal static string Material3Dark => Prefix + "Material3Dark";
    }
}

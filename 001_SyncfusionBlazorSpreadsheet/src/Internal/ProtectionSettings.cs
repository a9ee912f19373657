/*
 * Sheet protection permissions held as plain booleans and converted to and from XlsIO's
 * ExcelSheetProtection flag set. ToExcelSheetProtection ORs in one flag for each true property.
 * FromExcelSheetProtection sets each property by testing its flag, so converting settings to flags
 * and back returns the same ten values. Selecting locked and unlocked cells is allowed by default,
 * and every other action is not. Flags outside these ten are dropped when reading from XlsIO and
 * are never produced when writing to it.
 */
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// A new instance with default values converts to LockedCells | UnLockedCells only.
    /// </summary>
    internal class ProtectionSettings
    {
        /// <summary>
        /// Gets or sets whether locked cells can be selected.
        /// </summary>
        public bool SelectLockedCells { get; set; } = true;

        /// <summary>
        /// Gets or sets whether unlocked cells can be selected.
        /// </summary>
        public bool SelectUnlockedCells { get; set; } = true;

        /// <summary>
        /// Gets or sets whether cell formatting can be changed.
        /// </summary>
        public bool FormatCells { get; set; }

        /// <summary>
        /// Gets or sets whether column formatting can be changed.
        /// </summary>
        public bool FormatColumns { get; set; }

        /// <summary>
        /// Gets or sets whether row formatting can be changed.
        /// </summary>
        public bool FormatRows { get; set; }

        /// <summary>
        /// Gets or sets whether columns can be inserted.
        /// </summary>
        public bool InsertColumns { get; set; }

        /// <summary>
        /// Gets or sets whether rows can be inserted.
        /// </summary>
        public bool InsertRows { get; set; }

        /// <summary>
        /// Gets or sets whether hyperlinks can be inserted.
        /// </summary>
        public bool InsertHyperlinks { get; set; }

        /// <summary>
        /// Gets or sets whether sorting is allowed.
        /// </summary>
        public bool Sort { get; set; }

        /// <summary>
        /// Gets or sets whether filtering is allowed.
        /// </summary>
        public bool Filter { get; set; }

        /// <summary>
        /// Converts the settings to XlsIO's ExcelSheetProtection enum.
        /// </summary>
        /// <returns>The equivalent <see cref="ExcelSheetProtection"/> flags.</returns>
        internal ExcelSheetProtection ToExcelSheetProtection()
        {
            // Starting from zero, the empty flag set, means an all-false settings object returns
            // no flags.
            ExcelSheetProtection flags = 0;

            // The two Select properties map to LockedCells and UnLockedCells. The other properties
            // map to flags of matching names, except Sort and Filter, which map to Sorting and
            // Filtering.
            if (this.SelectLockedCells)
            {
                flags |= ExcelSheetProtection.LockedCells;
            }

            if (this.SelectUnlockedCells)
            {
                flags |= ExcelSheetProtection.UnLockedCells;
            }

            if (this.FormatCells)
            {
                flags |= ExcelSheetProtection.FormatCells;
            }

            if (this.FormatColumns)
            {
                flags |= ExcelSheetProtection.FormatColumns;
            }

            if (this.FormatRows)
            {
                flags |= ExcelSheetProtection.FormatRows;
            }

            if (this.InsertColumns)
            {
                flags |= ExcelSheetProtection.InsertColumns;
            }

            if (this.InsertRows)
            {
                flags |= ExcelSheetProtection.InsertRows;
            }

            if (this.InsertHyperlinks)
            {
                flags |= ExcelSheetProtection.InsertHyperlinks;
            }

            if (this.Sort)
            {
                flags |= ExcelSheetProtection.Sorting;
            }

            if (this.Filter)
            {
                flags |= ExcelSheetProtection.Filtering;
            }

            // Example: with SelectLockedCells, SelectUnlockedCells and Sort true, the result is
            // LockedCells | UnLockedCells | Sorting.
            return flags;
        }

        /// <summary>
        /// Creates a new <see cref="ProtectionSettings"/> instance from the specified <see cref="ExcelSheetProtection"/> flags.
        /// </summary>
        /// <param name="protection">The ExcelSheetProtection flags to convert.</param>
        /// <returns>A new <see cref="ProtectionSettings"/> instance with properties set according to the specified flags.</returns>
        internal static ProtectionSettings FromExcelSheetProtection(ExcelSheetProtection protection)
        {
            // Each property is true only when its flag's bit is set in the input. An input of 0
            // therefore gives all false, including the two selection permissions that default to
            // true in a new instance. Bits matching none of the ten flags are ignored.
            return new ProtectionSettings
            {
                SelectLockedCells = (protection & ExcelSheetProtection.LockedCells) != 0,
                SelectUnlockedCells = (protection & ExcelSheetProtection.UnLockedCells) != 0,
                FormatCells = (protection & ExcelSheetProtection.FormatCells) != 0,
                FormatColumns = (protection & ExcelSheetProtection.FormatColumns) != 0,
                FormatRows = (protection & ExcelSheetProtection.FormatRows) != 0,
                InsertColumns = (protection & ExcelSheetProtection.InsertColumns) != 0,
                InsertRows = (protection & ExcelSheetProtection.InsertRows) != 0,
                InsertHyperlinks = (protection & ExcelSheetProtection.InsertHyperlinks) != 0,
                Sort = (protection & ExcelSheetProtection.Sorting) != 0,
                Filter = (protection & ExcelSheetProtection.Filtering) != 0
            };
        }
    }
}

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// User can able to show the pivot table data organizing into pages with the pageSettings in PivotEngine. 
    /// It is the important property of engine which allows the user to split the entire data into simple pivot table called pages. 
    /// </summary>
    public class PageSettings
    {
        /// <summary>
        /// Gets or sets currentColumnPage.
        /// </summary>
        /// <summary>
        /// Sets the current page of the columns.
        /// </summary>
        public int CurrentColumnPage { get; set; } = 1;

        /// <summary>
        /// Gets or sets columnPageSize.
        /// </summary>
        /// <summary>
        /// Sets the number of columns available a page.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

        /// <summary>
        /// Gets or sets currentRowPage.
        /// </summary>
        /// <summary>
        /// Sets the current page of the rows.
        /// </summary>
        public int CurrentRowPage { get; set; } = 1;

        /// <summary>
        /// Gets or sets rowPageSize.
        /// </summary>
        /// <summary>
        /// Sets the number of rows available in a page.
        /// </summary>
        public int RowPageSize { get; set; } = 5;
    }
}

/*
 * Holds separate query strings for the row axis and the column axis.
 */
namespace Syncfusion.Pivot.Engine
{
    internal class PagingQuery
    {
        internal string RowQuery { get; set; }
        internal string ColumnQuery { get; set; }
    }
}

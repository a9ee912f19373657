/*
 * Tracks paging state for rows and columns: member, value and page counts, first levels, start and
 * end positions, and two flags. One flag says whether a page fits its limit; the other says
 * whether the column header buffer has been calculated. All fields are plain ints and bools with
 * no checks, so nothing here keeps positions within their counts.
 */
using System.ComponentModel;

namespace Syncfusion.Pivot.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PageInfo
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int MemberCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PageInLimit { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int EndPosition { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RemoveCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ColumnHeaderBufferCalculated { get; set; }
        
        /// <summary>
        /// Row and column fields come as parallel pairs, and each defaults to 0 until it is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ColumnValuesLength { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RowValuesLength { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ColumnCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RowCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ColumnPageCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RowPageCount { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ColumnFirstLevel { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RowFirstLevel { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int RowStartPosition { get; set; }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ColumnStartPosition { get; set; }
    }
}

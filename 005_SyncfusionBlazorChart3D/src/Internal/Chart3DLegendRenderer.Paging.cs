/*
 * Legend paging: the page-up and page-down buttons move the legend one page.
 */
namespace Syncfusion.Blazor.Chart3D.Internal
{
    public partial class Chart3DLegendRenderer
    {
        /// <summary>Shows the previous page (<paramref name="pageUp"/>) or the next one, when there is one.</summary>
        internal void ChangePage(bool pageUp)
        {
            SvgText pageNumber = SvgRenderer?.TextElementList?.Find(element => element.Id == PageNumberID);
            if (pageUp && CurrentPageNumber > 1)
            {
                TranslatePage(CurrentPageNumber - 2, CurrentPageNumber - 1, pageNumber);
            }
            else if (!pageUp && CurrentPageNumber < TotalPageCount)
            {
                TranslatePage(CurrentPageNumber, CurrentPageNumber + 1, pageNumber);
            }
        }
    }
}

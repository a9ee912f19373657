/*
 * Formats the recording statistics a parent passes in as display strings for a five-item strip.
 * While Disabled is set, every value reads "NA". Min, max and sigma also read "NA" when PointCount
 * is zero. Hover highlighting belongs to the parent: the component forwards mouse enter and leave
 * through callbacks and gets the highlight flags back as parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Frontend.Web.Components.Pages.RecordingTool
{
    public partial class RecordingTool_Statistics
    {
        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string DurationText { get; set; } = string.Empty;

        [Parameter]
        public double MinYValue { get; set; }

        [Parameter]
        public double MaxYValue { get; set; }

        [Parameter]
        public double SigmaValue { get; set; }

        [Parameter]
        public bool IsThreeSigmaEnabled { get; set; }

        [Parameter]
        public bool IsCounts { get; set; }

        [Parameter]
        public int PointCount { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnHighlightMinValue { get; set; }

        [Parameter]
        public bool IsMinHighlighted { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClearMinValueHighlight { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnHighlightMaxValue { get; set; }

        [Parameter]
        public bool IsMaxHighlighted { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClearMaxValueHighlight { get; set; }

        /// <summary>
        /// Only the label switches between 3σ and 1σ; SigmaValue is shown as passed in.
        /// </summary>
        private string SigmaLabelPrefix => IsThreeSigmaEnabled ? "3" : "1";

        private string FormattedDurationText => Disabled ? "NA" : DurationText;

        private string FormattedPointCount => Disabled ? "NA" : PointCount.ToString();

        /// <summary>
        /// IsCounts chooses the whole-number format "0" for count data, otherwise up to two
        /// decimals; e.g. 3.14159 shows as "3" for counts or "3.14" otherwise.
        /// </summary>
        private string FormattedMinYValue => Disabled || PointCount == 0
            ? "NA"
            : MinYValue.ToString(IsCounts ? "0" : "0.##");

        private string FormattedMaxYValue => Disabled || PointCount == 0
            ? "NA"
            : MaxYValue.ToString(IsCounts ? "0" : "0.##");

        /// <summary>
        /// Sigma gets finer precision: up to three decimals for counts and a fixed six otherwise,
        /// e.g. 0.5 shows as "0.5" or "0.500000".
        /// </summary>
        private string FormattedSigmaValue => Disabled || PointCount == 0
            ? "NA"
            : SigmaValue.ToString(IsCounts ? "0.###" : "0.000000");

        /// <summary>
        /// The highlighted variant adds the class that turns the value orange.
        /// </summary>
        private string GetInteractiveValueClass(bool isHighlighted)
        {
            return isHighlighted
                ? "statistics-value statistics-value-interactive statistics-value-highlighted"
                : "statistics-value statistics-value-interactive";
        }
    }
}

/*
 * Shows a modal dialog for editing either a chart's title or one of its primary axis titles,
 * driven by the spreadsheet's event aggregator. A "ShowChartAxisTitleDialog" event carrying a
 * chart id and an axis key stores both, reads the current text from the parent's chart controller
 * to prefill the input, and turns the dialog on. The input writes back to _axisTitle when it
 * commits, and the OK button sends that text to the controller as either a chart title or an axis
 * title before closing. Closing only flips the shown flag and clears the text, so the whole dialog
 * drops out of the render tree until the next event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spreadsheet.Internal;
using System;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the SpreadsheetChartAxisTitleDialog component in Blazor Spreadsheet control.
    /// </summary>
    public class SpreadsheetChartAxisTitleDialog : ComponentBase
    {
        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree whenever the dialog is
        /// rendered.
        /// </summary>
        private SfDialog _dialogInstance;

        /// <summary>
        /// Supplied by the enclosing SfSpreadsheet as a cascading value; the render tree, localizer
        /// lookups, chart controller calls and the event subscription all dereference it without a
        /// null check, so it must be present before OnInitialized runs.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }

        /// <summary>
        /// Gates the whole render: false means BuildRenderTree emits nothing. The show event sets
        /// it true, and CloseDialog or the dialog's VisibleChanged callback set it false.
        /// </summary>
        private bool _isShowDialog { get; set; }

        /// <summary>
        /// Id of the chart being edited, taken from the first item of the show event's tuple and
        /// passed to every chart controller call.
        /// </summary>
        private string _chartId = string.Empty;
        /// <summary>
        /// Axis key from the show event; it is matched case-insensitively against "ChartTitle" and
        /// "PrimaryVertical", and any other non-empty value is treated as the horizontal axis.
        /// </summary>
        private string _axis = string.Empty;
        /// <summary>
        /// Text shown in the input; prefilled from the chart, updated by the input's change binder,
        /// and sent to the controller on OK.
        /// </summary>
        private string _axisTitle = string.Empty;

        /// <summary>
        /// Renders the chart axis title dialog while it is shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early keeps SfDialog out of the tree entirely while hidden, so each open
            // renders a new dialog component.
            if (!_isShowDialog)
            {
                return;
            }

            // Sequence numbers are fixed literals per call site; Blazor's diff matches frames
            // across renders by them, so each must stay constant and unique within this method.
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CssClass", "e-chart-axis-title-dlg");
            builder.AddComponentParameter(2, "AllowDragging", true);
            builder.AddComponentParameter(3, "ShowCloseIcon", true);
            builder.AddComponentParameter(4, "IsModal", true);
            builder.AddComponentParameter(5, "CloseOnEscape", true);
            builder.AddComponentParameter(6, "Width", "375px");
            // Scopes the modal to the spreadsheet's root element by id selector, e.g. an ID of
            // "spreadsheet1" gives "#spreadsheet1".
            builder.AddComponentParameter(7, "Target", "#" + _parent.ID);
            builder.AddComponentParameter(8, "Visible", _isShowDialog);
            // Keeps the local flag in step when the dialog hides itself, so the next render drops
            // it from the tree.
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
            {
                _isShowDialog = value;
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogPositionData>(11);
                dialogBuilder.AddComponentParameter(12, "X", "center");
                dialogBuilder.AddComponentParameter(13, "Y", "center");
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(14);
                dialogBuilder.AddComponentParameter(15, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogEvents>(16);
                dialogBuilder.AddComponentParameter(17, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, (BeforeCloseEventArgs args) =>
                {
                    // Only closes flagged as user interaction clear the state here; other closes
                    // leave it to VisibleChanged.
                    if (args.IsInteracted)
                    {
                        CloseDialog();
                    }
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogTemplates>(18);
                dialogBuilder.AddAttribute(19, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(20, "div");
                    headerBuilder.AddContent(21, GetDialogHeader());
                    headerBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(22, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(23, "div");
                    contentBuilder.AddAttribute(24, "class", "e-chart-axis-title-dialog");

                    contentBuilder.OpenElement(25, "div");
                    contentBuilder.AddAttribute(26, "class", "e-chart-axis-title-head");
                    contentBuilder.OpenElement(27, "p");
                    contentBuilder.AddAttribute(28, "class", "e-header");
                    contentBuilder.AddContent(29, GetDialogHeaderTitle());
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(30, "div");
                    contentBuilder.AddAttribute(31, "class", "e-input-group");
                    contentBuilder.OpenElement(32, "input");
                    contentBuilder.AddAttribute(33, "class", "e-input e-chart-axis-title-text");
                    contentBuilder.AddAttribute(34, "type", "text");
                    contentBuilder.AddAttribute(35, "placeholder", _parent.Localizer.GetText(SpreadsheetLocaleKeys.AxisTitlePlaceholder));
                    contentBuilder.AddAttribute(36, "value", BindConverter.FormatValue(_axisTitle));
                    // Bound on change rather than on input, so _axisTitle updates when the box
                    // commits (blur or Enter), not on every keystroke.
                    contentBuilder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this, (string value) =>
                    {
                        _axisTitle = value;
                    }, _axisTitle));
                    // Tells the renderer this binder updates the "value" attribute, so the DOM
                    // value stays in step with _axisTitle across renders.
                    contentBuilder.SetUpdatesAttributeName("value");
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(38, "FooterTemplate", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenComponent<SfButton>(39);
                    footerBuilder.AddComponentParameter(40, "CssClass", "e-control e-btn e-lib e-primary e-flat");
                    footerBuilder.AddComponentParameter(41, "Content", _parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                    // OK applies the title through HandleOkClick; the Cancel button below only
                    // closes, without touching the chart.
                    footerBuilder.AddComponentParameter(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOkClick));
                    footerBuilder.CloseComponent();

                    footerBuilder.OpenComponent<SfButton>(43);
                    footerBuilder.AddComponentParameter(44, "CssClass", "e-control e-btn e-lib e-flat");
                    footerBuilder.AddComponentParameter(45, "Content", _parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    footerBuilder.AddComponentParameter(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                    footerBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(47, reference =>
            {
                _dialogInstance = (SfDialog)reference;
            });
            builder.CloseComponent();
        }

        /// <summary>
        /// Method that invokes on the custom dialog initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            // Subscribes to the show event; Dispose removes it with a delegate built over the same
            // method and instance.
            _parent.EventAggregator.Add("ShowChartAxisTitleDialog", new Action<object>(InvokeStateChange));
        }

        /// <summary>
        /// Handles ShowChartAxisTitleDialog event and opens the chart axis title dialog.
        /// </summary>
        private void InvokeStateChange(object args)
        {
            // Expects a (chartId, axisKey) tuple; any other payload is ignored and the dialog
            // stays hidden. The prefill runs before the flag flips, so the first render already
            // shows the current text.
            if (args is Tuple<string, string> tuple)
            {
                _chartId = tuple.Item1;
                _axis = tuple.Item2;
                _axisTitle = GetExistingTitleAsync();
                _isShowDialog = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns the existing title for the specified chart axis.
        /// </summary>
        private string GetExistingTitleAsync()
        {
            // Without both keys there is nothing to look up, so the input starts empty.
            if (string.IsNullOrEmpty(_chartId) || string.IsNullOrEmpty(_axis))
            {
                return string.Empty;
            }

            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(_chartId);

            // Example: the key "chartTitle" matches this branch case-insensitively and returns
            // ChartTitle; "PrimaryHorizontal" or any unrecognised key falls to the last branch; a
            // null title in any branch becomes an empty string.
            if (string.Equals(_axis, "ChartTitle", StringComparison.OrdinalIgnoreCase))
            {
                return chartInfo.ChartTitle ?? string.Empty;
            }
            else if (string.Equals(_axis, "PrimaryVertical", StringComparison.OrdinalIgnoreCase))
            {
                return chartInfo.PrimaryVerticalAxisTitle ?? string.Empty;
            }
            else
            {
                // PrimaryHorizontal
                return chartInfo.PrimaryHorizontalAxisTitle ?? string.Empty;
            }
        }

        /// <summary>
        /// Handles OK button click and applies the title to the chart.
        /// </summary>
        private async Task HandleOkClick()
        {
            // An empty title is still applied, as an empty string; only a missing chart id or axis
            // skips the controller and just closes.
            if (!string.IsNullOrEmpty(_chartId) && !string.IsNullOrEmpty(_axis))
            {
                if (string.Equals(_axis, "ChartTitle", StringComparison.OrdinalIgnoreCase))
                {
                    // The chart title and the axis titles use separate controller calls; for axis
                    // titles the axis key is forwarded unchanged.
                    await _parent.ChartController.SetChartTitleAsync(_chartId, _axisTitle).ConfigureAwait(false);
                }
                else
                {
                    await _parent.ChartController.SetAxisTitleAsync(_chartId, _axis, _axisTitle).ConfigureAwait(false);
                }
            }

            CloseDialog();
        }

        /// <summary>
        /// Close the chart axis title dialog.
        /// </summary>
        private void CloseDialog()
        {
            // Hiding the flag is enough to remove the dialog on the next render; the next show
            // event reloads the text from the chart anyway.
            _isShowDialog = false;
            _axisTitle = string.Empty;
        }

        private string GetDialogHeader()
        {
            // ChartTitle gets the chart title header, PrimaryVertical the vertical-axis one; every
            // other key gets the horizontal-axis header.
            if (string.Equals(_axis, "ChartTitle", StringComparison.OrdinalIgnoreCase))
            {
                return _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartTitle);
            }
            if (string.Equals(_axis, "PrimaryVertical", StringComparison.OrdinalIgnoreCase))
            {
                return _parent.Localizer.GetText(SpreadsheetLocaleKeys.VerticalAxisTitle);
            }
            else
            {
                return _parent.Localizer.GetText(SpreadsheetLocaleKeys.HorizontalAxisTitle);
            }
        }

        private string GetDialogHeaderTitle()
        {
            return _parent.Localizer.GetText(SpreadsheetLocaleKeys.AxisTitleDialogHeaderTitle);
        }

        /// <summary>
        /// Method that cleans up the resources once the component is disposed.
        /// </summary>
        protected virtual void Dispose()
        {
            // Passes a new delegate over the same method and instance as the one added in
            // OnInitialized, which compares equal to it.
            _parent.EventAggregator.Remove("ShowChartAxisTitleDialog", new Action<object>(InvokeStateChange));
        }
    }
}

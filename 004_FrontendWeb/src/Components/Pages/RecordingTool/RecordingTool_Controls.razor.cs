/*
 * Shows a modal options dialog with two switches (three-sigma and auto scale) and passes chart
 * commands from the injected EventNotification on to the parent's callbacks. On initialization it
 * subscribes four handlers. Each handler drops events whose Id differs from ClientID, so several
 * instances can share one notifier. Matching print, PDF and spreadsheet requests go to the
 * matching parent callback, and the options event opens the dialog. Switch state is copied once
 * from the Initial* parameters, then kept locally and sent up through the *Changed callbacks.
 * Dispose removes the same four handlers.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using Shared.Records;

namespace Frontend.Web.Components.Pages.RecordingTool
{
    /// <summary>
    /// Implements IDisposable so Blazor calls Dispose when the component is removed, which unhooks
    /// the notifier events added in OnInitialized.
    /// </summary>
    public class RecordingTool_Controls : ComponentBase, IDisposable
    {
        [Inject] private EventNotification EventNotification { get; set; } = null!;

        /// <summary>
        /// Compared with PairRecord.Id in every handler; with the default empty string, only events
        /// whose Id is also empty are handled.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";
        [Parameter] public EventCallback<MouseEventArgs> OnOpenInExcel { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnPrintChart { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnSaveChartToPdf { get; set; }
        /// <summary>
        /// Read only on the first OnParametersSet; later values from the parent do not move the
        /// switch.
        /// </summary>
        [Parameter] public bool InitialIsThreeSigmaEnabled { get; set; }
        [Parameter] public EventCallback<bool> IsThreeSigmaEnabledChanged { get; set; }

        [Parameter] public bool InitialIsAutoScaleEnabled { get; set; }
        [Parameter] public EventCallback<bool> IsAutoScaleEnabledChanged { get; set; }

        /// <summary>
        /// Feeds the dialog's Visible parameter; the options event sets it true and VisibleChanged
        /// sets it back when the dialog closes itself.
        /// </summary>
        private bool IsSettingsDialogOpen { get; set; }

        private bool _isThreeSigmaChecked;
        private bool _isAutoScaleChecked;
        /// <summary>
        /// Guards the one-time copy of the Initial* parameters, so a parent re-render after a
        /// toggle does not overwrite the user's choice.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Sequence numbers are fixed per call site, as Blazor's diffing needs; the header and
        /// content fragments go through DialogTemplates instead of straight to the dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "420px");
            builder.AddComponentParameter(2, "IsModal", true);
            builder.AddComponentParameter(3, "ShowCloseIcon", true);
            builder.AddComponentParameter(4, "AllowDragging", false);
            builder.AddComponentParameter(5, "CssClass", "settings-dialog");
            builder.AddComponentParameter(6, "Visible", IsSettingsDialogOpen);
            // Copies the dialog's own visibility changes, such as a click on the close icon, back
            // into IsSettingsDialogOpen so the next render passes the state actually shown.
            builder.AddComponentParameter(7, "VisibleChanged",
                EventCallback.Factory.Create<bool>(this, value => { IsSettingsDialogOpen = value; }));

            RenderFragment header = headerBuilder => headerBuilder.AddContent(11, "Options");

            RenderFragment content = contentBuilder =>
            {
                contentBuilder.OpenElement(13, "div");
                contentBuilder.AddAttribute(14, "class", "settings-dialog-content");

                contentBuilder.OpenElement(15, "div");
                contentBuilder.AddAttribute(16, "class", "settings-dialog-switch-row");
                contentBuilder.AddMarkupContent(17, "<span>3σ</span>\n                    ");
                contentBuilder.OpenComponent<SfSwitch<bool?>>(18);
                contentBuilder.AddComponentParameter(19, "CssClass", "three-sigma--switch");
                // The switch takes a nullable bool, so the local field is cast; the dialog shows
                // the locally held state, not the Initial* parameter.
                contentBuilder.AddComponentParameter(20, "Checked", (bool?)_isThreeSigmaChecked);
                contentBuilder.AddComponentParameter(21, "ValueChange",
                    EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnThreeSigmaSwitchChanged));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();

                contentBuilder.AddMarkupContent(22, "\n                ");

                contentBuilder.OpenElement(23, "div");
                contentBuilder.AddAttribute(24, "class", "settings-dialog-switch-row");
                contentBuilder.AddMarkupContent(25, "<span>Auto Scale</span>\n                    ");
                contentBuilder.OpenComponent<SfSwitch<bool?>>(26);
                // Reuses the three-sigma CSS class so both switches get the same styling from the
                // style block below.
                contentBuilder.AddComponentParameter(27, "CssClass", "three-sigma--switch");
                contentBuilder.AddComponentParameter(28, "Checked", (bool?)_isAutoScaleChecked);
                contentBuilder.AddComponentParameter(29, "ValueChange",
                    EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnAutoScaleSwitchChanged));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();

                contentBuilder.CloseElement();
            };

            RenderFragment dialogContent = dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(9);
                dialogBuilder.AddAttribute(10, "Header", header);
                dialogBuilder.AddAttribute(12, "Content", content);
                dialogBuilder.CloseComponent();
            };

            builder.AddAttribute(8, "ChildContent", dialogContent);
            builder.CloseComponent();

            builder.AddMarkupContent(30, "\n\n\n");
            // Emitted after the dialog on every render; its rules target the settings-dialog and
            // three-sigma--switch classes set above.
            builder.AddMarkupContent(31, "<style>\n    .settings-dialog.e-dialog {\n        border-radius: 24px !important;\n        overflow: hidden;\n    }\n\n    .settings-dialog .e-dlg-header-content {\n        padding: 1.25rem 1.5rem 1rem;\n    }\n\n    .settings-dialog .e-dlg-content {\n        padding: 0 1.5rem 1.5rem !important;\n    }\n\n    .settings-dialog-content {\n        padding-top: 0.5rem;\n    }\n\n    .settings-dialog-switch-row {\n        width: 100%;\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        gap: 1rem;\n        font-size: 1.1rem;\n    }\n\n    .three-sigma--switch.e-switch-wrapper {\n        border: none !important;\n        box-shadow: none !important;\n        outline: none !important;\n    }\n\n    .three-sigma--switch.e-switch-wrapper .e-switch-inner.e-switch-active,\n    .three-sigma--switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {\n        background-color: #029993 !important;\n        border-color: #029993 !important;\n    }\n</style>");
        }

        /// <summary>
        /// Subscribes once per instance; each subscription here has a matching removal in Dispose.
        /// </summary>
        protected override void OnInitialized()
        {
            EventNotification.PrintChart += HandlePrintChart;
            EventNotification.SaveChartToPdf += HandleSaveChartToPdf;
            EventNotification.OpenChartInExcel += HandleOpenChartInExcel;
            EventNotification.OpenChartOptions += HandleOpenChartOptions;
        }

        protected override void OnParametersSet()
        {
            if (!_initialized)
            {
                _isThreeSigmaChecked = InitialIsThreeSigmaEnabled;
                _isAutoScaleChecked = InitialIsAutoScaleEnabled;
                _initialized = true;
            }
        }

        /// <summary>
        /// Only the Id of the PairRecord is read; its boolean payload plays no part in whether or
        /// how this instance reacts.
        /// </summary>
        private async void HandlePrintChart(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID) return;
            await OnPrintChart.InvokeAsync();
        }

        private async void HandleSaveChartToPdf(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID) return;
            await OnSaveChartToPdf.InvokeAsync();
        }

        private async void HandleOpenChartInExcel(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID) return;
            await OnOpenInExcel.InvokeAsync();
        }

        private async void HandleOpenChartOptions(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID) return;

            IsSettingsDialogOpen = true;
            // InvokeAsync runs StateHasChanged on the component's dispatcher, because the notifier
            // can raise this event from code outside the render context.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnThreeSigmaSwitchChanged(ChangeEventArgs<bool?> args)
        {
            // A null Checked value from the nullable switch counts as off, so the parent only ever
            // receives true or false.
            _isThreeSigmaChecked = args.Checked ?? false;
            await IsThreeSigmaEnabledChanged.InvokeAsync(_isThreeSigmaChecked);
        }

        private async Task OnAutoScaleSwitchChanged(ChangeEventArgs<bool?> args)
        {
            _isAutoScaleChecked = args.Checked ?? false;
            await IsAutoScaleEnabledChanged.InvokeAsync(_isAutoScaleChecked);
        }

        /// <summary>
        /// Removes exactly the handlers added in OnInitialized, so the notifier holds no reference
        /// to this instance afterwards.
        /// </summary>
        public void Dispose()
        {
            EventNotification.PrintChart -= HandlePrintChart;
            EventNotification.SaveChartToPdf -= HandleSaveChartToPdf;
            EventNotification.OpenChartInExcel -= HandleOpenChartInExcel;
            EventNotification.OpenChartOptions -= HandleOpenChartOptions;
        }
    }
}

/*
 * Hosts one sub page at a time and keeps its header in step with it through the injected
 * EventNotification hub. It subscribes when it starts and unsubscribes when it is disposed.
 * Incoming title and enable/disable messages apply only when their Id equals this page's ClientID,
 * and each change is re-rendered through InvokeAsync. The action buttons work the other way: each
 * one broadcasts a PairRecord<bool> carrying ClientID and true, which the open sub page is left to
 * act on. Back and Home pass straight through to the parent's callbacks.
 */
using Frontend.Web.Components.Pages.Calibration;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Components.Pages.EvaluationOptions;
using Frontend.Web.Components.Pages.RecordingTool;
using Frontend.Web.Components.Pages.SignalVerification;
using Frontend.Web.Components.Pages.EncoderInformation;
using Frontend.Web.Components.Pages.TalranorTest;
using Frontend.Web.Components.Pages.Tools;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Frontend.Web.Components.Pages.Contianer
{
	public partial class ContianerPage : IDisposable
	{
		//
		// Parameters
		//
		[Parameter] public string SubPage { get; set; }
		/// <summary>
		/// The route or parent sets this, but NewContianerTitlePage overwrites it at run time until
		/// a new parameter value arrives.
		/// </summary>
		[Parameter] public string SubPageTitle { get; set; }
        [Parameter] public bool DisableEncoderTooltip { get; set; } = false;

        /// <summary>
        /// Returns only CatalogNumberTitle, turning null into an empty string so the markup's
        /// IsNullOrEmpty check disables the tooltip.
        /// </summary>
        private string CatalogAndSerialTitle
        {
            get
            {
                return this.CatalogNumberTitle ?? "";
            }
        }

        /// <summary>
        /// For these two sub pages, the markup keeps the catalog line's space with
        /// visibility:hidden and also disables its tooltip.
        /// </summary>
        private bool HideCatalogAndSerialTitle
        {
            get
            {
                return SubPage switch
                {
                    "About" => true,
                    "OrderingCodeGenerator" => true,
                    _ => false
                };
            }
        }

        [Parameter] public EventCallback OnBack { get; set; }
        [Parameter] public EventCallback OnHome { get; set; }

        /// <summary>
        /// Each subscription added here is removed in IDisposable.Dispose. Without that, the hub
        /// would keep calling handlers on a page that is gone.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            EventNotification.NewContianerTitlePage += NewContianerTitlePage;
            EventNotification.DisableChartActions += OnDisableChartActions;
            EventNotification.DisablePageActions += OnDisablePageActions;
        }

        /// <summary>
        /// The hub's events reach every subscriber, so the ClientID match stops another client's
        /// title from landing here. InvokeAsync moves the re-render onto the renderer's context.
        /// </summary>
        private async void NewContianerTitlePage(object? sender, Shared.Records.PairRecord<string> value)
        {
            if (value.Id == this.ClientID)
            {
                this.SubPageTitle = value.Data;
                await InvokeAsync(this.StateHasChanged);
            }

        }

        /// <summary>
        /// Grays out Print, Save to PDF and Open in Excel on Recording Tool only. Options stays
        /// clickable there.
        /// </summary>
        private async void OnDisableChartActions(object? sender, Shared.Records.PairRecord<bool> value)
        {
            if (value.Id == this.ClientID)
            {
                this.chartActionsDisabled = value.Data;
                await InvokeAsync(this.StateHasChanged);
            }
        }

        /// <summary>
        /// Gates the Print button on Evaluation Options and OrderingCodeGenerator, and the page
        /// Save to PDF button on those two and on Signal Analyzer.
        /// </summary>
        private async void OnDisablePageActions(object? sender, Shared.Records.PairRecord<bool> value)
        {
            if (value.Id == this.ClientID)
            {
                this.pageActionsDisabled = value.Data;
                await InvokeAsync(this.StateHasChanged);
            }
        }

        /// <summary>
        /// If the parent bound nothing, the default EventCallback completes without doing anything.
        /// </summary>
        private Task OnBackClicked()
        {
            return OnBack.InvokeAsync();
        }

        private Task OnHomeClicked()
        {
            return OnHome.InvokeAsync();
        }

        /// <summary>
        /// Shared by the Constants and Evaluation Options/OrderingCodeGenerator Print buttons. Data
        /// is always true, and the message goes out only when ClientID has non-blank text.
        /// </summary>
        private void OnPrintParametersClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_PrintParameters(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        private void OnSaveParametersToPdfClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_SaveParametersToPdf(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        private void OnExportParametersToExcelClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_ExportParametersToExcel(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        private void OnPrintChartClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_PrintChart(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        private void OnSaveChartToPdfClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_SaveChartToPdf(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        /// <summary>
        /// Unlike OnSaveChartToPdfClick, this one is wired to the page-level Save to PDF button,
        /// not the Recording Tool chart button.
        /// </summary>
        private void OnSavePageToPdfClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_SavePageToPdf(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        private void OnOpenChartInExcelClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_OpenChartInExcel(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        /// <summary>
        /// This is the only Recording Tool button not tied to chartActionsDisabled.
        /// </summary>
        private void OnOpenChartOptionsClick()
        {
            if (!string.IsNullOrWhiteSpace(this.ClientID))
            {
                EventNotification.NotifyOn_OpenChartOptions(new Shared.Records.PairRecord<bool>()
                {
                    Id = this.ClientID,
                    Data = true
                });
            }
        }

        
        public void Dispose() { }


        /// <summary>
        /// Blazor disposes components through the IDisposable interface, so this explicit
        /// implementation runs, not the public Dispose above it.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.NewContianerTitlePage -= NewContianerTitlePage;
            EventNotification.DisableChartActions -= OnDisableChartActions;
            EventNotification.DisablePageActions -= OnDisablePageActions;
        }
    }
}

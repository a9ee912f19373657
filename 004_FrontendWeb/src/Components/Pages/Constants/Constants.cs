/*
 * Shows a device's stored parameters as read-only fields and turns the same values into a
 * printout, an .xlsx workbook or a PDF. OnInitializedAsync fills plain string fields and the three
 * ChannelRow entries from cached encoder data and several clients, converting raw counts into
 * millivolt, degree and on/off text. BuildRenderTree, BuildParametersPdfBytes and
 * BuildParametersWorkbookBytes then only read those fields, so all three outputs show the same
 * strings in the same section order. Print and export requests arrive as EventNotification events;
 * they are subscribed at initialization, filtered by ClientID and unsubscribed in Dispose. Export
 * handlers write into subfolders of the configured output folder and report the outcome through a
 * toast.
 */
using ClosedXML.Excel;
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Shared.Code;
using Shared.Enums;
using Shared.Records;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Globalization;
using System.IO;

namespace Frontend.Web.Components.Pages.Constants
{
    public class Constants : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set once in Dispose; ShowToast checks it so an export that finishes its awaits after the
        /// page is gone does not push a toast for a page that no longer exists.
        /// </summary>
        private bool disposed;

        [Inject]
        private ManagerEvaluationOptions ManagerEvaluationOptions { get; set; }

        [Inject]
        private EvaluationOptionsClient EvaluationOptionsClient { get; set; }

        [Inject]
        private ConstantsClient ConstantsClient { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private PositionClient PositionClient { get; set; }

        [Inject]
        private ConfigService ConfigService { get; set; }

        [Inject]
        ToastNotification ToastNotification { get; set; }

        [Inject]
        EventNotification EventNotification { get; set; }

        [Inject]
        AutoCalibrationClient AutoCalibrationClient { get; set; }

        /// <summary>
        /// Source of the cached identity data (catalog number, serial number, firmware, resolution)
        /// keyed by ClientID; the resolution read from it is also needed later to turn the
        /// zero-point counts into degrees.
        /// </summary>
        [Inject]
        ManagerEncoderInformation ManagerEncoderInformation { get; set; }

        // General section
        private string catalogNumber = "";
        /// <summary>
        /// These four strings stay empty when no encoder information is cached for ClientID; the
        /// page, PDF and workbook then show blank values rather than failing.
        /// </summary>
        private string serialNumber = "";
        private string fwVersion = "";
        private string resolution = "";

        /// <summary>
        /// The index order is a fixed rule: 0 is fine, 1 is medium, 2 is coarse. ApplyOffsets,
        /// ApplyEcrs and every channels[1].IsAvailable check address rows by these positions, so
        /// reordering the array would put values under the wrong titles.
        /// </summary>
        private readonly ChannelRow[] channels =
        [
            new ChannelRow("Fine Channel"),
            new ChannelRow("Medium Channel"),
            new ChannelRow("Coarse Channel")
        ];

        /// <summary>
        /// Defaults shown until the loaded values replace them; if a client returns null or omits a
        /// name, the matching default stays on screen and in the exports.
        /// </summary>
        private string caaText = "0.00";
        private string maaText = "0.00";
        private string uzpText = "0.000°";
        private string builtInTestStatus = "Disabled";

        /// <summary>
        /// Holds one channel's display text; the title is fixed at construction, while EC/R,
        /// offsets and availability are overwritten during initialization.
        /// </summary>
        private sealed class ChannelRow
        {
            public ChannelRow(string title)
            {
                Title = title;
                SineOffsetText = "0.00 mV";
                CosineOffsetText = "0.00 mV";
                // Every channel starts visible; only the medium row has its availability changed,
                // in ApplyEcrs.
                IsAvailable = true;
            }

            public string Title { get; }
            public int Ecr { get; set; }
            public string SineOffsetText { get; set; }
            public string CosineOffsetText { get; set; }
            public bool IsAvailable { get; set; }
        }

        /// <summary>
        /// Key passed to every client call and cache lookup, and compared with the Id of each
        /// incoming print or export event so only this device's page reacts.
        /// </summary>
        [Parameter]
        public string ClientID { get; set; }

        // ---------------------------------------------------------------
        // Layout
        // ---------------------------------------------------------------

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers below are fixed literals so Blazor's diff can match frames between
            // renders; they must stay constant and increasing through the method, and the loop
            // body reuses 39–70 for every channel, which is how repeated content is expected to be
            // numbered.
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\n\n");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "parameters-card");

            // General
            builder.OpenElement(4, "aside");
            builder.AddAttribute(5, "class", "parameters-general");
            builder.AddMarkupContent(6, "<h2 class=\"parameters-general-title\">General</h2>\n\n        ");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "parameters-general-field");
            builder.AddMarkupContent(9, "<div class=\"parameters-general-label\">Catalog Number</div>\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "parameters-general-value");
            builder.AddContent(12, catalogNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n        ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "parameters-general-field");
            builder.AddMarkupContent(16, "<div class=\"parameters-general-label\">Resolution</div>\n            ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "parameters-general-value");
            builder.AddContent(19, resolution);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n        ");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "parameters-general-field");
            builder.AddMarkupContent(23, "<div class=\"parameters-general-label\">Serial Number</div>\n            ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "parameters-general-value");
            builder.AddContent(26, serialNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n        ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "parameters-general-field");
            builder.AddMarkupContent(30, "<div class=\"parameters-general-label\">FW</div>\n            ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "parameters-general-value");
            builder.AddContent(33, fwVersion);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n\n    ");

            // Channels
            builder.OpenElement(35, "section");
            builder.AddAttribute(36, "class", "parameters-content");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "parameters-channels");

            // Unavailable channels get no markup at all, so the grid closes up instead of showing
            // an empty column.
            foreach (var channel in channels)
            {
                if (!channel.IsAvailable)
                    continue;

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "parameters-channel");
                builder.OpenElement(41, "h3");
                builder.AddAttribute(42, "class", "parameters-channel-title");
                builder.AddContent(43, channel.Title);
                builder.CloseElement();
                builder.AddMarkupContent(44, "\n\n                    ");

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "parameters-field");
                builder.AddMarkupContent(47, "<span class=\"parameters-field-label\">EC/R</span>\n                        ");
                // All inputs are text boxes with the name-only "disabled" attribute, so the page
                // only displays values and never sends edits back.
                builder.OpenElement(48, "input");
                builder.AddAttribute(49, "type", "text");
                builder.AddAttribute(50, "class", "parameters-field-input parameters-field-input-disabled");
                // The int is boxed so the object overload of AddAttribute is used and the number
                // renders as its text form.
                builder.AddAttribute(51, "value", (object)channel.Ecr);
                builder.AddAttribute(52, "disabled");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(53, "\n\n                    ");

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "parameters-field");
                builder.AddMarkupContent(56, "<span class=\"parameters-field-label\">Sine Offset</span>\n                        ");
                builder.OpenElement(57, "input");
                builder.AddAttribute(58, "type", "text");
                builder.AddAttribute(59, "class", "parameters-field-input parameters-field-input-disabled");
                builder.AddAttribute(60, "value", channel.SineOffsetText);
                builder.AddAttribute(61, "disabled");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(62, "\n\n                    ");

                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "parameters-field");
                builder.AddMarkupContent(65, "<span class=\"parameters-field-label\">Cosine Offset</span>\n                        ");
                builder.OpenElement(66, "input");
                builder.AddAttribute(67, "type", "text");
                builder.AddAttribute(68, "class", "parameters-field-input parameters-field-input-disabled");
                builder.AddAttribute(69, "value", channel.CosineOffsetText);
                builder.AddAttribute(70, "disabled");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(71, "\n\n        <hr class=\"parameters-divider\">\n\n        ");

            // CAA / MAA and others
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "parameters-bottom");

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "parameters-caamaa");
            builder.OpenElement(76, "h3");
            builder.AddAttribute(77, "class", "parameters-channel-title");
            // The heading reflects whether the medium channel exists; the PDF and workbook
            // builders apply the same test so all outputs agree.
            builder.AddContent(78, channels[1].IsAvailable ? "CAA / MAA" : "CAA");
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n                ");

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "parameters-field");
            builder.AddMarkupContent(82, "<span class=\"parameters-field-label\">CAA</span>\n                    ");
            builder.OpenElement(83, "input");
            builder.AddAttribute(84, "type", "text");
            builder.AddAttribute(85, "class", "parameters-field-input parameters-field-input-disabled");
            builder.AddAttribute(86, "value", caaText);
            builder.AddAttribute(87, "disabled");
            builder.CloseElement();
            builder.CloseElement();

            // The MAA field exists only together with the medium channel. Its block has its own
            // sequence numbers 88–95, so adding or removing it between renders does not shift the
            // numbers of the fields after it.
            if (channels[1].IsAvailable)
            {
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "parameters-field");
                builder.AddMarkupContent(90, "<span class=\"parameters-field-label\">MAA</span>\n                        ");
                builder.OpenElement(91, "input");
                builder.AddAttribute(92, "type", "text");
                builder.AddAttribute(93, "class", "parameters-field-input parameters-field-input-disabled");
                builder.AddAttribute(94, "value", maaText);
                builder.AddAttribute(95, "disabled");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(96, "\n\n            ");

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "parameters-uzp-bit");
            builder.AddMarkupContent(99, "<h3 class=\"parameters-channel-title\">Others</h3>\n                ");

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "parameters-field");
            builder.AddMarkupContent(102, "<span class=\"parameters-field-label\">UZP</span>\n                    ");
            builder.OpenElement(103, "input");
            builder.AddAttribute(104, "type", "text");
            builder.AddAttribute(105, "class", "parameters-field-input parameters-field-input-disabled");
            builder.AddAttribute(106, "value", uzpText);
            builder.AddAttribute(107, "disabled");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(108, "\n                ");

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "parameters-field");
            builder.AddMarkupContent(111, "<span class=\"parameters-field-label\">Built-In Test</span>\n                    ");
            // A disabled select holding a single option is used as a read-only display of the
            // built-in test status.
            builder.OpenElement(112, "select");
            builder.AddAttribute(113, "class", "parameters-field-input parameters-field-input-disabled");
            builder.AddAttribute(114, "disabled");
            builder.OpenElement(115, "option");
            builder.AddContent(116, builtInTestStatus);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(117, "\n\n\n");
            // The stylesheet is emitted as raw markup after the card on every render, so the page
            // carries its own styling without a separate file.
            builder.AddMarkupContent(118, ParametersStyle);
        }

        /// <summary>
        /// Besides layout, the print block hides everything on the page except the card and moves
        /// the card to the top-left corner, so window.print in OnPrintParameters outputs only these
        /// parameters.
        /// </summary>
        private const string ParametersStyle = """
            <style>
                .parameters-card {
                    width: 96%;
                    margin: 0 auto;
                    min-height: calc(100vh - 220px);
                    background-color: #ffffff;
                    border-radius: 14px;
                    padding: 26px 30px;
                    display: flex;
                    gap: 28px;
                    font-family: 'Montserrat', sans-serif;
                    color: #2f2f2f;
                    box-sizing: border-box;
                }

                .parameters-general {
                    width: 220px;
                    min-width: 220px;
                    border-right: 1px solid #e3e3e3;
                    padding-right: 22px;
                    display: flex;
                    flex-direction: column;
                    gap: 16px;
                }

                .parameters-general-title {
                    font-size: 16px;
                    font-weight: 700;
                    margin: 0 0 4px 0;
                    color: #2a2a2a;
                }

                .parameters-general-field {
                    display: flex;
                    flex-direction: column;
                    gap: 2px;
                }

                .parameters-general-label {
                    font-size: 12px;
                    color: #9a9a9a;
                }

                .parameters-general-value {
                    font-size: 14px;
                    color: #000000;
                    font-weight: 500;
                }

                .parameters-content {
                    flex: 1;
                    display: flex;
                    flex-direction: column;
                    gap: 18px;
                    min-width: 0;
                }

                /* Channels and bottom rows share one grid template so their columns stay aligned at any width */
                .parameters-channels,
                .parameters-bottom {
                    display: grid;
                    grid-template-columns: repeat(auto-fill, minmax(180px, 220px));
                    column-gap: clamp(24px, 5vw, 72px);
                    row-gap: 24px;
                    align-items: start;
                }

                .parameters-channel {
                    min-width: 0;
                    display: flex;
                    flex-direction: column;
                    gap: 14px;
                }

                .parameters-channel-title {
                    font-size: 16px;
                    font-weight: 700;
                    color: #2a2a2a;
                    margin: 0 0 4px 0;
                }

                .parameters-channel-title.unavailable {
                    color: #A3ADB7;
                }

                .parameters-field {
                    display: flex;
                    flex-direction: column;
                    gap: 4px;
                }

                .parameters-field-label {
                    font-size: 12px;
                    color: #9a9a9a;
                }

                .parameters-field-input {
                    height: 34px;
                    border: 1px solid #d4d4d4;
                    border-radius: 6px;
                    padding: 0 10px;
                    font-size: 14px;
                    color: #000000;
                    font-weight: 500;
                    background-color: #ffffff;
                    font-family: inherit;
                    outline: none;
                    box-sizing: border-box;
                }

                .parameters-field-input:focus {
                    border-color: #888;
                }

                .parameters-field-input-disabled,
                .parameters-field-input:disabled {
                    background-color: #f5f5f5;
                    color: #000000;
                }

                select.parameters-field-input {
                    appearance: none;
                    -webkit-appearance: none;
                    -moz-appearance: none;
                    background-image: url("data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' width='12' height='12' viewBox='0 0 12 12'%3E%3Cpath d='M2 4l4 4 4-4' fill='none' stroke='black' stroke-width='1.5'/%3E%3C/svg%3E");
                    background-repeat: no-repeat;
                    background-position: right 14px center;
                    background-size: 12px 12px;
                    padding-right: 32px;
                }

                .parameters-divider {
                    border: none;
                    border-top: 1px solid #a8a8a8;
                    margin: 4px 0;
                }

                .parameters-caamaa,
                .parameters-uzp-bit {
                    min-width: 0;
                    display: flex;
                    flex-direction: column;
                    gap: 14px;
                }

                @media (max-width: 1100px) {
                    .parameters-card {
                        flex-direction: column;
                        gap: 20px;
                    }

                    /* General fields laid out across the width instead of one long column */
                    .parameters-general {
                        width: 100%;
                        min-width: 0;
                        display: grid;
                        grid-template-columns: repeat(auto-fill, minmax(160px, 1fr));
                        border-right: none;
                        border-bottom: 1px solid #e3e3e3;
                        padding-right: 0;
                        padding-bottom: 16px;
                    }

                    .parameters-general-title {
                        grid-column: 1 / -1;
                    }
                }

                @media (max-width: 600px) {
                    .parameters-card {
                        width: 100%;
                        padding: 18px 16px;
                        border-radius: 10px;
                    }

                    .parameters-channels,
                    .parameters-bottom {
                        grid-template-columns: 1fr;
                    }
                }

                @media print {
                    body * {
                        visibility: hidden;
                    }

                    .parameters-card,
                    .parameters-card * {
                        visibility: visible;
                    }

                    .parameters-card {
                        position: absolute;
                        left: 0;
                        top: 0;
                        width: 100%;
                        height: auto;
                        box-shadow: none;
                        padding: 16px;
                    }
                }
            </style>
            """;

        /// <summary>
        /// Event handlers are attached before the ClientID check so Dispose, which always detaches
        /// them, stays symmetric. The loads run one after another; an exception other than the one
        /// handled in ReadBitEnabled ends the method early, and fields not yet filled keep their
        /// defaults.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ToastNotification.ClearAllOpenedToast(true);

            EventNotification.PrintParameters += OnPrintParameters;
            EventNotification.ExportParametersToExcel += OnExportParametersToExcel;
            EventNotification.SaveParametersToPdf += OnSaveParametersToPdf;

            if (string.IsNullOrWhiteSpace(ClientID))
                return;

            // The layout is told to hide the settings button and show back and home buttons for
            // this client; Dispose sends the matching hide calls under the same ClientID
            // condition.
            EventNotification.NotifyOn_HideSettingButton(new PairRecord<string> { Id = ClientID, Data = "Parameters" });
            EventNotification.NotifyOn_ShowBackButton(new PairRecord<string> { Id = ClientID, Data = "Parameters" });
            EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string> { Id = ClientID, Data = "Parameters" });

            if (ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
            {
                // Each value falls back to an empty string so the renderers never receive null for
                // these fields.
                var info = ManagerEncoderInformation.Dic[ClientID];
                catalogNumber = info.CatalogNumber ?? "";
                serialNumber = info.SerialNumber ?? "";
                fwVersion = info.FW_Version ?? "";
                resolution = info.Resolution ?? "";
            }

            // Offsets arrive as raw counts and are turned into millivolt text before display.
            var offsets = await ConstantsClient.GetOffsetParametersListAsync(ClientID);
            ApplyOffsets(offsets);

            var caaMaa = await AutoCalibrationClient.GetCaaMaaParametersListAsync(ClientID);
            ApplyCaaMaa(caaMaa);

            // This step has to come after the encoder information block above, because the
            // count-to-degree conversion uses the resolution string read there.
            var uzpCounts = await PositionClient.GetUZPAsync(ClientID);
            var uzpDeg = Utilities.ConvertCountsToPosition(uzpCounts, Utilities.ConvertResolutionStringToInt(resolution), PositionUnit.Degree);
            // Shown with three decimals and a trailing degree sign, formatted with the current
            // culture.
            uzpText = $"{uzpDeg:F3}°";

            var ecrs = await ConstantsClient.GetEcrParametersListAsync(ClientID);
            // Availability is requested separately from the ECR list so ApplyEcrs can hide the
            // medium row even when the list is empty or null.
            var isMediumChannelAvailable = await ConstantsClient.IsMediumChannelAvailableAsync(ClientID);
            ApplyEcrs(ecrs, isMediumChannelAvailable);

            var bitEnabled = await ReadBitEnabled();
            builtInTestStatus = bitEnabled ? "Enabled" : "Disabled";

            // Triggers a render through the component's dispatcher so the fields show the loaded
            // values.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Resolves the built-in test flag in order of preference: cached evaluation options, then
        /// a live request, then false. The live request is made only when encoder information
        /// exists for ClientID, so an unknown device never triggers it.
        /// </summary>
        private async Task<bool> ReadBitEnabled()
        {
            if (string.IsNullOrWhiteSpace(ClientID))
                return false;

            if (ManagerEvaluationOptions.IsEvaluationOptionsExist(ClientID))
                return ManagerEvaluationOptions.Dic[ClientID].BuiltInTestEnabled;

            if (!ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
                return false;

            try
            {
                // Only HttpRequestException is turned into false; any other exception from this
                // call passes up to OnInitializedAsync.
                return await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
            }
            catch (HttpRequestException)
            {
                return false; // device comms down — leave the option at its default
            }
        }

        /// <summary>
        /// Matches each parameter by its exact name and writes the converted value into the fixed
        /// channel index; unknown names are ignored, and if a name appears twice the later entry
        /// wins.
        /// </summary>
        private void ApplyOffsets(List<Shared.Models.ParameterModel> offsets)
        {
            if (offsets == null)
                return;

            // This local constant hides the resolution field inside this method, so every
            // conversion below uses this fixed factor, not the encoder's resolution string.
            const double resolution = 7.1806618e-05;

            foreach (var offset in offsets)
            {
                switch (offset.Name)
                {
                    case "Fine Sine Offset":
                        channels[0].SineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                    case "Fine Cosine Offset":
                        channels[0].CosineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                    case "Medium Sine Offset":
                        channels[1].SineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                    case "Medium Cosine Offset":
                        channels[1].CosineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                    case "Coarse Sine Offset":
                        channels[2].SineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                    case "Coarse Cosine Offset":
                        channels[2].CosineOffsetText = FormatMv(Utilities.ConvertCountToMilliVolt(offset.Value, resolution)); break;
                }
            }
        }

        /// <summary>
        /// Copies EC/R values by name into the fixed channel rows and sets the medium channel's
        /// visibility. A medium value that arrives while the channel is unavailable is stored as
        /// -1; since every renderer skips unavailable rows, that -1 is never shown.
        /// </summary>
        private void ApplyEcrs(List<Shared.Models.ParameterModel> ecrs, bool isMediumChannelAvailable)
        {
            // Availability is set even when no ECR rows came back.
            channels[1].IsAvailable = isMediumChannelAvailable;

            if (ecrs == null)
                return;

            foreach (var ecr in ecrs)
            {
                switch (ecr.Name)
                {
                    case "Fine ECR":
                        // The value is cast to int, so any fractional part is dropped.
                        channels[0].Ecr = (int)ecr.Value; break;
                    case "Medium ECR":
                        if (isMediumChannelAvailable)
                            channels[1].Ecr = (int)ecr.Value;
                        else
                            channels[1].Ecr = -1;
                        break;
                    case "Coarse ECR":
                        channels[2].Ecr = (int)ecr.Value; break;
                }
            }
        }

        /// <summary>
        /// Turns each angle from counts into degrees on a 32768-count circle: a raw value of 8192
        /// gives 8192 × 360 / 32768 = 90, handed to Utilities.RoundUp with 2 decimals and shown as
        /// "90.00". Names other than CAA and MAA are ignored.
        /// </summary>
        private void ApplyCaaMaa(List<Shared.Models.ParameterModel> list)
        {
            if (list == null)
                return;

            foreach (var p in list)
            {
                double deg = Utilities.RoundUp(p.Value * 360.0 / 32768.0, 2);

                if (p.Name == "CAA")
                    caaText = FormatNumber(deg);
                else if (p.Name == "MAA")
                    maaText = FormatNumber(deg);
            }
        }

        /// <summary>
        /// FormatMv uses the current culture for the decimal separator, while FormatNumber always
        /// writes a point, so offsets and angles can differ in separator under some cultures.
        /// </summary>
        private static string FormatMv(double v) => $"{v:F2} mV";
        private static string FormatNumber(double v) => v.ToString("F2", CultureInfo.InvariantCulture);

        // ---------------------------------------------------------------
        // Print / Export
        // ---------------------------------------------------------------

        private void ShowToast(string message, string css)
        {
            // Bails out after Dispose because the export handlers are async void and may reach
            // this point after the page has been removed.
            if (disposed)
                return;

            // A new ToastData is assigned each time; setting ToastMsg is what hands the message to
            // the toast component, with TimeOut 2500 and the success or danger CSS class chosen by
            // the caller.
            var toast = new Frontend.Web.Data.ToastData
            {
                Content = message,
                TimeOut = 2500,
                CssClass = css,
                Icon = "e-info toast-icons"
            };

            ToastNotification.ToastMsg = toast;
        }

        /// <summary>
        /// Marks the page as gone before anything else so late async callbacks see the flag.
        /// Unsubscribing the three handlers is required: EventNotification outlives the page and
        /// would otherwise keep calling into this disposed instance.
        /// </summary>
        public void Dispose()
        {
            disposed = true;

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_HideBackButton(new PairRecord<string> { Id = ClientID, Data = "Parameters" });
                EventNotification.NotifyOn_HideHomeButton(new PairRecord<string> { Id = ClientID, Data = "Parameters" });
            }

            EventNotification.PrintParameters -= OnPrintParameters;
            EventNotification.ExportParametersToExcel -= OnExportParametersToExcel;
            EventNotification.SaveParametersToPdf -= OnSaveParametersToPdf;
        }

        /// <summary>
        /// async void is the shape the event delegate needs. The call opens the browser's print
        /// dialog; the print media rules in ParametersStyle limit the output to the parameter card.
        /// </summary>
        private async void OnPrintParameters(object sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID)
                return;

            await JSRuntime.InvokeVoidAsync("window.print");
        }

        /// <summary>
        /// Builds the workbook in memory first, then writes it to the Excel_Files subfolder of the
        /// configured output folder. Any failure along the way, in building, loading the config,
        /// creating the folder or writing, lands in the catch and is reported with the exception's
        /// message.
        /// </summary>
        private async void OnExportParametersToExcel(object sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID)
                return;

            try
            {
                byte[] bytes = BuildParametersWorkbookBytes();
                // The timestamp has second precision, so two exports of the same device in the
                // same second get the same name and the later write replaces the earlier file.
                string fileName = $"Parameters_{ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.xlsx";

                var config = await ConfigService.LoadAsync();
                string excelFolder = Path.Combine(config.OutputFolder, "Excel_Files");
                // Creates the subfolder on first use; when it already exists the call does
                // nothing.
                Directory.CreateDirectory(excelFolder);

                string excelPath = Path.Combine(excelFolder, fileName);
                await File.WriteAllBytesAsync(excelPath, bytes);

                ShowToast($"The parameters were saved to {excelPath}.", "e-toast-success");
            }
            catch (Exception ex)
            {
                ShowToast($"Exporting the parameters to Excel failed: {ex.Message}", "e-toast-danger");
            }
        }

        /// <summary>
        /// Same flow as the Excel export, but the bytes come from BuildParametersPdfBytes and go to
        /// the PDF_Files subfolder.
        /// </summary>
        private async void OnSaveParametersToPdf(object sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID)
                return;

            try
            {
                byte[] bytes = BuildParametersPdfBytes();
                string fileName = $"Parameters_{ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";

                var config = await ConfigService.LoadAsync();
                string pdfFolder = Path.Combine(config.OutputFolder, "PDF_Files");
                Directory.CreateDirectory(pdfFolder);

                string pdfPath = Path.Combine(pdfFolder, fileName);
                await File.WriteAllBytesAsync(pdfPath, bytes);

                ShowToast($"The parameters were saved to {pdfPath}.", "e-toast-success");
            }
            catch (Exception ex)
            {
                ShowToast($"Saving the parameters to PDF failed: {ex.Message}", "e-toast-danger");
            }
        }

        // ---------------------------------------------------------------
        // PDF
        // ---------------------------------------------------------------

        private byte[] BuildParametersPdfBytes()
        {
            // Everything is drawn on a single page with no page break; layout is a running y
            // coordinate advanced by the local helpers.
            using var document = new PdfDocument();
            var page = document.Pages.Add();
            var graphics = page.Graphics;

            var titleFont = new PdfStandardFont(PdfFontFamily.Helvetica, 18, PdfFontStyle.Bold);
            var sectionFont = new PdfStandardFont(PdfFontFamily.Helvetica, 13, PdfFontStyle.Bold);
            var labelFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11);
            var valueFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11, PdfFontStyle.Bold);

            // Labels start at x 40 and values at x 200, so each label has 160 points before its
            // value begins.
            float left = 40;
            float labelX = left;
            float valueX = 200;
            float y = 40;
            float lineHeight = 18;
            float sectionGap = 10;

            graphics.DrawString("Parameters", titleFont, PdfBrushes.Black, new PointF(left, y));
            y += 30;

            // Both helpers capture y and advance it themselves (22 after a heading, 18 after a
            // row), so each draw call depends on every call before it having run in order.
            void DrawSection(string title)
            {
                graphics.DrawString(title, sectionFont, PdfBrushes.Black, new PointF(left, y));
                y += 22;
            }

            void DrawRow(string label, string value)
            {
                graphics.DrawString(label, labelFont, PdfBrushes.DimGray, new PointF(labelX, y));
                // A null value is drawn as an empty string so a missing field leaves a blank cell
                // instead of throwing.
                graphics.DrawString(value ?? "", valueFont, PdfBrushes.Black, new PointF(valueX, y));
                y += lineHeight;
            }

            // With all three channels available the trace runs: title at 40, General heading at
            // 70, its four rows end at 164, +10 gives 174, each channel adds 22 + 3 × 18 + 10 = 86
            // to reach 432, the CAA/MAA block ends at 500, and the last row ends at 558.
            DrawSection("General");
            DrawRow("Catalog Number", catalogNumber);
            DrawRow("Resolution", resolution);
            DrawRow("Serial Number", serialNumber);
            DrawRow("FW", fwVersion);
            y += sectionGap;

            foreach (var channel in channels)
            {
                if (!channel.IsAvailable)
                    continue;

                DrawSection(channel.Title);
                DrawRow("EC/R", channel.Ecr.ToString());
                DrawRow("Sine Offset", channel.SineOffsetText);
                DrawRow("Cosine Offset", channel.CosineOffsetText);
                y += sectionGap;
            }

            // The same medium-availability rule as the page decides the heading and whether the
            // MAA row is drawn.
            DrawSection(channels[1].IsAvailable ? "CAA / MAA" : "CAA");
            DrawRow("CAA", caaText);
            if (channels[1].IsAvailable)
                DrawRow("MAA", maaText);
            y += sectionGap;

            DrawSection("Others");
            DrawRow("UZP", uzpText);
            DrawRow("Built-In Test", builtInTestStatus);

            // The document is saved into memory and returned as bytes; the caller decides where
            // the file goes.
            using var ms = new MemoryStream();
            document.Save(ms);
            return ms.ToArray();
        }

        // ---------------------------------------------------------------
        // Excel
        // ---------------------------------------------------------------

        private byte[] BuildParametersWorkbookBytes()
        {
            // Labels go in column A and values in column B, with a bold heading row per section
            // and an empty row between sections.
            using var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add("Parameters");

            // row always points at the next free row. In Cell(row++, 2) the increment happens
            // after column B is set, so each label and value land on the same row: General is row
            // 1, its fields rows 2–5, row 6 is blank, and the fine channel heading is row 7.
            int row = 1;

            ws.Cell(row, 1).Value = "General";
            ws.Cell(row, 1).Style.Font.Bold = true;
            row++;

            ws.Cell(row, 1).Value = "Catalog Number"; ws.Cell(row++, 2).Value = catalogNumber;
            ws.Cell(row, 1).Value = "Resolution"; ws.Cell(row++, 2).Value = resolution;
            ws.Cell(row, 1).Value = "Serial Number"; ws.Cell(row++, 2).Value = serialNumber;
            ws.Cell(row, 1).Value = "FW"; ws.Cell(row++, 2).Value = fwVersion;
            row++;

            foreach (var channel in channels)
            {
                if (!channel.IsAvailable)
                    continue;

                ws.Cell(row, 1).Value = channel.Title;
                ws.Cell(row, 1).Style.Font.Bold = true;
                row++;

                // EC/R is written as a number, while the offsets, angles and status are written as
                // the same formatted text shown on the page.
                ws.Cell(row, 1).Value = "EC/R"; ws.Cell(row++, 2).Value = channel.Ecr;
                ws.Cell(row, 1).Value = "Sine Offset"; ws.Cell(row++, 2).Value = channel.SineOffsetText;
                ws.Cell(row, 1).Value = "Cosine Offset"; ws.Cell(row++, 2).Value = channel.CosineOffsetText;
                row++;
            }

            ws.Cell(row, 1).Value = channels[1].IsAvailable ? "CAA / MAA" : "CAA";
            ws.Cell(row, 1).Style.Font.Bold = true;
            row++;

            ws.Cell(row, 1).Value = "CAA"; ws.Cell(row++, 2).Value = caaText;
            if (channels[1].IsAvailable)
            {
                ws.Cell(row, 1).Value = "MAA"; ws.Cell(row++, 2).Value = maaText;
            }
            row++;

            ws.Cell(row, 1).Value = "Others";
            ws.Cell(row, 1).Style.Font.Bold = true;
            row++;

            ws.Cell(row, 1).Value = "UZP"; ws.Cell(row++, 2).Value = uzpText;
            ws.Cell(row, 1).Value = "Built-In Test"; ws.Cell(row++, 2).Value = builtInTestStatus;

            // Widens both columns to fit their longest entry so labels and values are readable
            // without resizing.
            ws.Columns().AdjustToContents();

            // The workbook is saved to memory and returned as bytes, matching the PDF builder so
            // both export handlers share the same write path.
            using var ms = new MemoryStream();
            wb.SaveAs(ms);
            return ms.ToArray();
        }
    }
}

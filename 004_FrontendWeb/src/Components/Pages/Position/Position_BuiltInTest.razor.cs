/*
 * Renders a collapsible card that, while expanded, polls one encoder's built-in test error flags
 * in the background and shows them either as a per-bit grid or as grouped error categories. The
 * parent owns expansion: the header title and the chevron button only raise OnToggleRequested, and
 * OnParametersSet starts or stops the poll from the Expand value it gets back. The poll first
 * decides whether the test is enabled, then fetches the flags every PollIntervalMs into errorFlags
 * and requests a re-render through InvokeAsync. Rendering reads the display options live from the
 * per-client configuration cache, and the check box handlers write each change to that cache and
 * to the saved configuration. The render tree is built by hand from nested RenderFragments for the
 * card body, header, content and grid.
 */
#nullable enable
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Dtos;
using System.Text;
using System.Threading;
namespace Frontend.Web.Components.Pages.Position
{
    /// <summary>
    /// Holds one poll loop at a time, tracked by pollingCts, and releases it through Dispose when
    /// the component is removed.
    /// </summary>
    public class Position_BuiltInTest : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set only by the parent; the card never changes it itself, but it drives the icon, the
        /// background, whether content renders and whether polling runs.
        /// </summary>
        [Parameter] public bool Expand { get; set; } = false;
        /// <summary>
        /// Invoked with CardTitle, so a parent that hosts several cards can tell which one asked to
        /// toggle.
        /// </summary>
        [Parameter] public EventCallback<string> OnToggleRequested { get; set; }

        [Inject] EventNotification EventNotification { get; set; }
        [Inject] ConfigService ConfigService { get; set; }
        [Inject] UIApparence UIApparence { get; set; }
        [Inject] ManagerConfiguration ManagerConfiguration { get; set; }
        [Inject] ManagerEvaluationOptions ManagerEvaluationOptions { get; set; }
        [Inject] ManagerEncoderInformation ManagerEncoderInformation { get; set; }
        [Inject] EvaluationOptionsClient EvaluationOptionsClient { get; set; }
        /// <summary>
        /// With an empty or blank ClientID, polling never starts and ShowDetailedInformation is
        /// false, so the card only shows the reading note.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";
        [Parameter] public string CardTitle { get; set; } = "Built-In Test";
        /// <summary>
        /// Used only for warnings when a read or a save fails; those failures are not shown to the
        /// user beyond the read-failed note.
        /// </summary>
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private string closeIcon = "bi bi-chevron-up";
        private string openIcon = "bi bi-chevron-down";
        private string expandIcon { get; set; } = "";
        /// <summary>
        /// Passed to the SfCard as its style parameter by SetExpandedState, so the card is grey
        /// when collapsed and white when open.
        /// </summary>
        private string closeBackgroundColor = $"background-color: #E9E9F0;";
        private string openBackgroundColor = $"background-color: white;";
        private string expandBackgroundColor { get; set; } = "";
        private string expandButtonCss { get; set; } = "e-flat icon-only-btn";

        /// <summary>
        /// 500 ms gives at most two flag reads per second; PeriodicTimer does not queue ticks that
        /// are missed during a slow read, so a slow server lowers the rate instead of piling up
        /// requests.
        /// </summary>
        private const int PollIntervalMs = 500;

        // Message shown for the encoder's internal errors
        private const string InternalError = "Internal Error: Contact Dallerel Support.";

        // Bits the customer can act on: bits 7-21 and the AqB error bit 23
        private const uint CustomerErrorsMask = 0xBF_FF80;

        // Description of each error bit by its name
        private static readonly Dictionary<string, string> BitMeanings = new()
        {
            { "Encoder Signals Error", InternalError },
            { "Memory Error", InternalError },
            { "Register Error", InternalError },
            { "Permission Error", InternalError },
            { "Checksum Error", InternalError },
            { "NCP Error", InternalError },
            { "Command Error", InternalError },
            { "FHRL Error", "Fine amplitudes are above the allowed limit. (during startup)" },
            { "FLRL Error", "Fine amplitudes are below the allowed limit. (during startup)" },
            { "CHRL Error", "Coarse amplitudes are above the allowed limit. (during startup)" },
            { "CLRL Error", "Coarse amplitudes are below the allowed limit. (during startup)" },
            { "CFEL Error", "Coarse-to-fine error is above the allowed limit." },
            { "NM Shaft movement Error", "Encoder is power up during movement while the speed is above the allowed limit." },
            { "Wake-up Out Of Section Error", "Encoder first position (after power up) is out of allowed section (user defined)." },
            { "NM algorithm failure", "Error in startup absolute position." },
            { "Memory inconsistency Error", "Error in internal encoder non-volatile memory." },
            { "Switching Error", "Error when switching channel from fine-to-coarse or coarse-to-fine." },
            { "MHRL Error", "Medium amplitudes are above the allowed limit. (during startup)" },
            { "MLRL Error", "Medium amplitudes are below the allowed limit. (during startup)" },
            { "Runtime HRL Error (current channel)", "Current channel (F/M/C) is above the allowed limit." },
            { "Runtime LRL Error (current channel)", "Current channel (F/M/C) is below the allowed limit." },
            { "VDD Error", "VDD (power supply) is above (or below) the allowed limit." },
            { "MT Error", $"Multi-turn (shaft counter). {InternalError}" },
            { "General error", InternalError },
            { "AqB error", $"AqB (incremental) output. {InternalError}" },
        };

        // Last known error flags; kept on a read failure so displayed bits are not wiped
        private ErrorFlagsDto? errorFlags;
        /// <summary>
        /// True when the latest read returned null or threw, and cleared by the next successful
        /// read; it only affects the text shown while errorFlags is still null.
        /// </summary>
        private bool readFailed = false;

        // BIT (ReadBit) enable setting; null until fetched. When false the card shows NA.
        private bool? bitEnabled;
        /// <summary>
        /// Non-null exactly while a poll loop belongs to this instance; StartPolling checks it so
        /// repeated parameter updates never start a second loop.
        /// </summary>
        private CancellationTokenSource? pollingCts;

        // Card styles; the check box accent color is inserted between the two parts
        private const string StylesBeforeAccent = """
            .expandable-card-title {
                font-weight: 500;
                font-size: 16px;
                font-family: 'Montserrat';
                color: black;
                width: 100%;
            }

            .expandable-card-title.expandable-card-title-expanded {
                font-weight: bold;
            }

            .icon-only-btn.e-btn,
            .icon-only-btn.e-btn.e-flat {
                width: 32px;
                height: 32px;
                min-width: 32px;
                padding: 0 !important;
                display: inline-flex !important;
                align-items: center !important;
                justify-content: center !important;
                border: none !important;
                border-radius: 50% !important;
                background-color: transparent !important;
                box-sizing: border-box;
                line-height: 1 !important;
            }

            .icon-only-btn.e-btn .e-btn-icon {
                margin: 0 !important;
                padding: 0 !important;
                width: auto !important;
                line-height: 1 !important;
            }

            .bit-panel {
                padding: 10px;
                width: 100%;
                background-color: #FFFFFF;
                font-family: 'Montserrat';
                box-sizing: border-box;
                min-width: 0;
            }

            .bit-flags-summary {
                display: flex;
                flex-direction: column;
                gap: 8px;
                padding-bottom: 16px;
                border-bottom: 1px solid #e3e3e8;
            }

            .bit-flags-title {
                font-size: 15px;
                font-weight: 500;
                color: #1a1a1a;
            }

            /* The fields share the card's width; on a narrow card they drop onto the next line instead of
               running out of the card */
            .bit-flags-row {
                display: flex;
                flex-wrap: wrap;
                gap: 8px 12px;
            }

            .bit-flags-field {
                display: flex;
                flex-direction: column;
                gap: 4px;
                flex: 0 1 140px;
                min-width: 96px;
            }

            .bit-flags-label {
                font-size: 11px;
                color: #8a8a99;
            }

            .bit-flags-value {
                display: inline-block;
                box-sizing: border-box;
                width: 100%;
                min-width: 96px;
                overflow: hidden;
                text-overflow: ellipsis;
                white-space: nowrap;
                padding: 3px 8px;
                border: 1px solid #d9d9d9;
                border-radius: 4px;
                background-color: #FFFFFF;
                font-size: 13px;
                color: #555;
            }

            .bit-options {
                display: flex;
                flex-wrap: wrap;
                gap: 8px 20px;
                margin: 16px 0 12px 0;
            }

            /* As the Settings_FactoryReset check boxes */
            .bit-option {
                display: flex;
                align-items: center;
                gap: 6px;
                margin: 0;
                font-size: 13px;
                color: #1a1a1a;
                cursor: pointer;
                user-select: none;
            }

            .bit-option input[type="checkbox"] {
                width: 14px;
                height: 14px;
                margin: 0;
                cursor: pointer;
                accent-color:
            """;

        /// <summary>
        /// Begins by finishing the check box rule opened at the end of StylesBeforeAccent;
        /// everything after that is ordinary CSS for the status icons, NA text, categories and
        /// grid.
        /// </summary>
        private const string StylesAfterAccent = """
            ;
            }

            .bit-status-icon {
                font-size: 18px;
            }

            .bit-status-ok {
                color: #029993;
            }

            .bit-status-error {
                color: #d32f2f;
            }

            /* BIT switched off: plain text, no field border, as the Shaft Counter card's "NA" values */
            .bit-na {
                color: black;
                font-family: 'Montserrat';
                font-size: 16px;
                font-weight: 500;
                padding-left: 10px;
                cursor: default;
            }

            .bit-note {
                margin: 0;
                font-size: 14px;
                color: #777;
            }

            .bit-no-errors {
                margin: 0;
                font-size: 14px;
                color: #1a1a1a;
                text-align: center;
            }

            .bit-categories {
                display: flex;
                flex-direction: column;
                gap: 10px;
            }

            .bit-category {
                border: 1px solid #d9d9d9;
                border-radius: 8px;
                padding: 4px 12px 10px 12px;
                margin: 0;
                background-color: #f5f5f5;
            }

            .bit-category legend {
                float: none;
                width: auto;
                padding: 0 6px;
                margin: 0;
                font-size: 14px;
                font-weight: 600;
                color: #d32f2f;
            }

            .bit-category-description {
                font-size: 14px;
                color: #1a1a1a;
            }

            /* The columns are percentages and the text wraps, so the grid shrinks and grows with the card.
               Only on a very narrow card (below the min-width) do the rows scroll sideways inside the grid
               rather than being cut off (Syncfusion scrolls the header along with the content). */
            .bit-grid.e-grid {
                font-family: 'Montserrat';
                border-radius: 8px;
                overflow: hidden;
                max-width: 100%;
            }

            .bit-grid.e-grid .e-gridheader .e-table,
            .bit-grid.e-grid .e-gridcontent .e-table {
                min-width: 300px;
            }

            .bit-grid-description.e-grid .e-gridheader .e-table,
            .bit-grid-description.e-grid .e-gridcontent .e-table {
                min-width: 440px;
            }

            .bit-grid.e-grid .e-gridcontent .e-content {
                overflow-x: auto !important;
            }

            /* Long error names wrap instead of being cut */
            .bit-grid.e-grid .e-rowcell {
                word-break: break-word;
            }

            /* Narrow browser window: tighter padding and smaller text, so more of the grid fits */
            @media (max-width: 600px) {
                .bit-panel {
                    padding: 6px;
                }

                .bit-options {
                    gap: 6px 14px;
                }

                .bit-grid.e-grid .e-rowcell,
                .bit-grid.e-grid .e-headercell {
                    padding-left: 6px !important;
                    padding-right: 6px !important;
                }

                .bit-grid.e-grid .e-rowcell {
                    font-size: 12px !important;
                }
            }

            .bit-grid.e-grid .e-headercell .e-headertext {
                font-family: 'Montserrat';
                font-weight: 600;
            }

            .bit-grid.e-grid .e-rowcell {
                font-size: 14px;
            }

            .bit-grid.e-grid .e-row:hover .e-rowcell {
                background-color: #E9E9F0 !important;
            }
            """;

        /// <summary>
        /// Every sequence number is a fixed constant that Blazor's diff uses to match frames
        /// between renders, so each must stay unique within its builder method and must not be
        /// computed at run time. The style element is emitted after the card on every render so the
        /// accent color follows the current UIApparence value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "expandable-panel");
            builder.AddAttribute(2, "style", "width: 100%; max-width: 750px;");
            // The card's body is a RenderFragment built from BuildCardBody, so the header and
            // content are rendered by the card component rather than here.
            builder.OpenComponent<Syncfusion.Blazor.Cards.SfCard>(3);
            builder.AddComponentParameter(4, "CssClass", "rounded-4");
            builder.AddComponentParameter(5, "style", expandBackgroundColor);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)BuildCardBody);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(131, "style");
            builder.AddMarkupContent(132, StylesBeforeAccent);
            // Added as text content between the two markup parts, so the color value is encoded as
            // text and cannot add new markup to the style element.
            builder.AddContent(133, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(134, StylesAfterAccent);
            builder.CloseElement();
        }

        /// <summary>
        /// Splits the card into the Syncfusion header and content slots, each filled by its own
        /// builder method.
        /// </summary>
        private void BuildCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Cards.CardHeader>(7);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)BuildCardHeader);
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Cards.CardContent>(25);
            builder.AddComponentParameter(26, "ChildContent", (RenderFragment)BuildCardContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// The title cell is clickable only while collapsed, through HeaderTitleClick, whereas the
        /// chevron button requests a toggle in both states.
        /// </summary>
        private void BuildCardHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "III");
            builder.OpenElement(11, "tr");

            builder.OpenElement(12, "td");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderTitleClick));
            // The pointer cursor appears only when a click on the title can still expand the card.
            builder.AddAttribute(14, "style", Expand ? "" : "cursor: pointer;");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "expandable-card-title " + (Expand ? "expandable-card-title-expanded" : ""));
            builder.AddContent(17, CardTitle);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "td");
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(20);
            builder.AddComponentParameter(21, "CssClass", expandButtonCss);
            builder.AddComponentParameter(22, "IconCss", expandIcon);
            // ExpandHandler only forwards the request to the parent, so the icon changes only
            // after the parent sends back a new Expand value.
            builder.AddComponentParameter(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExpandHandler));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The checks run in order: collapsed renders nothing, a known disabled test shows NA, and
        /// otherwise the optional options panel is followed by exactly one of the reading note, the
        /// category summary or the bit grid.
        /// </summary>
        private void BuildCardContent(RenderTreeBuilder builder)
        {
            if (!Expand)
            {
                return;
            }
            // Compared with false rather than negated because null means the enable setting is not
            // read yet, and that state must fall through to the reading note instead of NA.
            if (bitEnabled == false)
            {
                builder.AddMarkupContent(27, "<div class=\"rounded-4 bit-panel\"><span class=\"bit-na\">NA</span></div>");
                return;
            }

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "rounded-4 bit-panel");

            // The flag summary and the three check boxes exist only in detailed mode; the summary
            // view has no options.
            if (ShowDetailedInformation)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "bit-flags-summary");
                builder.AddMarkupContent(32, "<div class=\"bit-flags-title\">Errors</div>");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "bit-flags-row");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "bit-flags-field");
                builder.AddMarkupContent(37, "<span class=\"bit-flags-label\">Current</span>");
                builder.OpenElement(38, "span");
                builder.AddAttribute(39, "class", "bit-flags-value");
                // Before the first successful read errorFlags is null and FormatFlags shows N/A
                // instead of a number.
                builder.AddContent(40, FormatFlags(errorFlags?.Current));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "bit-options");

                builder.OpenElement(43, "label");
                builder.AddAttribute(44, "class", "bit-option");
                builder.OpenElement(45, "input");
                builder.AddAttribute(46, "type", "checkbox");
                // Inside this branch ShowDetailedInformation is true, so ShowOnlyUsedBits returns
                // the saved setting rather than being forced on.
                builder.AddAttribute(47, "checked", ShowOnlyUsedBits);
                builder.AddAttribute(48, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnUsedBitsChanged));
                builder.CloseElement();
                builder.AddMarkupContent(50, "<span>Used Bits Only</span>");
                builder.CloseElement();

                builder.OpenElement(52, "label");
                builder.AddAttribute(53, "class", "bit-option");
                builder.OpenElement(54, "input");
                builder.AddAttribute(55, "type", "checkbox");
                builder.AddAttribute(56, "checked", showErrorsOnly);
                builder.AddAttribute(57, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnErrorsOnlyChanged));
                builder.CloseElement();
                builder.AddMarkupContent(59, "<span>Errors only</span>");
                builder.CloseElement();

                builder.OpenElement(61, "label");
                builder.AddAttribute(62, "class", "bit-option");
                builder.OpenElement(63, "input");
                builder.AddAttribute(64, "type", "checkbox");
                builder.AddAttribute(65, "checked", showDescription);
                builder.AddAttribute(66, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnDescriptionChanged));
                builder.CloseElement();
                builder.AddMarkupContent(68, "<span>Description</span>");
                builder.CloseElement();

                builder.CloseElement();
            }

            // Null only until the first successful read, because later failed reads keep the
            // previous flags; readFailed picks between the failure text and the waiting text.
            if (errorFlags == null)
            {
                builder.OpenElement(69, "p");
                builder.AddAttribute(70, "class", "bit-note");
                builder.AddContent(71, readFailed ? "The encoder error flags could not be read." : "Reading the encoder error flags...");
                builder.CloseElement();
            }
            else if (!ShowDetailedInformation)
            {
                // Rebuilt on every render, which is cheap because it only tests four masks against
                // the flags.
                List<ErrorCategory> categories = GetErrorCategories();
                if (categories.Count == 0)
                {
                    builder.AddMarkupContent(72, "<p class=\"bit-no-errors\">No Errors</p>");
                }
                else
                {
                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "class", "bit-categories");
                    foreach (ErrorCategory category in categories)
                    {
                        builder.OpenElement(75, "fieldset");
                        builder.AddAttribute(76, "class", "bit-category");
                        builder.OpenElement(77, "legend");
                        builder.AddContent(78, category.Title);
                        builder.CloseElement();
                        builder.OpenElement(80, "div");
                        builder.AddAttribute(81, "class", "bit-category-description");
                        builder.AddContent(82, category.Description);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            else
            {
                // Returns the cached list when nothing relevant changed, so the grid gets the same
                // data source object across the twice-per-second re-renders.
                List<BitRow> rows = GetBitRows();
                builder.OpenComponent<Syncfusion.Blazor.Grids.SfGrid<BitRow>>(83);
                builder.AddComponentParameter(84, "DataSource", rows);
                builder.AddComponentParameter(85, "AllowSorting", true);
                builder.AddComponentParameter(86, "AllowTextWrap", true);
                // The extra class raises the table's minimum width to 440px when the description
                // column is visible.
                builder.AddComponentParameter(87, "CssClass", showDescription ? "bit-grid bit-grid-description" : "bit-grid");
                builder.AddComponentParameter(88, "Height", "auto");
                builder.AddComponentParameter(89, "ChildContent", (RenderFragment)BuildGridContent);
                // The key joins the row cache key and the description flag, so Blazor keeps the
                // same grid instance while both are unchanged and creates a new grid when the rows
                // or the column layout change.
                builder.SetKey($"{bitRowsKey}|{showDescription}");
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps only cell content, not headers, matching the break-word rule for long error names
        /// in the styles.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Grids.GridTextWrapSettings>(90);
            builder.AddComponentParameter(91, "WrapMode", Syncfusion.Blazor.Grids.WrapMode.Content);
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Grids.GridColumns>(93);
            builder.AddComponentParameter(94, "ChildContent", (RenderFragment)BuildGridColumns);
            builder.CloseComponent();
        }

        /// <summary>
        /// With the description shown the first three columns take 14% + 30% + 14% = 58% and the
        /// description column gets no width of its own; without it they take 20% + 60% + 20% = 100%
        /// and the description column is hidden.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(95);
            builder.AddComponentParameter(96, "Field", "Bit");
            builder.AddComponentParameter(97, "HeaderText", "Bit");
            builder.AddComponentParameter(98, "Width", showDescription ? "14%" : "20%");
            builder.AddComponentParameter(99, "Template", CellTemplate(row => row.Bit));
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(104);
            builder.AddComponentParameter(105, "Field", "Name");
            builder.AddComponentParameter(106, "HeaderText", "Error");
            builder.AddComponentParameter(107, "Width", showDescription ? "30%" : "60%");
            builder.AddComponentParameter(108, "Template", CellTemplate(row => row.Name));
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(113);
            builder.AddComponentParameter(114, "Field", "Status");
            builder.AddComponentParameter(115, "HeaderText", "Status");
            builder.AddComponentParameter(116, "Width", showDescription ? "14%" : "20%");
            builder.AddComponentParameter(117, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Justify);
            builder.AddComponentParameter(118, "Template", StatusTemplate);
            builder.CloseComponent();

            builder.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(122);
            builder.AddComponentParameter(123, "Field", "Meaning");
            builder.AddComponentParameter(124, "HeaderText", "Description");
            // Kept in the column set but hidden, so the grid's columns stay the same whichever
            // option is chosen.
            builder.AddComponentParameter(125, "Visible", showDescription);
            builder.AddComponentParameter(126, "Template", CellTemplate(row => row.Meaning));
            builder.CloseComponent();
        }

        // A grid cell showing one text of the row, styled by the row's state
        private static RenderFragment<object> CellTemplate(Func<BitRow, string> text) => context => cell =>
        {
            BitRow row = (BitRow)context;
            cell.OpenElement(0, "span");
            cell.AddAttribute(1, "style", RowStyle(row));
            cell.AddContent(2, text(row));
            cell.CloseElement();
        };

        // The status cell: an error or OK icon, nothing for reserved bits
        private static readonly RenderFragment<object> StatusTemplate = context => cell =>
        {
            BitRow row = (BitRow)context;
            if (row.Css == "bit-set")
            {
                cell.AddMarkupContent(0, "<i class=\"bi bi-x-circle-fill bit-status-icon bit-status-error\" title=\"Error\"></i>");
            }
            else if (row.Css == "bit-clear")
            {
                cell.AddMarkupContent(1, "<i class=\"bi bi-check-circle-fill bit-status-icon bit-status-ok\" title=\"OK\"></i>");
            }
        };

        /// <summary>
        /// Sets the icon, background and button class before the first render, so the card never
        /// renders without them.
        /// </summary>
        protected override void OnInitialized()
        {
            SetExpandedState(Expand);
        }

        /// <summary>
        /// Runs after every parent render, so StartPolling and StopPolling must both be safe to
        /// call repeatedly; the pollingCts guard and the null checks make repeated calls do
        /// nothing.
        /// </summary>
        protected override void OnParametersSet()
        {
            SetExpandedState(Expand);

            if (Expand)
            {
                StartPolling();
            }
            else
            {
                StopPolling();
            }
        }

        // Polls the error flags in the background at a fixed rate while the card is expanded
        private void StartPolling()
        {
            // Returns at once when a loop is already running or when there is no client to poll.
            if (pollingCts != null || string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }
            pollingCts = new CancellationTokenSource();
            // The task is discarded on purpose: failed reads and cancellation are caught inside
            // PollErrorFlags and ReadBitEnabled, so no exception is left unobserved.
            _ = PollErrorFlags(pollingCts.Token);
        }

        /// <summary>
        /// Cancel comes before Dispose so the loop's pending WaitForNextTickAsync ends with
        /// OperationCanceledException; clearing bitEnabled makes the next expansion read the enable
        /// setting again instead of reusing the old answer.
        /// </summary>
        private void StopPolling()
        {
            pollingCts?.Cancel();
            pollingCts?.Dispose();
            pollingCts = null;
            bitEnabled = null;
        }

        // The BIT enable setting: from the cached evaluation options, else read from the encoder
        private async Task<bool> ReadBitEnabled()
        {
            if (ManagerEvaluationOptions.IsEvaluationOptionsExist(ClientID))
            {
                return ManagerEvaluationOptions.Dic[ClientID].BuiltInTestEnabled;
            }
            if (!ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
            {
                return false;
            }
            try
            {
                return await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Read BIT failed: {ex.Message}");
                return false;
            }
        }

        private async Task PollErrorFlags(CancellationToken token)
        {
            // Created before the first read; the do-while reads once right away and then once per
            // tick, so the first values appear without waiting 500 ms.
            using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(PollIntervalMs));
            try
            {
                // Set on the poll task; the render it needs happens through InvokeAsync, which
                // runs StateHasChanged on the component's renderer context.
                bitEnabled = await ReadBitEnabled();
                // When the test is disabled the loop never starts, but pollingCts stays set, so
                // the setting is only checked again after the card is collapsed and opened once
                // more.
                if (bitEnabled == false)
                {
                    await InvokeAsync(StateHasChanged);
                    return;
                }
                do
                {
                    try
                    {
                        ErrorFlagsDto? flags = await EvaluationOptionsClient.GetErrorFlagsAsync(ClientID, true);
                        // A null result counts as a failure but leaves the previous errorFlags in
                        // place, so the displayed bits stay until a good read replaces them.
                        readFailed = flags == null;
                        if (flags != null)
                        {
                            errorFlags = flags;
                        }
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        readFailed = true;
                        logger.Warn($"{ClientID}: Read error flags failed: {ex.Message}");
                    }

                    // Re-renders after every attempt, successful or not, so readFailed and new
                    // flags both show up.
                    await InvokeAsync(StateHasChanged);
                }
                while (await timer.WaitForNextTickAsync(token));
            }
            catch (OperationCanceledException)
            {
                // Card collapsed/disposed - stop polling
            }
        }

        // Formats a flags value as hexadecimal, e.g. 0x221A
        private static string FormatFlags(uint? flags) => flags.HasValue ? $"0x{flags:X}" : "N/A";

        // Show Detailed Information: when off, only a categorized error (or "No Errors") summary is shown.
        // Read live from the manager cache so a changed setting takes effect without a restart.
        private bool ShowDetailedInformation => !string.IsNullOrWhiteSpace(ClientID)
            && ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowDetailedInformation;

        // Used Bits Only: hides the reserved bits. Forced on while detailed information is off.
        private bool ShowOnlyUsedBits => !ShowDetailedInformation
            || ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowOnlyUsedBits;

        // Errors only: shows only the bits flagged in the error flags.
        private bool showErrorsOnly => ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowErrorsOnly;

        // Description: shows the description column.
        private bool showDescription => ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowDescription;

        /// <summary>
        /// The cache is updated before the save, so the re-render after the handler shows the new
        /// option even if saving fails; the saved value is 1 or 0.
        /// </summary>
        private async Task OnUsedBitsChanged(ChangeEventArgs e)
        {
            bool isChecked = IsChecked(e);
            ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowOnlyUsedBits = isChecked;
            await SaveConfig("BuiltInTestShowOnlyUsedBits",
                config => config.BuiltInTestShowOnlyUsedBits = isChecked ? 1 : 0);
        }

        private async Task OnErrorsOnlyChanged(ChangeEventArgs e)
        {
            bool isChecked = IsChecked(e);
            ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowErrorsOnly = isChecked;
            await SaveConfig("BuiltInTestShowErrorsOnly",
                config => config.BuiltInTestShowErrorsOnly = isChecked ? 1 : 0);
        }

        private async Task OnDescriptionChanged(ChangeEventArgs e)
        {
            bool isChecked = IsChecked(e);
            ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowDescription = isChecked;
            await SaveConfig("BuiltInTestShowDescription",
                config => config.BuiltInTestShowDescription = isChecked ? 1 : 0);
        }

        /// <summary>
        /// Any value that is not a boolean true, including null, counts as unchecked.
        /// </summary>
        private static bool IsChecked(ChangeEventArgs e) => e.Value is bool b && b;

        // Loads the configuration, applies the change and saves it
        private async Task SaveConfig(string settingName, Action<AppConfig> apply)
        {
            try
            {
                var config = await ConfigService.LoadAsync();
                apply(config);
                await ConfigService.SaveAsync(config);
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Save {settingName} failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Cached result of GetBitRows; bitRowsKey starts empty and never equals a computed key,
        /// which always contains separators, so the first call with flags always builds the rows.
        /// </summary>
        private List<BitRow> bitRows = new List<BitRow>();
        private string bitRowsKey = "";

        // The error bits mapped to display rows and filtered by the options. Cached by a key over the
        // inputs so the grid keeps a stable data source across unrelated re-renders.
        private List<BitRow> GetBitRows()
        {
            // Before any flags arrive this returns the existing list, which starts out empty.
            if (errorFlags == null)
            {
                return bitRows;
            }
            bool onlyUsedBits = ShowOnlyUsedBits;
            // Used Bits Only hides the reserved rows (Name null); Errors Only then keeps just the rows
            // flagged in the current or last state.
            uint errorBits = errorFlags.Current | errorFlags.OccurredLastTime;
            // Includes the list of bit names so that a change in which bits are defined also
            // rebuilds the rows, not only a change in the flag values.
            string key = $"{errorBits}|{onlyUsedBits}|{showErrorsOnly}|{string.Join(",", errorFlags.Bits.Select(b => b.Name))}";
            if (key != bitRowsKey)
            {
                bitRowsKey = key;
                bitRows = errorFlags.Bits
                    .Where(b => !onlyUsedBits || b.Name != null)
                    .Where(b => !showErrorsOnly || (b.Name != null && ((errorBits >> b.Bit) & 1) != 0))
                    .Select(b =>
                    {
                        // Tests the bit at position b.Bit in the combined value; rows for set bits
                        // get Error status and the bit-set style.
                        bool invalid = ((errorBits >> b.Bit) & 1) != 0;
                        return new BitRow(
                            Bit: $"#{b.Bit:00}",
                            Name: b.Name ?? "reserved",
                            Status: b.Name == null ? "" : invalid ? "Error" : "OK",
                            Meaning: GetBitMeaning(b.Name),
                            Css: b.Name == null ? "bit-reserved" : invalid ? "bit-set" : "bit-clear");
                    })
                    .ToList();
            }
            return bitRows;
        }

        // The categories shown when the detailed information is off: every category with an error bit
        // set in the current or last state, ordered by title.
        private List<ErrorCategory> GetErrorCategories()
        {
            if (errorFlags == null)
            {
                return new List<ErrorCategory>();
            }
            // Only the customer-reportable bits
            uint errors = (errorFlags.Current | errorFlags.OccurredLastTime) & CustomerErrorsMask;
            // Bit 14 counts toward Power-On only where the encoder defines it
            bool encoderFault = errorFlags.Bits.Any(b => b.Bit == 14 && b.Name != null);
            uint powerOn = 0x60780u | (encoderFault ? 0x4000u : 0u);   // bits 7-10, 17, 18 and bit 14
            const uint rotationOnStartup = 0x1000;                     // bit 12 (NM shaft movement error)
            const uint runtime = 0x180000;                             // bits 19, 20
            const uint internalError = 0xA00000;                       // bits 21, 23
            var all = new List<(uint Bits, ErrorCategory Category)>
            {
                (powerOn, new ErrorCategory("Power-On", "Amplitude out of range, check mechanical mounting.")),
                (rotationOnStartup, new ErrorCategory("Rotation On Startup", "Overspeed on start up.")),
                (runtime, new ErrorCategory("Runtime", "Amplitude out of range.")),
                (internalError, new ErrorCategory("Internal Error", "Contact Dallerel Support.")),
            };
            // Sorted by title with the default string order, so all four categories appear as
            // Internal Error, Power-On, Rotation On Startup, Runtime.
            return all.Where(e => (errors & e.Bits) != 0).Select(e => e.Category).OrderBy(c => c.Title).ToList();
        }

        // Text style of a grid row by its state
        private static string RowStyle(BitRow row) => row.Css switch
        {
            "bit-set" => "color: #d32f2f; font-weight: 600;",
            "bit-reserved" => "color: #b0b0b0;",
            _ => "color: #000000;",
        };

        /// <summary>
        /// A null name means a reserved bit and gets the not-used text; a name missing from
        /// BitMeanings is shown as its own description.
        /// </summary>
        private static string GetBitMeaning(string? name) => name == null
            ? "Not used by this encoder firmware."
            : BitMeanings.TryGetValue(name, out string? meaning) ? meaning : name;

        /// <summary>
        /// With no delegate from the parent nothing happens, because the card never changes Expand
        /// itself.
        /// </summary>
        private async Task ExpandHandler()
        {
            if (OnToggleRequested.HasDelegate)
            {
                await OnToggleRequested.InvokeAsync(CardTitle);
            }
        }

        /// <summary>
        /// Clicking the title only expands; collapsing needs the chevron button.
        /// </summary>
        private async Task HeaderTitleClick()
        {
            if (!Expand)
            {
                await ExpandHandler();
            }
        }

        /// <summary>
        /// Expanded shows the up chevron and a white background, collapsed the down chevron and
        /// grey; called on both initialization and every parameter update so the look always
        /// follows Expand.
        /// </summary>
        private void SetExpandedState(bool isExpanded)
        {
            expandIcon = isExpanded ? closeIcon : openIcon;
            expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
            expandButtonCss = isExpanded ? "e-flat icon-only-btn icon-only-btn-expanded" : "e-flat icon-only-btn";
        }

        /// <summary>
        /// Cancels and releases any running poll so it stops fetching after the component is
        /// removed.
        /// </summary>
        public void Dispose()
        {
            StopPolling();
        }

        // One error bit, with its display text precomputed (Css selects the row's style)
        public record BitRow(string Bit, string Name, string Status, string Meaning, string Css);

        // A customer-facing error category and its explanation, shown when detailed information is off
        public record ErrorCategory(string Title, string Description);
    }
}

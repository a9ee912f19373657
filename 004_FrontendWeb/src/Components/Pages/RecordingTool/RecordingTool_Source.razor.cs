/*
 * Renders a toolbar row with a dropdown of saved recordings, Record and Stop buttons, optional
 * child content, and its own stylesheet. Each option string in ChartOptions is shown through
 * FormatChartOption, which turns a trailing date and time in the file name into a readable
 * timestamp and marks operational-mode files. The dropdown binds through BoundExistingOption.
 * While the parent's selection is the new-recording value, the dropdown keeps showing the last
 * existing option stored in lastExistingOption. A user pick goes through Select, which updates the
 * local parameter copy and notifies the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Linq.Expressions;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Frontend.Web.Data;

namespace Frontend.Web.Components.Pages.RecordingTool
{
    /// <summary>
    /// Holds no disposable state; all of its behaviour comes from its parameters and the two
    /// private fields below.
    /// </summary>
    public class RecordingTool_Source : ComponentBase
    {
        /// <summary>
        /// Raw option strings, used both as dropdown values and as input to the name parsing below;
        /// an empty list gives an empty dropdown.
        /// </summary>
        [Parameter] public List<string> ChartOptions { get; set; } = new();
        [Parameter] public string? SelectedChartOption { get; set; }
        [Parameter] public EventCallback<string?> SelectedChartOptionChanged { get; set; }

        [Parameter] public bool DisableExistingOption { get; set; }

        /// <summary>
        /// Written into the record button's id; only the two ids named in the style block get a
        /// dot-colour rule.
        /// </summary>
        [Parameter] public string RecordButtonId { get; set; } = null!;
        [Parameter] public bool RecordDisabled { get; set; }
        [Parameter] public bool StopDisabled { get; set; }
        [Parameter] public EventCallback OnRecord { get; set; }
        [Parameter] public EventCallback OnStop { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Pairs a raw option (Value) with its display text; the dropdown's field settings refer to
        /// these two property names as strings.
        /// </summary>
        private sealed class ChartOptionItem
        {
            public ChartOptionItem(string value, string text)
            {
                Value = value;
                Text = text;
            }

            public string Value { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// When SelectedChartOption equals this value, BoundExistingOption falls back to
        /// lastExistingOption, so the dropdown keeps the previous recording on screen.
        /// </summary>
        public const string NewRecordingOptionValue = "";

        /// <summary>
        /// Last non-blank selection seen, whether it came from the parent in OnParametersSet or
        /// from the user in Select; stays null until one arrives.
        /// </summary>
        private string? lastExistingOption;

        // Appended to a recording name when it was captured in operational mode.
        public const string OperationalModeSuffix = ".Opr";

        /// <summary>
        /// Rebuilt on every access, so each render parses all option names again and hands the
        /// dropdown a fresh list of new items.
        /// </summary>
        private List<ChartOptionItem> DisplayChartOptions =>
            ChartOptions.Select(option => new ChartOptionItem(option, FormatChartOption(option))).ToList();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "created-at-row");

            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "created-at-existing-content");
            builder.AddMarkupContent(4, "<span class=\"created-at-label\">Created by:</span>\n        ");

            // Points at BoundExistingOption so the dropdown's ValueExpression refers to the same
            // property used for Value and ValueChanged.
            Expression<Func<string?>> valueExpression = () => BoundExistingOption;
            RenderFragment fieldSettings = fieldBuilder =>
            {
                fieldBuilder.OpenComponent<DropDownListFieldSettings>(16);
                // These strings name ChartOptionItem properties; renaming the properties without
                // updating them breaks the text and value lookup.
                fieldBuilder.AddComponentParameter(17, "Text", "Text");
                fieldBuilder.AddComponentParameter(18, "Value", "Value");
                fieldBuilder.CloseComponent();
            };

            builder.OpenComponent<SfDropDownList<string, ChartOptionItem>>(5);
            builder.AddComponentParameter(6, "CssClass", "rounded-combobox");
            builder.AddComponentParameter(7, "DataSource", (IEnumerable<ChartOptionItem>)DisplayChartOptions);
            builder.AddComponentParameter(8, "Placeholder", "Select log file");
            builder.AddComponentParameter(9, "Width", "340px");
            builder.AddComponentParameter(10, "AllowFiltering", false);
            builder.AddComponentParameter(11, "Enabled", !DisableExistingOption);
            builder.AddComponentParameter(12, "Value", BoundExistingOption);
            builder.AddComponentParameter(13, "ValueChanged",
                EventCallback.Factory.Create<string?>(this, value => { BoundExistingOption = value; }));
            builder.AddComponentParameter(14, "ValueExpression", valueExpression);
            builder.AddAttribute(15, "ChildContent", fieldSettings);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(19, "\n    <span class=\"created-at-divider\"></span>\n    ");

            RenderFragment recordText = textBuilder => textBuilder.AddContent(30, "Record");
            RenderFragment stopText = textBuilder => textBuilder.AddContent(39, "Stop");

            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "recording-buttons");

            builder.OpenComponent<SfButton>(22);
            builder.AddComponentParameter(23, "id", RecordButtonId);
            builder.AddComponentParameter(24, "CssClass", "record-button");
            builder.AddComponentParameter(25, "IconCss", "e-icons e-circle");
            builder.AddComponentParameter(26, "IconPosition", IconPosition.Left);
            // Turns the parent's parameterless OnRecord into a MouseEventArgs callback for the
            // button's onclick; Stop is wired the same way.
            builder.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRecord));
            builder.AddComponentParameter(28, "Disabled", RecordDisabled);
            builder.AddAttribute(29, "ChildContent", recordText);
            builder.CloseComponent();

            builder.AddMarkupContent(31, "\n        ");

            builder.OpenComponent<SfButton>(32);
            builder.AddComponentParameter(33, "CssClass", "stop-button");
            builder.AddComponentParameter(34, "IconCss", "e-icons e-bullet-3");
            builder.AddComponentParameter(35, "IconPosition", IconPosition.Left);
            builder.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStop));
            builder.AddComponentParameter(37, "Disabled", StopDisabled);
            builder.AddAttribute(38, "ChildContent", stopText);
            builder.CloseComponent();

            builder.CloseElement();

            // The divider and extra content render only when the parent supplies content, so no
            // trailing divider appears otherwise.
            if (ChildContent != null)
            {
                builder.AddMarkupContent(40, "<span class=\"created-at-divider\"></span>");
                builder.AddContent(41, ChildContent);
            }

            builder.CloseElement();

            builder.AddMarkupContent(42, "\n\n\n");
            builder.OpenElement(43, "style");
            builder.AddMarkupContent(44, "\n    /* Wraps the buttons under the log-file picker when the window is too narrow for one line. */\n    .created-at-row {\n        display: flex;\n        align-items: center;\n        flex-wrap: wrap;\n        gap: 0.75rem;\n        max-width: 100%;\n        box-sizing: border-box;\n        font-family: \"Montserrat\", sans-serif;\n        border: 1px solid #d1d5db;\n        border-radius: 8px;\n        padding: 0.5rem 1rem;\n    }\n\n    .created-at-existing-content {\n        display: inline-flex;\n        align-items: center;\n        gap: 0.5rem;\n        white-space: nowrap;\n    }\n\n    .created-at-label {\n        font-size: 14px;\n    }\n\n    .created-at-divider {\n        align-self: stretch;\n        width: 1px;\n        min-height: 28px;\n        background: #d1d5db;\n    }\n\n    .recording-buttons {\n        display: inline-flex;\n        align-items: center;\n        gap: 0.75rem;\n    }\n\n    @media (max-width: 600px) {\n        .created-at-divider {\n            display: none;\n        }\n\n        .created-at-existing-content {\n            white-space: normal;\n            flex-wrap: wrap;\n        }\n    }\n\n    .recording-buttons .e-btn {\n        font-family: \"Montserrat\", sans-serif;\n        font-size: 12px;\n        font-weight: 500;\n        text-transform: none;\n        height: 28px;\n        min-height: 28px;\n        padding: 0 0.85rem;\n        border-radius: 999px;\n        box-shadow: none;\n    }\n\n    .recording-buttons .e-btn .e-btn-icon {\n        font-size: 10px;\n        margin-right: 0.35rem;\n    }\n\n    .recording-buttons .record-button.e-btn,\n    .recording-buttons .record-button.e-btn:hover,\n    .recording-buttons .record-button.e-btn:focus,\n    .recording-buttons .record-button.e-btn:active {\n        background-color: ");
            // The record button colour is read from UIApparence at render time, so the CSS rule is
            // split around two AddContent calls.
            builder.AddContent(45, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(46, ";\n        border-color: ");
            builder.AddContent(47, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(48, ";\n        color: #ffffff;\n    }\n\n    .recording-buttons .stop-button.e-btn,\n    .recording-buttons .stop-button.e-btn:hover,\n    .recording-buttons .stop-button.e-btn:focus,\n    .recording-buttons .stop-button.e-btn:active {\n        background-color: #ffffff;\n        border-color: #111111;\n        color: #111111;\n    }\n\n    .recording-buttons .e-btn:disabled,\n    .recording-buttons .stop-button.e-btn:disabled {\n        background-color: #f3f4f6;\n        border-color: #e5e7eb;\n        color: #9ca3af;\n        opacity: 1;\n    }\n\n    /* Idle shows a steady white dot; while recording the page alternates the button id so the\n       dot blinks red against the green pill. */\n    #PositionRecordingStartButtonOff .e-circle::before {\n        color: #ffffff;\n    }\n\n    #PositionRecordingStartButtonOn .e-circle::before {\n        color: #FF2D34;\n    }\n\n    .recording-buttons .record-button.e-btn:disabled .e-circle::before {\n        color: #9ca3af;\n    }\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Stores any non-blank selection from the parent; blank or new-recording values leave
        /// lastExistingOption as it was.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (!string.IsNullOrWhiteSpace(SelectedChartOption))
            {
                lastExistingOption = SelectedChartOption;
            }
        }

        /// <summary>
        /// Example: the parent selects "a.csv", then switches to the new-recording value; the
        /// getter still returns "a.csv". A null selection does not equal the empty constant, so
        /// null is returned as is.
        /// </summary>
        private string? BoundExistingOption
        {
            get => SelectedChartOption == NewRecordingOptionValue ? lastExistingOption : SelectedChartOption;
            set
            {
                // Blank picks are ignored, so clearing the dropdown never sends the new-recording
                // value to the parent.
                if (string.IsNullOrWhiteSpace(value))
                    return;

                Select(value);
            }
        }

        /// <summary>
        /// Skips the callback when the option is already selected. Otherwise it writes the
        /// parameter property directly, so the next render uses the new value before the parent
        /// answers, and the parent's next parameter set replaces it.
        /// </summary>
        private void Select(string option)
        {
            if (SelectedChartOption == option)
                return;

            if (!string.IsNullOrWhiteSpace(option))
            {
                lastExistingOption = option;
            }

            SelectedChartOption = option;
            SelectedChartOptionChanged.InvokeAsync(option);
        }

        /// <summary>
        /// Ignores the directory and the last extension and compares case-insensitively:
        /// "x.opr.csv" counts, while "x.Opr_b.csv" does not.
        /// </summary>
        public static bool IsOperationalModeRecording(string option)
        {
            return Path.GetFileNameWithoutExtension(option)
                .EndsWith(OperationalModeSuffix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "x.Opr.csv" gives "x" and "x.csv" gives "x"; slicing off the suffix is valid because
        /// IsOperationalModeRecording has already confirmed the name ends with it.
        /// </summary>
        public static string GetRecordingName(string option)
        {
            string name = Path.GetFileNameWithoutExtension(option);

            return IsOperationalModeRecording(option)
                ? name[..^OperationalModeSuffix.Length]
                : name;
        }

        /// <summary>
        /// Expects the recording name to end in _date_time, with the date as yyyy-MM-dd and the
        /// time as HH-mm-ss. On success it shows the timestamp as MM/dd/yyyy HH:mm:ss, plus a mode
        /// label for operational files.
        /// </summary>
        private static string FormatChartOption(string option)
        {
            string name = GetRecordingName(option);
            string[] parts = name.Split('_');
            // Fewer than three parts cannot hold a prefix plus date and time, so the raw option,
            // including any path and extension, is shown unchanged.
            if (parts.Length < 3)
                return option;

            // Taking the last two parts lets the prefix itself contain underscores.
            string datePart = parts[^2];
            string timePart = parts[^1];

            if (DateTime.TryParseExact(
                    $"{datePart} {timePart}",
                    "yyyy-MM-dd HH-mm-ss",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime parsedDateTime))
            {
                // The suffix was removed by GetRecordingName before parsing, so it reappears only
                // as this readable label.
                string modeLabel = IsOperationalModeRecording(option) ? " (Operational Mode)" : "";
                return parsedDateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + modeLabel;
            }

            // A date or time that fails the exact parse also falls back to the raw option string.
            return option;
        }
    }
}

/*
 * Renders an angle converter page: the user types a value, picks its unit and presses Convert,
 * which turns the value into degrees and rebuilds a grid of read-only fields showing the same
 * angle in nine units. Typing and choosing a unit only change component state, and the grid
 * changes only when Convert runs. When the page initialises it asks for a client identity and
 * raises a show-home-button notification. On disposal it raises the matching hide notification
 * with the same id and tag.
 */
using System.Globalization;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Records;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.Tools;

/// <summary>
/// Writes its render tree by hand, so the sequence numbers passed to the builder stay fixed per
/// call site, and those inside loops repeat each iteration as Blazor's diffing expects.
/// </summary>
public class Tools_AngleConversion : ComponentBase, IDisposable
{
    // ---------------------------------------------------------------- units ---

    private static readonly string[] Units =
    [
        "Revolution", "Degree", "mDegree", "Radian", "mRadian",
        "Arcsecond", "Arcmin", "NATO mil", "Soviet mil",
    ];

    /// <summary>
    /// Index into Units; it doubles as the option value in the select and as the case key in
    /// ToDegrees, so reordering Units changes both.
    /// </summary>
    private int selectedUnit;
    private decimal angleValue;

    /// <summary>
    /// Revolution (index 0) is capped at one full turn, and every other unit at 9,999,999.
    /// </summary>
    private decimal MaxValue => selectedUnit == 0 ? 1 : 9_999_999;

    private string clientId = "";
    /// <summary>
    /// Starts from zero degrees so the grid shows all nine fields with zeros before the first
    /// conversion.
    /// </summary>
    private List<(string Key, string Value)> results = BuildResults(0);

    [Inject]
    private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;

    [Inject]
    private EventNotification EventNotification { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n\n");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "angle-card");

        // Input column
        builder.OpenElement(4, "aside");
        builder.AddAttribute(5, "class", "angle-input");
        builder.AddMarkupContent(6, "<h2 class=\"angle-title\">Value to convert</h2>\n\n        ");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "angle-field");
        builder.AddMarkupContent(9, "<span class=\"angle-field-label\">Angle</span>\n            ");
        builder.OpenElement(10, "input");
        builder.AddAttribute(11, "type", "number");
        builder.AddAttribute(12, "class", "angle-field-input");
        builder.AddAttribute(13, "min", "0");
        builder.AddAttribute(14, "max", MaxValue);
        builder.AddAttribute(15, "step", "0.001");
        // Formats with the invariant culture so the number input always receives a dot decimal
        // separator, whatever the server culture is.
        builder.AddAttribute(16, "value", BindConverter.FormatValue(angleValue, CultureInfo.InvariantCulture));
        // Writes each keystroke back into angleValue without converting; text that cannot be
        // parsed as a decimal leaves the field unchanged.
        builder.AddAttribute(17, "oninput", EventCallback.Factory.CreateBinder(
            this, (decimal value) => angleValue = value, angleValue, CultureInfo.InvariantCulture));
        // Tells the renderer that this handler updates the value attribute, so the next diff does
        // not overwrite what the user is typing.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n\n        ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "angle-field");
        builder.AddMarkupContent(21, "<span class=\"angle-field-label\">Units</span>\n            ");
        builder.OpenElement(22, "select");
        builder.AddAttribute(23, "class", "angle-field-input");
        // Keeps the dropdown showing the selected unit after a re-render.
        builder.AddAttribute(24, "value", selectedUnit);
        builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnUnitChanged));
        for (int unitIndex = 0; unitIndex < Units.Length; unitIndex++)
        {
            builder.OpenElement(26, "option");
            builder.AddAttribute(27, "value", unitIndex);
            builder.AddContent(28, Units[unitIndex]);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n\n        ");

        // The Syncfusion button only triggers Convert, and the re-render that follows shows the
        // new results.
        builder.OpenComponent<SfButton>(30);
        builder.AddComponentParameter(31, "CssClass", "angle-convert-button");
        builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Convert));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, "Convert")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\n\n    ");

        // Results grid
        builder.OpenElement(36, "section");
        builder.AddAttribute(37, "class", "angle-results");
        // One disabled, read-only field per result, in the order BuildResults returns them.
        foreach (var (label, value) in results)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "angle-field");
            builder.OpenElement(40, "span");
            builder.AddAttribute(41, "class", "angle-field-label");
            builder.AddContent(42, label);
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n                ");
            builder.OpenElement(44, "input");
            builder.AddAttribute(45, "type", "text");
            builder.AddAttribute(46, "class", "angle-field-input angle-field-input-disabled");
            builder.AddAttribute(47, "value", value);
            builder.AddAttribute(48, "disabled");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n\n\n");

        // The style block is emitted inline with the component, so it is present whenever the page
        // renders.
        builder.OpenElement(50, "style");
        builder.AddMarkupContent(51, StyleSheet);
        builder.CloseElement();
    }

    /// <summary>
    /// In this $$ raw string, double braces insert the shared UIApparence button colours, while
    /// single braces stay literal CSS.
    /// </summary>
    private static string StyleSheet => $$"""

            .angle-card {
                width: 96%;
                margin: 0 auto;
                min-height: 420px;
                background-color: #ffffff;
                border-radius: 14px;
                padding: 26px 30px;
                display: flex;
                gap: 28px;
                font-family: 'Montserrat', sans-serif;
                color: #2f2f2f;
                box-sizing: border-box;
            }

            .angle-input {
                width: 220px;
                min-width: 220px;
                border-right: 1px solid #e3e3e3;
                padding-right: 22px;
                display: flex;
                flex-direction: column;
                gap: 16px;
            }

            .angle-title {
                font-size: 16px;
                font-weight: 700;
                margin: 0 0 4px 0;
                color: #2a2a2a;
            }

            .angle-results {
                flex: 1;
                display: grid;
                grid-template-columns: repeat(auto-fill, minmax(200px, 220px));
                gap: 18px 72px;
                align-content: start;
                min-width: 0;
            }

            .angle-field {
                display: flex;
                flex-direction: column;
                gap: 4px;
            }

            .angle-field-label {
                font-size: 12px;
                color: #9a9a9a;
            }

            .angle-field-input {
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

            .angle-field-input:focus {
                border-color: #888;
            }

            .angle-field-input-disabled,
            .angle-field-input:disabled {
                background-color: #f5f5f5;
                color: #000000;
            }

            .angle-convert-button.e-btn,
            .angle-convert-button.e-css.e-btn {
                align-self: flex-start;
                background-color: {{UIApparence.DallerelButton_BackgroundColor}};
                border-color: {{UIApparence.DallerelButton_BackgroundColor}};
                color: #ffffff;
                border-radius: 999px;
                min-width: 110px;
                height: 34px;
                font-size: 15px;
                padding: 0 20px;
            }

            .angle-convert-button.e-btn:not(:disabled):not(.e-disabled):hover,
            .angle-convert-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: {{UIApparence.DallerelButton_HoverBackgroundColor}};
                border-color: {{UIApparence.DallerelButton_HoverBorderColor}};
                color: {{UIApparence.DallerelButton_HoverForgroundColor}};
            }

            @media (max-width: 1100px) {
                .angle-card {
                    flex-direction: column;
                }

                .angle-input {
                    width: 100%;
                    border-right: none;
                    border-bottom: 1px solid #e3e3e3;
                    padding-right: 0;
                    padding-bottom: 16px;
                }
            }

        """;

    /// <summary>
    /// clientId stays empty until the identity provider answers, and Dispose sends whatever value
    /// it holds at that point.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        ClientIdentity clientIdentity = await ClientIdentityProvider.GetAsync();
        clientId = clientIdentity.InstanceId;

        EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>
        {
            Id = clientId,
            Data = "AngleConversion",
        });
    }

    /// <summary>
    /// Mirrors OnInitializedAsync with the same id and page tag, so the button shown for this
    /// client is hidden again.
    /// </summary>
    public void Dispose()
    {
        EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>
        {
            Id = clientId,
            Data = "AngleConversion",
        });
    }

    /// <summary>
    /// A value that is not an integer leaves the unit unchanged.
    /// </summary>
    private void OnUnitChanged(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out int unitIndex))
        {
            this.selectedUnit = unitIndex;
            // Re-clamps to the new unit's range, for example 5 degrees becomes 1 when Revolution
            // is chosen; the results stay as they are until Convert runs.
            this.angleValue = decimal.Clamp(this.angleValue, 0, MaxValue);
        }
    }

    /// <summary>
    /// Normalises the input first, then goes through degrees as the single pivot, so each unit
    /// needs only one to-degrees and one from-degrees formula.
    /// </summary>
    private void Convert()
    {
        // Rounds to three decimals with decimal's default banker's rounding (1.23456 becomes
        // 1.235, 1.2345 becomes 1.234), then clamps negatives to 0 and large values to MaxValue;
        // the rounded value is what the input shows afterwards.
        this.angleValue = decimal.Clamp(decimal.Round(this.angleValue, 3), 0, MaxValue);

        // The decimal-to-double cast can lose digits in the last places, which the three-decimal
        // output formatting hides.
        double degrees = ToDegrees((double)this.angleValue, this.selectedUnit);
        this.results = BuildResults(degrees);
    }

    // Normalizes the entered value into degrees, the internal pivot unit.
    private static double ToDegrees(double value, int unit) => unit switch
    {
        0 => value * 360.0,                 // Revolution
        1 => value,                         // Degree
        2 => value / 1_000.0,               // mDegree
        3 => value * 360.0 / (2 * Math.PI), // Radian
        4 => value * 360.0 / (2_000 * Math.PI), // mRadian
        5 => value / 3_600.0,               // Arcsecond
        6 => value / 60.0,                  // Arcmin
        7 => value * 360.0 / 6_400.0,       // NATO mil
        8 => value * 360.0 / 6_000.0,       // Soviet mil
        _ => value,
    };

    /// <summary>
    /// Each line reverses one ToDegrees case; for example, 90 degrees gives Radian 1.571, Arcsecond
    /// 324,000.0, Arcminute 5,400.00, NATO mil 1,600.000, Soviet mil 1,500.000 and Revolution
    /// 0.250. The "N" formats use the current culture's group and decimal separators, and
    /// arcseconds and arcminutes show fewer decimals because their values are much larger.
    /// </summary>
    private static List<(string Key, string Value)> BuildResults(double deg) =>
    [
        ("Degree", deg.ToString("N3")),
        ("mDegree", (deg * 1_000.0).ToString("N3")),
        ("Radian", (deg / 360.0 * 2.0 * Math.PI).ToString("N3")),
        ("mRadian", (deg / 360.0 * 2.0 * Math.PI * 1_000.0).ToString("N3")),
        ("Arcsecond", (deg * 3_600.0).ToString("N1")),
        ("Arcminute", (deg * 60.0).ToString("N2")),
        ("NATO mil", (deg / 360.0 * 6_400.0).ToString("N3")),
        ("Soviet mil", (deg / 360.0 * 6_000.0).ToString("N3")),
        ("Revolution", (deg / 360.0).ToString("N3")),
    ];
}

using System.Text.Json;
using System.Text.Json.Serialization;
namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides customization for pivot cell formatting, including numeric, currency, and date formats. 
    /// </summary>
    /// <remarks>
    /// These settings are used by the PivotEngine to format values before rendering. 
    /// - For type details, see <see cref="FormatType"/>. 
    /// </remarks>
    public class FormatSettings
    {
        /// <summary>
        /// Gets or sets alt symbol.
        /// </summary>
        [JsonPropertyName("altSymbol")]
        public string? AltSymbol { get; set; }

        /// <summary>
        /// Gets or sets calendar.
        /// </summary>
        [JsonPropertyName("calendar")]
        public string? Calendar { get; set; }

        /// <summary>
        /// Gets or sets currency.
        /// </summary>
        [JsonPropertyName("currency")]
        public string? Currency { get; set; }

        /// <summary>
        /// Gets or sets format.
        /// </summary>
        /// <summary>
        /// Supported value for DateTime Format(DateTime*) and Number Format(N*,F*,P*,C*,D*) and Custom Formatting.
        /// </summary>
        [JsonPropertyName("format")]
        public string? Format { get; set; }

        /// <summary>
        /// Gets or sets isServerRendered.
        /// </summary>
        /// <summary>
        /// When set to true displays number as server rendered string has predefined value.
        /// </summary>
        [JsonPropertyName("isServerRendered")]
        public bool IsServerRendered { get; set; }

        /// <summary>
        /// Gets or sets maximumFractionDigits.
        /// </summary>
        /// <summary>
        /// Maximum number of fraction digits.
        /// </summary>
        [JsonPropertyName("maximumFractionDigits")]
        public int MaximumFractionDigits { get; set; }

        /// <summary>
        /// Gets or sets maximumSignificantDigits.
        /// </summary>
        /// <summary>
        /// Maximum number of significant digits.
        /// </summary>
        [JsonPropertyName("maximumSignificantDigits")]
        public int MaximumSignificantDigits { get; set; }

        /// <summary>
        /// Gets or sets minimum fraction digits.
        /// </summary>
        /// <summary>
        /// Minimum number of fraction digits.
        /// </summary>
        [JsonPropertyName("minimumFractionDigits")]
        public int MinimumFractionDigits { get; set; }

        /// <summary>
        /// Gets or sets minimum integer digits.
        /// </summary>
        /// <summary>
        /// Minimum number of integer digits.
        /// </summary>
        [JsonPropertyName("minimumIntegerDigits")]
        public int MinimumIntegerDigits { get; set; }

        /// <summary>
        /// Gets or sets minimum significant digits.
        /// </summary>
        /// <summary>
        /// Minimum number of significant digits.
        /// </summary>
        [JsonPropertyName("minimumSignificantDigits")]
        public int MinimumSignificantDigits { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets custom format type of the value.
        /// </summary>
        /// <summary>
        /// Supported (DateTime and Number) Format.
        /// </summary>
        [JsonPropertyName("type")]
        public FormatType Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether use grouping (on by default; off drops the
        /// group separators).
        /// </summary>
        [JsonPropertyName("useGrouping")]
        public bool UseGrouping { get; set; } = true;
    }
}

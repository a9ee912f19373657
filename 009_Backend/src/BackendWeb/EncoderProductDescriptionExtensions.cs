/*
 * Builds display text for an encoder product. Full mode joins both trimmed descriptions with a
 * blank line and skips empty ones. Short mode takes the longer description and cuts it after its
 * first sentence.
 */
using Shared.DB;

namespace BackendWeb;

internal static class EncoderProductDescriptionExtensions
{
    public static string Description(this EncoderProduct product, bool full)
    {
        string first = product.EncoderDescription1?.Trim() ?? "";
        string second = product.EncoderDescription2?.Trim() ?? "";

        if (full)
        {
            return string.Join(separator: "\n\n", values: new[] { first, second }.Where(d => d.Length > 0));
        }

        // On equal lengths the first description wins, so two empty descriptions give an empty
        // result.
        string preferred = second.Length > first.Length
            ? second
            : first;
        int firstSentenceEnd = preferred.IndexOf(value: ". ", comparisonType: StringComparison.Ordinal);
        // A sentence end at index 0, or at 240 or later, is ignored and the length rule below
        // applies.
        if (firstSentenceEnd > 0 && firstSentenceEnd < 240)
        {
            return preferred.Substring(startIndex: 0, length: firstSentenceEnd + 1);
        }

        // Text over 240 characters is cut to 240, trimmed at the end and given an ellipsis.
        return preferred.Length <= 240
            ? preferred
            : preferred.Substring(startIndex: 0, length: 240).TrimEnd() + "…";
    }
}

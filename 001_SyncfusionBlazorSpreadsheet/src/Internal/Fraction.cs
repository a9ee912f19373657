/*
 * Fraction: the nearest fraction to a number with a denominator of at most the given number of
 * digits, for the fraction number format of the footer aggregate.
 */
using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>A numerator and a denominator (spelt as its callers spell it).</summary>
    internal class FractionValue
    {
        internal int Numerator { get; set; }

        internal int Denumerator { get; set; }
    }

    /// <summary>Converts numbers to fractions.</summary>
    internal static class Fraction
    {
        /// <summary>
        /// The fraction closest to value whose denominator has at most digits digits (1 gives
        /// denominators up to 9, 2 up to 99); for example 0.5 gives 1/2 and 3.25 gives 13/4.
        /// </summary>
        internal static FractionValue ConvertToFraction(double value, int digits)
        {
            int maxDenominator = (int)Math.Pow(10, Math.Max(1, digits)) - 1;
            int bestNumerator = (int)Math.Round(value);
            int bestDenominator = 1;
            double bestError = Math.Abs(value - bestNumerator);
            for (int denominator = 2; denominator <= maxDenominator && bestError > 0; denominator++)
            {
                int numerator = (int)Math.Round(value * denominator);
                double error = Math.Abs(value - ((double)numerator / denominator));
                if (error < bestError)
                {
                    bestError = error;
                    bestNumerator = numerator;
                    bestDenominator = denominator;
                }
            }

            return new FractionValue { Numerator = bestNumerator, Denumerator = bestDenominator };
        }
    }
}

/*
 * Estimates the centre of the cosine/sine sample pairs with an algebraic least-squares circle fit,
 * then takes the mean distance of the samples from that centre as the radius. The offsets are
 * returned as the negated centre, which is the shift that moves the centre to the origin.
 */
using System;

namespace BusinessLogicLayer.Encoders
{
    /// <summary>
    /// Fits sine/cosine samples to an ellipse, derives offsets and the mean radius (ECR value).
    /// </summary>
    public static class Calibration
    {
        /// <param name="sineSample">Sine samples after auto-calibration</param>
        /// <param name="cosineSample">Cosine samples after auto-calibration</param>
        /// <param name="sineOffset">Computed sine offset (a units)</param>
        /// <param name="cosineOffset">Computed cosine offset (a units)</param>
        /// <param name="finalRadius">Mean radius of fitted ellipse (ECR value, a units)</param>
        /// <returns>True when calibration succeeds</returns>
        public static bool CalculateOffsets(
            double[] sineSample,
            double[] cosineSample,
            double finalStep,
            out double sineOffset,
            out double cosineOffset,
            out double finalRadius)
        {
            if (sineSample == null || cosineSample == null)
                throw new ArgumentNullException("Input arrays cannot be null");
            if (sineSample.Length != cosineSample.Length)
                throw new ArgumentException("Sine and Cosine arrays must have the same length");

            int len = sineSample.Length;
            // Fewer than three pairs cannot fix a circle, so all outputs are zeroed and false is
            // returned rather than throwing.
            if (len < 3)
            {
                sineOffset = cosineOffset = finalRadius = 0.0;
                return false;
            }

            double sumX = 0.0, sumY = 0.0, sumXX = 0.0, sumYY = 0.0, sumXY = 0.0;
            // With x the cosine and y the sine sample, sumXYY accumulates x²·y and sumYXX
            // accumulates x·y².
            double sumXXX = 0.0, sumXYY = 0.0, sumYXX = 0.0, sumYYY = 0.0;
            double a, b, c, d, e, denom;
            double totalDistance = 0.0;

            for (int i = 0; i < len; i++)
            {
                double x = cosineSample[i];
                double y = sineSample[i];

                double xx = x * x;
                double yy = y * y;
                double xy = x * y;

                sumX += x;
                sumY += y;
                sumXX += xx;
                sumYY += yy;
                sumXY += xy;

                sumXXX += xx * x;
                sumXYY += xx * y;
                sumYXX += yy * x;
                sumYYY += yy * y;
            }

            // These are the normal equations scaled by len: the centre (xc, yc) solves a·xc + b·yc
            // = c/2 and b·xc + d·yc = e/2.
            a = len * sumXX - sumX * sumX;
            b = len * sumXY - sumX * sumY;
            c = len * (sumXXX + sumYXX) - (sumXX + sumYY) * sumX;
            d = len * sumYY - sumY * sumY;
            e = len * (sumXYY + sumYYY) - (sumXX + sumYY) * sumY;
            denom = 2.0 * (a * d - b * b);

            // The denominator is zero when all points lie on one line or coincide, for example
            // every sample at (1, 1), so no unique centre exists.
            if (Math.Abs(denom) < 1e-12)
            {
                sineOffset = cosineOffset = finalRadius = 0.0;
                return false;
            }

            cosineOffset = (d * c - b * e) / denom;
            sineOffset = (a * e - b * c) / denom;

            for (int i = 0; i < len; i++)
            {
                double distanceX = cosineSample[i] - cosineOffset;
                double distanceY = sineSample[i] - sineOffset;
                totalDistance += Math.Sqrt(distanceX * distanceX + distanceY * distanceY);
            }

            finalRadius = totalDistance / len;
            // For example, samples (3,0), (2,1), (1,0) and (2,-1) give centre (2, 0) and radius 1,
            // so cosineOffset is returned as -2 and sineOffset as 0.
            sineOffset = -sineOffset;
            cosineOffset = -cosineOffset;

            return true;
        }
    }
}

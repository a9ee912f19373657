/*
 * Stateless numeric routines that turn sampled sine/cosine or electric-angle data into calibration
 * values. CalculateOffsets searches for sine and cosine shifts that put the samples on a circle.
 * The CAA path builds upward: IndexCalc picks for one sample the best-agreeing fine and coarse
 * periods, CoarseToFineError turns that into a per-sample phase error, CalculateCaa rotates the
 * coarse data degree by degree until that error's spread is small, and CalculateCaaAndMaa chains
 * three CalculateCaa runs across fine, medium and coarse channels. Arrays passed together must
 * have matching lengths.
 */
using System;
using System.Linq;

namespace BusinessLogicLayer.Encoders;

/// <summary>
/// Pure offset / CAA / MAA algorithms used by the manual-calibration screens.
/// </summary>
public static class ManualCalibrationAlgorithms
{
    /// <summary>VB "FinalStep = 1" constant used by all manual offset algorithms.</summary>
    public const double OffsetsFinalStep = 1.0;

    /// <summary>
    /// Binary search that shifts the Sine/Cosine signals until the sample tracks a perfect
    /// circle. A local half-step variable <paramref name="p"/>
    /// halves whenever no shift reduces the error.
    /// The input arrays are cloned and left unchanged.
    /// </summary>
    /// <param name="sineSample">Sine ADC values.</param>
    /// <param name="cosineSample">Cosine ADC values.</param>
    /// <param name="finalStep">Smallest half-step that terminates the search (VB constant: <see cref="OffsetsFinalStep"/>).</param>
    /// <param name="sineShift">Accumulated ADC shift applied to Sine to reach the optimum.</param>
    /// <param name="cosineShift">Accumulated ADC shift applied to Cosine to reach the optimum.</param>
    /// <param name="finalRadius">Resulting average radius of the shifted circle.</param>
    public static bool CalculateOffsets(
        double[] sineSample,
        double[] cosineSample,
        double finalStep,
        out double sineShift,
        out double cosineShift,
        out double finalRadius)
    {
        // Zeroed first so every early false return leaves the outs at 0.
        sineShift = 0;
        cosineShift = 0;
        finalRadius = 0;

        if ((sineSample.Length == 0) || (sineSample.Length != cosineSample.Length))
            return false;

        // Shifts are applied to these copies, leaving the caller's arrays unchanged.
        double[] Sine = (double[])sineSample.Clone();
        double[] Cosine = (double[])cosineSample.Clone();

        // p = half-step of the shift search.
        double averag = Math.Sqrt(Sine[0] * Sine[0] + Cosine[0] * Cosine[0]);
        // The first sample's radius seeds both target and step; a first sample at the origin makes
        // p 0, so the loop never runs and the method returns true with radius 0.
        double p = averag;

        // Guard against pathological input that never converges (e.g. flat
        // sample where the radius stays < finalStep, or sub-double-ULP p/2)
        const int LoopSafety = 100_000;
        // Counts moves and halvings alike; past 100000 the method returns false with partial
        // shifts and finalRadius still 0.
        int Ems_limit = 0;

        while (p >= finalStep)
        {
            // Err1 is the current total deviation from the target radius; Err2 to Err5 try
            // shifting sine or cosine by ±p, Err6 and Err7 try moving the target itself by ±p.
            double Err1 = 0, Err2 = 0, Err3 = 0, Err4 = 0, Err5 = 0, Err6 = 0, Err7 = 0;

            for (int i = 0; i < Sine.Length; i++)
            {
                Err1 += Math.Abs(Math.Sqrt(Sine[i] * Sine[i] + Cosine[i] * Cosine[i]) - averag);
                Err2 += Math.Abs(Math.Sqrt(Math.Pow(Sine[i] + p, 2) + Cosine[i] * Cosine[i]) - averag);
                Err3 += Math.Abs(Math.Sqrt(Math.Pow(Sine[i] - p, 2) + Cosine[i] * Cosine[i]) - averag);
                Err4 += Math.Abs(Math.Sqrt(Sine[i] * Sine[i] + Math.Pow(Cosine[i] + p, 2)) - averag);
                Err5 += Math.Abs(Math.Sqrt(Sine[i] * Sine[i] + Math.Pow(Cosine[i] - p, 2)) - averag);
                Err6 += Math.Abs(Math.Sqrt(Sine[i] * Sine[i] + Cosine[i] * Cosine[i]) - (averag + p));
                Err7 += Math.Abs(Math.Sqrt(Sine[i] * Sine[i] + Cosine[i] * Cosine[i]) - (averag - p));
            }

            // Each branch needs strict improvement over Err1 and every later candidate, so on a
            // tie for lowest the later candidate in the chain wins.
            if ((Err2 < Err1) && (Err2 < Err3) && (Err2 < Err4) && (Err2 < Err5) && (Err2 < Err6) && (Err2 < Err7))
            {
                sineShift += p;
                for (int i = 0; i < Sine.Length; i++)
                    Sine[i] += p;
            }
            else if ((Err3 < Err1) && (Err3 < Err4) && (Err3 < Err5) && (Err3 < Err6) && (Err3 < Err7))
            {
                sineShift -= p;
                for (int i = 0; i < Sine.Length; i++)
                    Sine[i] -= p;
            }
            else if ((Err4 < Err1) && (Err4 < Err5) && (Err4 < Err6) && (Err4 < Err7))
            {
                cosineShift += p;
                for (int i = 0; i < Cosine.Length; i++)
                    Cosine[i] += p;
            }
            else if ((Err5 < Err1) && (Err5 < Err6) && (Err5 < Err7))
            {
                cosineShift -= p;
                for (int i = 0; i < Cosine.Length; i++)
                    Cosine[i] -= p;
            }
            else if ((Err6 < Err1) && (Err6 < Err7))
            {
                averag += p;
            }
            else if (Err7 < Err1)
            {
                averag -= p;
            }
            else
            {
                // The step shrinks only when no move helps, so with p starting at 1000 and
                // finalStep 1 the loop ends after ten halvings, at p of about 0.98.
                p = p / 2;
            }

            if (++Ems_limit > LoopSafety)
                return false;
        }

        finalRadius = averag;
        return true;
    }

    /// <summary>Rounds half away from zero – .NET's default is banker's rounding.</summary>
    public static int RoundToInt(double value)
        => (int)Math.Round(value, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Roundness percentage: 100 - (max-min)/((max+min)/2)*100 over the per-point radii.
    /// </summary>
    public static double RoundnessPercent(System.Collections.Generic.IReadOnlyCollection<double> radii)
    {
        // Max and Min throw on an empty collection. Radii 99 and 101 give spread 2 over mean 100,
        // so 98 percent.
        double max = radii.Max();
        double min = radii.Min();
        return 100 - ((max - min) / ((max + min) / 2)) * 100;
    }

    /// <summary>VB electric angle (radians → degrees, normalized to [0, 360)) = atan2(Sine, Cosine) * 180/π mod 360.</summary>
    public static double ElectricAngleDeg(double sine, double cosine)
        => ((Math.Atan2(sine, cosine) * 180 / Math.PI) + 360) % 360;

    /// <summary>
    /// Fine-zero shift hint from calculated Sine/Cosine data. Sorts the electric angles and
    /// returns the midpoint of the largest gap when the gap exceeds 20°; otherwise a
    /// 180°-shifted value derived from that gap.
    /// </summary>
    public static double FineOnlyShiftDeg(double[] sine, double[] cosine)
    {
        // The length comes from sine, so cosine must be at least as long.
        double[] values = new double[sine.Length];
        for (int i = 0; i < sine.Length; i++)
            values[i] = ElectricAngleDeg(sine[i], cosine[i]);

        Array.Sort(values);
        double minShift = 0, maxShift = 0, maxDiff = double.MinValue;
        // Only sorted neighbours are compared, so the gap wrapping from the largest angle past 0°
        // is not considered; the strict comparison keeps the first of equal gaps.
        for (int i = 1; i < values.Length; i++)
        {
            double diff = values[i] - values[i - 1];
            if (diff > maxDiff) { maxDiff = diff; minShift = values[i - 1]; maxShift = values[i]; }
        }

        // Angles 10, 40, 50 give gaps 30 and 10, so the result is 30/2 + 10 = 25. With fewer than
        // two angles both shifts stay 0 and the fallback returns 270.
        if (maxDiff > 20)
            return (Math.Abs(maxShift - minShift)) / 2 + minShift;
        return ((Math.Abs(maxShift - minShift) + minShift - 180) / 2 + 360) % 360;
    }

    /// <summary>
    /// VB index_calc: for each coarse step, find the fine step whose sub-block contains the coarse
    /// electric angle; the smallest relative phase error picks the fine/coarse index pair.
    /// </summary>
    private static void IndexCalc(double fineEcr, double coarseEcr, double fineEa, double coarseEa,
        out uint fineIndexOut, out uint coarseIndexOut)
    {
        // The cast precedes doubling; these out-of-range indices survive only if no candidate's
        // error drops below 360, as when coarseEcr is below 1.
        fineIndexOut = (uint)fineEcr * 2;
        coarseIndexOut = (uint)coarseEcr * 2;
        double phase_error = 360;

        for (int i = 0; i < coarseEcr; i++)
        {
            double coars_step_EA = (coarseEa / coarseEcr + i * (360 / coarseEcr));
            double fine_step_EA_err = ((coars_step_EA * fineEcr) / 360);
            int fine_step_EA = (int)fine_step_EA_err;
            // The fractional fine period times 360 is the electric angle this fine step would
            // need; over half a period off fineEa picks the neighbouring step, wrapping between 0
            // and fineEcr − 1.
            double fine_EA_err = (fine_step_EA_err - fine_step_EA) * 360 - fineEa;
            if (fine_EA_err > 180)
            {
                fine_step_EA++;
                if (fine_step_EA > fineEcr - 1)
                    fine_step_EA = 0;
            }
            else if (fine_EA_err < -180)
            {
                fine_step_EA--;
                if (fine_step_EA < 0)
                    fine_step_EA = (int)fineEcr - 1;
            }
            double fine_EA = fine_step_EA * (double)(360 / fineEcr) + fineEa / fineEcr;
            fine_EA_err = coars_step_EA - fine_EA;
            if (fine_EA_err > 180)
            {
                coars_step_EA = coars_step_EA - 360;
                fine_EA_err = coars_step_EA - fine_EA;
            }
            else if (fine_EA_err < -180)
            {
                coars_step_EA = coars_step_EA + 360;
                fine_EA_err = coars_step_EA - fine_EA;
            }
            // Example: fineEcr 4, coarseEcr 2, fineEa 180, coarseEa 90: i = 0 gives coarse 45,
            // fine step 0 and fine angle 45, error 0; i = 1 gives 225 against 225, also 0, but a
            // tie never replaces the earlier pick.
            if (Math.Abs(fine_EA_err) < phase_error)
            {
                phase_error = Math.Abs(fine_EA_err);
                fineIndexOut = (uint)fine_step_EA;
                coarseIndexOut = (uint)i;
            }
        }
    }

    /// <summary>VB CoarseToFine_Error – phase error between fine and coarse sample data after index_calc.</summary>
    private static double[] CoarseToFineError(double[] fineEa, double[] coarseEa, double fineEcr, double coarseEcr,
        uint[] fineIndexOut)
    {
        double[] CF_Error = new double[fineEa.Length];
        for (int i = 0; i < fineEa.Length; i++)
        {
            IndexCalc(fineEcr, coarseEcr, fineEa[i], coarseEa[i], out uint fineIndex, out uint coarseIndex);
            fineIndexOut[i] = fineIndex;
            // Rebuilds both angles over the full turn from the chosen indices; the IndexCalc
            // example gives fine 0.5·90 = 45 and coarse 0.25·180 = 45, error 0.
            double fine_EA = (fineEa[i] / 360 + fineIndex) * (360 / fineEcr);
            double coarse_EA = (coarseEa[i] / 360 + coarseIndex) * (360 / coarseEcr);
            CF_Error[i] = coarse_EA - fine_EA;
            if (CF_Error[i] < -180)
                CF_Error[i] += 360;
            else if (CF_Error[i] > 180)
                CF_Error[i] -= 360;
        }
        return CF_Error;
    }

    /// <summary>
    /// VB CAA_calc for ONE coarse revolution: finds offsetG such that the error spread is at most 288/(fine*coarse),
    /// returning the one-revolution CAA. <paramref name="overflow"/> is set when the search reaches 360°.
    /// </summary>
    public static bool CalculateCaa(
        double[] fineEa, double[] coarseEa, double fineEcr, double coarseEcr,
        out double caa, out bool overflow, out uint[] fineIndexOut)
    {
        // Allowed error spread; fineEcr 64 and coarseEcr 3 allow 288/192 = 1.5 degrees.
        double max_En = 288 / (fineEcr * coarseEcr);
        overflow = false;
        fineIndexOut = new uint[fineEa.Length];

        double offsetG = 0;
        double[] CF_Error = CoarseToFineError(fineEa, coarseEa, fineEcr, coarseEcr, fineIndexOut);
        // Each pass rotates a fresh copy of the coarse data back by one more degree, so the
        // caller's array stays intact and fineIndexOut holds the latest pass's indices.
        while (Math.Abs(CF_Error.Max() - CF_Error.Min()) > max_En)
        {
            offsetG++;
            double[] localCoarse = new double[coarseEa.Length];
            for (int i = 0; i < coarseEa.Length; i++)
                localCoarse[i] = (coarseEa[i] - offsetG + 360) % 360;
            CF_Error = CoarseToFineError(fineEa, localCoarse, fineEcr, coarseEcr, fineIndexOut);
            // Reaching a 360-degree rotation ends the search as overflow with a false result, and
            // the caa reported then leaves offsetG out.
            if (offsetG >= 360)
            {
                overflow = true;
                caa = ((CF_Error.Min() + CF_Error.Max()) / 2) * coarseEcr;
                return false;
            }
        }

        // Residual midpoint scaled to coarse electric degrees plus the rotation: errors −0.5 to
        // 0.3, coarseEcr 3, offsetG 2 give −0.1·3 + 2 = 1.7.
        caa = ((CF_Error.Min() + CF_Error.Max()) / 2) * coarseEcr + offsetG;
        return true;
    }

    /// <summary>
    /// VB CAA_MAA_calc chain: computes the CAA of coarse vs. medium, offsets the coarse data by it,
    /// derives the MAA of fine vs. medium and corrects the CAA with it.
    /// </summary>
    public static bool CalculateCaaAndMaa(
        double[] fineEa, double[] mediumEa, double[] coarseEa,
        double fineEcr, double mediumEcr, double coarseEcr,
        double eaResolution,
        out double caa, out double maa, out bool overflow)
    {
        maa = double.NaN;

        // Medium takes the fine role here, so this stage measures coarse against medium.
        bool caaCalcSuccess = CalculateCaa(mediumEa, coarseEa, mediumEcr, coarseEcr, out caa, out overflow, out _);

        // Offset the coarse data by the trial CAA so its phases align with the medium channel
        double[] coarseEaLocal = new double[coarseEa.Length];
        for (int i = 0; i < coarseEa.Length; i++)
            coarseEaLocal[i] = (((coarseEa[i] - caa + 360) % 360) / 360) * eaResolution;

        // Only the per-sample medium indices are kept from this run; its CAA and overflow do not
        // reach the result.
        CalculateCaa(mediumEa, coarseEaLocal, mediumEcr, coarseEcr, out _, out _, out uint[] fineIndexOut);

        double[] mediumEaLocal = new double[fineEa.Length];
        for (int i = 0; i < fineEa.Length; i++)
            mediumEaLocal[i] = (mediumEa[i] / 360 + fineIndexOut[i]) * (360 / mediumEcr);

        // A coarse ECR of 1 treats the rebuilt medium angle as a single-period signal against the
        // fine channel.
        bool maaCalcSuccess = CalculateCaa(fineEa, mediumEaLocal, fineEcr, 1, out maa, out bool overflow2, out _);

        overflow |= overflow2;
        maa = maa * mediumEcr;
        // MAA 0.5 with mediumEcr 16 becomes 8, and for coarseEcr 3 the CAA gains 8/16·3 = 1.5.
        caa += (maa / mediumEcr) * coarseEcr;
        // Success depends on the first and last stages only; overflow from both is combined above.
        return caaCalcSuccess && maaCalcSuccess;
    }
}

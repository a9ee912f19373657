/*
 * Converts loosely typed database values into the 32-bit words a firmware parameter expects.
 * EncodeToWords first coerces the value with a kind-specific helper or string handling, then packs
 * it into one word for the integer, float, enum and frequency kinds, two for F64 and six for Cat6
 * text. Every word is returned as an int holding the raw bit pattern, so unsigned values above
 * int.MaxValue come back negative.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BusinessLogicLayer.Encoders 
{ 
    public static class FwEncoding
    {
        /// <summary>
        /// Encodes a DB value into 1..6 u32 "words" ready to be sent to the FW.
        /// The caller is responsible for chunking/sending if needed
        /// this returns as many words as the kind requires (max 6).
        /// </summary>
        public static List<int> EncodeToWords(object value, FwValueKind kind)
        {
            // A null value defaults to 0.
            if (value == null)
                value = 0;

            // Because null was replaced by the int 0, numeric kinds encode zero, Cat6 encodes the
            // text "0", and ProtocolEnum throws FormatException for "0".
            switch (kind)
            {
                case FwValueKind.U32:
                    // For example, 3000000000u or the string "3000000000" becomes the word
                    // -1294967296, the same 32 bits read as signed.
                    return new List<int> { unchecked((int)ToU32(value)) };

                case FwValueKind.I32:
                    return new List<int> { ToI32(value) };

                case FwValueKind.F32:
                    // The float's IEEE 754 bit pattern is sent, not its numeric value: 1.0 becomes
                    // 0x3F800000 (1065353216).
                    return new List<int> { unchecked((int)FloatToU32(ToF32(value))) };

                case FwValueKind.F64:
                    {
                        double d = ToF64(value);
                        var bytes = BitConverter.GetBytes(d); // little-endian, 8 bytes
                        // On a little-endian host, 1.0 is 0x3FF0000000000000, giving lo = 0 and hi
                        // = 0x3FF00000; lo, taken from bytes 0 to 3, is listed first.
                        int lo = BitConverter.ToInt32(bytes, 0);
                        int hi = BitConverter.ToInt32(bytes, 4);
                        return new List<int> { lo, hi };
                    }

                case FwValueKind.ProtocolEnum:
                    {
                        // Protocol values:
                        // 0 SSI, 1 BiSS, 2 AqB
                        var s = value.ToString().Trim();
                        // Matching is exact and case-sensitive after trimming, so " BiSS " maps to
                        // 1 but "biss" throws FormatException.
                        uint code = s switch
                        {
                            "SSI" => 0u,
                            "BiSS" => 1u,
                            "AqB" => 2u,
                            _ => throw new FormatException($"Unknown Protocol '{s}'")
                        };
                        return new List<int> { unchecked((int)code) };
                    }
                case FwValueKind.AqbMaxFreq:
                    {
                        // DB: stored in MHz (e.g., 1 or 2).
                        // FW: expects Hz (e.g., 1000000 or 2000000).
                        var mhz = ToU32(value);
                        // Values up to 1000 are treated as MHz and scaled, and larger ones are
                        // taken as Hz already: 2 gives 2000000, while 5000 passes through as 5000.
                        uint hz = (mhz <= 1000) ? (mhz * 1_000_000u) : mhz;
                        return new List<int> { unchecked((int)hz) };
                    }
                case FwValueKind.Resolution:
                    {
                        // Resolutions stored in firmware as 2^x (1, 2, 3, 4, ...)
                        if (!int.TryParse(value.ToString(), out int dbValue))
                            throw new FormatException($"Cannot parse '{value}' to Resolution");
                        // The cast truncates toward zero: 1024 gives 10, and 1000 (log2 ≈ 9.97)
                        // gives 9.
                        uint fwValue = (uint)Math.Log2(dbValue); //logarithmus with base of 2
                        return new() { unchecked((int)fwValue) };
                    }
                case FwValueKind.Cat6:
                    {
                        string cat = value as string ?? (value?.ToString() ?? string.Empty);
                        return EncodeCatTo6Words(cat);
                    }

                default:
                    throw new NotSupportedException($"Unsupported kind: {kind}");
            }
        }
        //Firmware encodes as ASCII with max. 6.
        private static List<int> EncodeCatTo6Words(string cat)
        {
            // ASCII -> pack 4 chars per u32 (big-endian inside word), up to 24 chars (6 words).
            var bytes = new byte[24];
            // Encoding.ASCII replaces non-ASCII characters with '?'. Text beyond 24 bytes is cut
            // off, and shorter text is zero-padded by the fresh array.
            var src = Encoding.ASCII.GetBytes(cat ?? "");
            int n = Math.Min(src.Length, bytes.Length);
            Array.Copy(src, 0, bytes, 0, n);

            var words = new List<int>(6);
            for (int i = 0; i < 6; i++)
            {
                int off = i * 4;
                // The first character goes in the top byte, so "AB" yields the words 0x41420000,
                // 0, 0, 0, 0, 0. ASCII bytes are at most 0x7F, so shifting by 24 never sets the
                // sign bit.
                int w = (bytes[off] << 24) | (bytes[off + 1] << 16) | (bytes[off + 2] << 8) | bytes[off + 3];
                words.Add(w);
            }
            return words;
        }

        // ---------------- helpers ----------------

        private static uint ToU32(object v)
        {
            switch (v)
            {
                case bool b: return b ? 1u : 0u;
                case uint u: return u;
                case int i: return unchecked((uint)i);
                case long l: return unchecked((uint)l);
                case float f: return unchecked((uint)f); // rarely used
                case double d: return unchecked((uint)d);
                case decimal m: return unchecked((uint)m);
                case string s:
                    s = s.Trim();
                    // Parsing is tried as uint, then int, then double, so "-5" yields 0xFFFFFFFB
                    // and "2.9" truncates to 2.
                    if (uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var pu)) return pu;
                    if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var pi)) return unchecked((uint)pi);
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var pd)) return unchecked((uint)pd);
                    throw new FormatException($"Cannot parse '{s}' to U32");
                default:
                    // unchecked does not reach inside Convert.ToUInt32, so a value such as a short
                    // -1 still throws OverflowException here.
                    return unchecked(Convert.ToUInt32(v, CultureInfo.InvariantCulture));
            }
        }

        private static int ToI32(object v)
        {
            switch (v)
            {
                case int i: return i;
                // int.Parse accepts only integer text, so the string "3.5" throws FormatException,
                // whereas a double 3.5 goes through Convert.ToInt32 and rounds half to even,
                // giving 4.
                case string s: return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
                default: return Convert.ToInt32(v, CultureInfo.InvariantCulture);
            }
        }

        private static float ToF32(object v)
        {
            switch (v)
            {
                case float f: return f;
                case double d: return (float)d;
                case string s: return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
                default: return Convert.ToSingle(v, CultureInfo.InvariantCulture);
            }
        }

        private static double ToF64(object v)
        {
            switch (v)
            {
                case double d: return d;
                case float f: return f;
                case string s: return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
                default: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            }
        }

        private static uint FloatToU32(float f)
        {
            // Reinterprets the float's bytes as a uint without any numeric conversion, so the bit
            // pattern is kept exactly.
            var bytes = BitConverter.GetBytes(f);
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}

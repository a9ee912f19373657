/*
 * Carries one decoded position word: the raw 32-bit value, the extracted position, the flags set
 * by EncoderProtocolDecoder, and a time in seconds since sampling started.
 */
namespace CommunicationLayer.DalteTix
{
    public class DecodedSample
    {
        public uint RawValue { get; set; }
        public uint PositionCounts { get; set; }

        public bool IsValid { get; set; }
        public bool HasWarning { get; set; }
        public bool HasError { get; set; }

        public double TimestampSeconds { get; set; }

        public DecodedSample() { }

        /// <summary>
        /// Flags are passed as valid, then error, then warning, so error comes before warning;
        /// timestamp defaults to 0.
        /// </summary>
        public DecodedSample(uint raw, uint pos, bool valid, bool error, bool warning, double timestamp = 0)
        {
            RawValue = raw;
            PositionCounts = pos;
            IsValid = valid;
            HasError = error;
            HasWarning = warning;
            TimestampSeconds = timestamp;
        }

        public override string ToString()
        {
            // Formats the raw value as eight hex digits and the time to three decimals, for
            // example Raw=0x00001234 and Time=0.250s.
            return $"Raw=0x{RawValue:X8}, Pos={PositionCounts}, Valid={IsValid}, Err={HasError}, Warn={HasWarning}, Time={TimestampSeconds:F3}s";
        }
    }
}

/*
 * Splits a 32-bit word read from the device into position and status bits by protocol and returns
 * a DecodedSample. Only SSI uses the resolution given at construction.
 */
using Shared.Enums;
using System;

namespace CommunicationLayer.DalteTix
{
    public class EncoderProtocolDecoder
    {
        private readonly int ssiResolutionBits;

        public int ResolutionBits => ssiResolutionBits;

        public EncoderProtocolDecoder(int ssiResolutionBits)
        {
            // The SSI error bit sits just above the position bits, so at most 31 position bits
            // leave room for it in a uint.
            if (ssiResolutionBits < 1 || ssiResolutionBits > 31)
                throw new ArgumentOutOfRangeException(nameof(ssiResolutionBits));

            this.ssiResolutionBits = ssiResolutionBits;
        }

        public DecodedSample Decode(uint rawValue, ProtocolType protocol, double timestampSeconds)
        {
            DecodedSample result;

            switch (protocol)
            {
                case ProtocolType.SSi:
                    result = DecodeSsi(rawValue, timestampSeconds);
                    break;

                case ProtocolType.BiSS:
                    result = DecodeBiss(rawValue, timestampSeconds);
                    break;

                default:
                    throw new NotSupportedException(
                        $"Protocol {protocol} is not supported."
                    );
            }

            return result;
        }

        private DecodedSample DecodeSsi(uint raw, double timestamp)
        {
            // With 12 bits, errorMask is 0x1000 and payloadMask is 0x0FFF. Raw 0x1234 then decodes
            // with the error set and position 0x234.
            uint errorMask = (uint)(1 << ssiResolutionBits);
            uint payloadMask = errorMask - 1;

            bool error = (raw & errorMask) != 0;
            uint pos = raw & payloadMask;

            return new DecodedSample(
                raw,
                pos,
                !error,
                error,
                false,
                timestamp
            );
        }

        private DecodedSample DecodeBiss(uint raw, double timestamp)
        {
            // Bit 6 is the warning, bit 7 the error, and bits 8 to 31 the position. Raw 0x00012380
            // gives the error set, no warning, and position 0x123.
            uint warning = (raw >> 6) & 1;
            uint error = (raw >> 7) & 1;

            const int posShift = 8;

            uint pos = raw >> posShift;

            return new DecodedSample(
                raw,
                pos,
                error == 0,
                error != 0,
                warning != 0,
                timestamp
            );
        }
    }
}

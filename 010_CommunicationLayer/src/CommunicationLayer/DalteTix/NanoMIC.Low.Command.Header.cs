/*
 * Builds outgoing frames and reads the fixed 7-byte reply header of the protocol. A frame is one
 * type byte, a 4-byte big-endian length that counts the command byte plus payload, the command
 * byte, and then the payload. A reply header has the same type and length fields, then the echoed
 * command byte and a status byte. NanoMIC keeps one instance for both jobs. ParseHeader returns a
 * new instance with the parsed values and leaves the fields of the instance it is called on
 * unchanged.
 */
using System;
using System.Text;

namespace CommunicationLayer.DalteTix
{
    public partial class NanoMIC
    {
        internal class NanoMicCommandHeader
        {
            // Sizes of the various command fields (in bytes)
            const int Size_Type = 1;		// Size of the Type parameter (1)
            const int Size_Length = 4;		// Size of the Length prameter (4)
            const int Size_Command = 1;		// Size of the Command parameter (1)
            const int Size_Status = 1;   	// Size of the Status parameter (1)

            // members
            public int Value_MICTypeCommand { get; private set; }
            public int Value_Length { get; private set; }
            /// <summary>
            /// The number of payload bytes after the header: Length minus the command and status
            /// bytes.
            /// </summary>
            public int Value_DataLength { get; private set; }
            public int Value_Command { get; private set; }
            public int Value_ReceivedStatus { get; private set; }
            public NanoMic_ReturnStatus Value_Status
            {
                get
                {
                    return (NanoMic_ReturnStatus)Value_ReceivedStatus;
                }
            }

            // methods

            /// <summary>
            /// Generates a generic command to be sent to the electronic board.
            /// </summary>
            /// <param name="cmd">The command code.</param>
            /// <param name="payload">The command unique data.</param>
            /// <param name="payloadLen">The length of the payload.</param>
            /// <returns>The buffer ready to be send to the electronic board.</returns>
            public byte[] GenerateCommand(NanoMic_Commands cmd, byte[] payload, int payloadLen)
            {
                int j;
                // Six bytes of framing (type, length, command) plus the payload, so a 4-byte
                // payload gives a 10-byte frame.
                int total_length = 6 + payloadLen;

                byte[] buffer = new byte[total_length];

                uint length;

                //
                // COMMAND HEADER GENERATION
                //
                j = 0;
                // Copy the command type to the buffer
                buffer[j++] = 0xb2;
                // The length field counts the command byte and the payload but not itself or the
                // type byte, so a 4-byte payload writes 00 00 00 05.
                length = (uint)(payloadLen + 1);
                byte[] b_arr0 = BitConverter.GetBytes(length);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(b_arr0);
                }
                Array.Copy(b_arr0, 0, buffer, j, sizeof(uint));
                j += sizeof(uint);

                // Copy the command part of the header to the buffer
                buffer[j++] = (byte)cmd;

                //
                // Copy the command data to the buffer
                //
                if (payloadLen > 0)
                {
                    // Only the first payloadLen bytes are copied; with zero, payload is never
                    // read, so an empty array is enough.
                    Array.Copy(payload, 0, buffer, j, payloadLen);
                }

                return buffer;
            }

            /// <summary>
            /// Parses the received response header.
            /// </summary>
            /// <param name="hdr">The received header bytes.</param>
            public NanoMicCommandHeader ParseHeader(byte[] hdr)
            {
                //
                // Parse command header
                //
                int MICTypeCommand = 0;
                int Length = 0;
                int Command = 0;
                int ReceivedStatus = 0;
                int DataLength = 0;

                // Shorter input throws before any field is read, because the status byte sits at
                // index 6.
                if (hdr.Length < 7)
                {
                    throw new ArgumentException("Header too small.");
                }
                // Parse type of command
                MICTypeCommand = hdr[0];

                // Parse command length
                byte[] b_arr0 = new byte[4];
                // Bytes 1 to 4 hold the big-endian length. Reversing them on little-endian hosts
                // lets BitConverter read them, so 00 00 00 0A gives 10.
                Array.Copy(hdr, Size_Type, b_arr0, 0, sizeof(uint));
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(b_arr0);
                }
                Length = BitConverter.ToInt32(b_arr0, 0);

                // Parse command code
                Command = hdr[Size_Type + Size_Length];

                // Parse the transfer status
                ReceivedStatus = hdr[Size_Type + Size_Length + Size_Command];

                // Parse the returned command data length
                DataLength = Length - sizeof(byte) - sizeof(byte);
                // DataLength is Length minus two, so 10 gives 8 payload bytes. A Length below 2
                // gives a negative DataLength, which every caller that reads a payload rejects.
                return new NanoMicCommandHeader()
                {
                    Value_MICTypeCommand = MICTypeCommand,
                    Value_Length = Length,
                    Value_Command = Command,
                    Value_ReceivedStatus = ReceivedStatus,
                    Value_DataLength = DataLength,


                };

            }
        }
    }
}

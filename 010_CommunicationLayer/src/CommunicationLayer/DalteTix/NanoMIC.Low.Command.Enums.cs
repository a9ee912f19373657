/*
 * Lists the command codes and reply status codes of the serial protocol. A NanoMic_Commands value
 * becomes the single command byte of every frame that GenerateCommand builds. The status byte of
 * each reply header is cast to NanoMic_ReturnStatus. NanoMIC treats any status other than
 * HOST_NCP_SUCCESS as a failure and puts that status into the exception message.
 */
namespace CommunicationLayer.DalteTix
{
    public partial class NanoMIC
    {
        /// <summary>
        /// Each code is set explicitly and cast to a byte when framed, so only its low byte reaches
        /// the wire. Changing a value changes which request the device receives for that command,
        /// and a code above 0xFF would be cut to its low byte.
        /// </summary>
        internal enum NanoMic_Commands
        {
            /// <summary>
            /// Send the Tx data to the encoder and return Rx data.
            /// </summary>
            PassToEncoder = 0x01,

            /// <summary>
            /// Read beffer of N NanoMIC positions.
            /// </summary>
            ReadUUTPositionBuffer = 0x02,

            /// <summary>
            /// Read beffer of N NanoMIC and reference positions.
            /// </summary>
            ReadUUTAndReferencePositionBuffer = 0x03,

            /// <summary>
            /// Write parameters.
            /// </summary>
            WriteParameters = 0x04,

            /// <summary>
            /// Read parameters.
            /// </summary>
            ReadParameters = 0x05,

            /// <summary>
            /// Commit the new parameters.
            /// </summary>
            ApplyChanges = 0x06,

            /// <summary>
            /// Start continuous sampling into internal buffer.
            /// </summary>
            ReadContinuousBuffer = 0x07,

            /// <summary>
            /// Read reference encoder position. Used for calibration.
            /// </summary>
            GetReferencePosition = 0x08,

            /// <summary>
            /// Enter the ATMEL chip bootloader.
            /// </summary>
            JumpToBootloader = 0x09,

            /// <summary>
            /// Write the volatile parameters into non-voilatile.
            /// </summary>
            WriteNVMParameters = 0x0a,

            /// <summary>
            /// Read the parameters from the non-volatile to volatile.
            /// </summary>
            ReadNVMParameters = 0x0b,

            /// <summary>
            /// Put Nano-MIC into single sample mode. Every sample is done on-demand.
            /// </summary>
            ReadSingleSample = 0x0c
        }

        /// <summary>
        /// Only the first member has an explicit value, and the rest count up from it. So
        /// COMMAND_TOO_LONG is 1 and SINGLE_SAMPLE_IS_NOT_ALLOWED is 14, and inserting or moving a
        /// member shifts the meaning of every later received byte. A status byte above 14 has no
        /// member and appears as its number when formatted into an error message.
        /// </summary>
        internal enum NanoMic_ReturnStatus
        {
            /// <summary>
            ///  Returned when success.
            /// </summary>
            HOST_NCP_SUCCESS = 0,

            /// <summary>
            /// Returned when command is larger than buffer.
            /// </summary>
            HOST_NCP_ERROR_STATUS_COMMAND_TOO_LONG,

            /// <summary>
            /// Returned when Master is trying to set a parameter with a 
            /// timeout value greater than 15 seconds.
            /// </summary>
            HOST_NCP_ERROR_STATUS_TIMEOUT,

            /// <summary>
            /// Returned when Master is trying to read/write while another thread is reading/writing.
            /// </summary>
            HOST_NCP_ERROR_STATUS_RX_TX_BUSY,

            /// <summary>
            /// Returned when an unknown command is received from host.
            /// </summary>
            HOST_NCP_ERROR_STATUS_ILLEGAL_ADDRESS,

            /// <summary>
            /// Returned when host tries to write something in the wrong length.
            /// </summary>
            HOST_NCP_ERROR_STATUS_WRONG_LENGTH,

            /// <summary>
            /// Returned when host gives an unknown request.
            /// </summary>
            HOST_NCP_ERROR_STATUS_UNKNOWN_REQUEST,

            /// <summary>
            /// Returned when host tries to read too much samples at once.
            /// </summary>
            HOST_NCP_ERROR_STATUS_TOO_MUCH_SAMPLES,

            /// <summary>
            /// Thrown when trying to write bad param value.
            /// </summary>
            HOST_NCP_ERROR_STATUS_ILLEGAL_PARAMETER_VALUE,

            /// <summary>
            /// Returned when trying to use the module while the Disable pin is on.
            /// </summary>
            HOST_NCP_ERROR_STATUS_NCP_IS_DISABLED,

            /// <summary>
            /// Returned when Master is trying to read more params then its possible.
            /// </summary>
            HOST_NCP_ERROR_STATUS_TOO_MANY_PARAMETERS_TO_READ,

            /// <summary>
            /// Returned when continuous buffer (long trace) overflows.
            /// </summary>
            HOST_NCP_ERROR_STATUS_CONTINUOUS_BUFFER_OVERFLOW,

            /// <summary>
            /// Returned when Master is trying to jump to bootloader when NanoMIC is running an action and not listening to commands.
            /// </summary>
            HOST_NCP_ERROR_STATUS_JUMP_TO_BOOTLOADER_ERROR,

            /// <summary>
            /// Returned when host try to access the NanoMIC and it's doesn't support multiple host.
            /// </summary>
            HOST_NCP_ERROR_STATUS_DURING_ANOTHER_HOST_CHANNEL_REQ,

            /// <summary>
            /// Returned when a single sample is not allowed.
            /// </summary>
            HOST_NCP_ERROR_STATUS_SINGLE_SAMPLE_IS_NOT_ALLOWED
        }
    }
}

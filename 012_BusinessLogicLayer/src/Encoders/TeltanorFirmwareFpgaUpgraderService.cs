/*
 * Updates the encoder over one serial port in two independent flows: firmware through the chip
 * bootloader, and FPGA programming through the TELTANOR_NCP link. BurnFirmware first tries to sync with
 * the bootloader. Only if that fails does it use TELTANOR_NCP to switch the device into bootloader mode
 * and then sync again. Both flows report progress through UpgradeProgress and end in an
 * UpgradeResult, and every failure path goes through Fail. The only shared state is the TELTANOR_NCP
 * instance used by BurnFpga, which Dispose releases.
 */
using Communication.TELTANOR;
using Shared.Enums;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace BusinessLogicLayer.Encoders
{
    /// <summary>
    /// One progress report. Current and Total are filled in only for WRITE and FPGA packet reports
    /// and stay zero in every other report.
    /// </summary>
    public sealed class UpgradeProgress
    {
        public string Step { get; init; } = "";
        public string Message { get; init; }
        public int Current { get; init; }
        public int Total { get; init; }
    }

    /// <summary>
    /// Error is set only on the failure path through Fail, so it is null when Success is true.
    /// </summary>
    public sealed class UpgradeResult
    {
        public bool Success { get; init; }
        public string Error { get; init; }
    }

    public sealed class TeltanorFirmwareFpgaUpgraderService : IDisposable
    {
        /// <summary>
        /// Start address for both the chunked flash writes and the read-back, so chunk offsets map
        /// directly onto this address.
        /// </summary>
        private const uint BaseAddress = 0x08000000;
        /// <summary>
        /// The option-byte block is read whole, patched and written back as OptionBytesLength bytes
        /// from this address.
        /// </summary>
        private const uint OptionBytesAddressStm32H7 = 0x5200202C;
        private const int OptionBytesLength = 32;

        /// <summary>
        /// Created on first use by BurnFpga and kept for later calls; BurnFirmware uses its own
        /// short-lived instance instead.
        /// </summary>
        private TELTANOR_NCP teltanorNcp;
        private Stm32BootloaderClient bootloader;

        /// <summary>
        /// Swallows exceptions from each Dispose call and clears the fields, so calling this twice
        /// is harmless.
        /// </summary>
        public void Dispose()
        {
            try { bootloader?.Dispose(); } catch { }
            bootloader = null;

            try { teltanorNcp?.Dispose(); } catch { }
            teltanorNcp = null;
        }

        /// <summary>
        /// Returns a result instead of throwing: empty inputs, failed steps and any exception all
        /// become Success = false with the message also reported as an ERROR step.
        /// </summary>
        public UpgradeResult BurnFirmware(string portName, byte[] firmwareBin, IProgress<UpgradeProgress> progress = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(portName))
                    return Fail(progress, "Port name is empty.");

                if (firmwareBin == null || firmwareBin.Length == 0)
                    return Fail(progress, "Firmware binary is empty.");

                progress?.Report(new UpgradeProgress { Step = "BOOT", Message = "Trying bootloader sync..." });

                // The using block closes this client before TELTANOR_NCP connects, so the two never
                // hold the port at the same time.
                using (var boot = new Stm32BootloaderClient(portName, 115200, Parity.Even, 8, StopBits.One, 2000, 1000))
                {
                    if (boot.OpenAndSync())
                        return BurnViaBootloader(boot, firmwareBin, progress);
                }

                progress?.Report(new UpgradeProgress { Step = "NCP", Message = "Not in bootloader. Switching via NCP..." });

                using (var ncp = new TELTANOR_NCP())
                {
                    if (!ncp.Connect(portName))
                        return Fail(progress, "Unable to connect to the port via NCP. COM may be busy, or device already in bootloader.");

                    ncp.GetFirmwareVersion(out int p, out int v);
                    progress?.Report(new UpgradeProgress { Step = "NCP", Message = $"FW version {p}.{v}" });

                    if (!ncp.SwitchToBootloader())
                        return Fail(progress, "SwitchToBootloader failed.");

                    // Waits 200 ms around the software reset, then disconnects so the second
                    // bootloader client can reopen the port.
                    Thread.Sleep(200);
                    ncp.SoftwareReset();
                    Thread.Sleep(200);
                    ncp.Disconnect();
                }

                progress?.Report(new UpgradeProgress { Step = "BOOT", Message = "Bootloader sync after NCP switch..." });

                using (var boot = new Stm32BootloaderClient(portName, 115200, Parity.Even, 8, StopBits.One, 2000, 1000))
                {
                    if (!boot.OpenAndSync())
                        return Fail(progress, "Bootloader sync failed after NCP switch. Check reset/power state.");

                    return BurnViaBootloader(boot, firmwareBin, progress);
                }
            }
            catch (Exception ex)
            {
                return Fail(progress, ex.Message);
            }
        }

        /// <summary>
        /// Runs in a fixed order: GetID, erase, write, read back and compare, then patch the option
        /// bytes. Each step must succeed before the next one starts.
        /// </summary>
        private UpgradeResult BurnViaBootloader(Stm32BootloaderClient boot, byte[] firmwareBin, IProgress<UpgradeProgress> progress)
        {
            progress?.Report(new UpgradeProgress { Step = "BOOT", Message = "Bootloader: GetID..." });
            if (!boot.SendGetID())
                return Fail(progress, "Bootloader GetID failed.");

            // Rounds up to whole pages; for example, a 200000-byte image gives (200000 + 131071) /
            // 131072 = 2 pages to erase.
            int pageSize = 131072;
            int requiredPages = (firmwareBin.Length + pageSize - 1) / pageSize;

            progress?.Report(new UpgradeProgress { Step = "ERASE", Message = $"Erasing {requiredPages} pages..." });
            if (!boot.SendExtendedErase(requiredPages))
                return Fail(progress, "Extended erase failed.");

            int written = 0;
            // Rounds up to 256-byte chunks; for example, a 1000-byte image gives 4 chunks of 256,
            // 256, 256 and 232 bytes.
            int totalChunks = (firmwareBin.Length + 255) / 256;
            int chunkDone = 0;

            progress?.Report(new UpgradeProgress { Step = "WRITE", Message = "Writing firmware...", Current = 0, Total = totalChunks });

            while (written < firmwareBin.Length)
            {
                int len = Math.Min(256, firmwareBin.Length - written);
                var chunk = new byte[len];
                Array.Copy(firmwareBin, written, chunk, 0, len);

                // Each chunk goes to BaseAddress plus its offset in the image, and the error
                // message reports that offset.
                if (!boot.WriteMemory(BaseAddress + (uint)written, chunk))
                    return Fail(progress, $"Write failed at index {written}.");

                written += len;
                chunkDone++;
                progress?.Report(new UpgradeProgress { Step = "WRITE", Message = $"Wrote {chunkDone}/{totalChunks}", Current = chunkDone, Total = totalChunks });
            }

            progress?.Report(new UpgradeProgress { Step = "VERIFY", Message = "Reading back for verify..." });

            var readBack = new byte[firmwareBin.Length];
            // The written counter is reused as the read offset for verification.
            written = 0;

            while (written < readBack.Length)
            {
                int len = Math.Min(256, readBack.Length - written);
                var chunk = new byte[len];

                if (!boot.ReadMemory(BaseAddress + (uint)written, chunk))
                    return Fail(progress, $"Read failed at index {written}.");

                Array.Copy(chunk, 0, readBack, written, len);
                written += len;
            }

            // Compares the full image byte for byte; any mismatch stops the flow before the option
            // bytes are touched.
            if (!readBack.SequenceEqual(firmwareBin))
                return Fail(progress, "Binaries (Read & write) are NOT equal.");

            progress?.Report(new UpgradeProgress { Step = "VERIFY", Message = "Binaries (Read & write) are equal." });

            progress?.Report(new UpgradeProgress { Step = "OB", Message = "Reading option bytes..." });

            var opt = new byte[OptionBytesLength];
            if (!boot.ReadMemory(OptionBytesAddressStm32H7, opt))
                return Fail(progress, "Failed to read option bytes.");

            // Overwrites bytes 0x14 to 0x17 and 0x18 to 0x1B with the same four-byte pattern.
            // Every other byte is written back exactly as it was read.
            opt[0x14] = 0xF0;
            opt[0x15] = 0x1F;
            opt[0x16] = 0x00;
            opt[0x17] = 0x08;

            opt[0x18] = 0xF0;
            opt[0x19] = 0x1F;
            opt[0x1A] = 0x00;
            opt[0x1B] = 0x08;

            progress?.Report(new UpgradeProgress { Step = "OB", Message = "Writing option bytes..." });

            if (!boot.WriteMemory(OptionBytesAddressStm32H7, opt))
                return Fail(progress, "Failed to write option bytes.");

            progress?.Report(new UpgradeProgress { Step = "DONE", Message = "Firmware burn finished successfully. Restart the encoder." });
            return new UpgradeResult { Success = true };
        }

        /// <summary>
        /// Connects via TELTANOR_NCP, starts FPGA burning, streams the SVF commands as ASCII packets,
        /// then stops burning. Cancellation becomes a "Canceled by user." failure result instead of
        /// an exception.
        /// </summary>
        public UpgradeResult BurnFpga(
            string portName,
            IReadOnlyList<string> svfLines,
            IProgress<UpgradeProgress> progress = null,
            CancellationToken token = default)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(portName))
                    return Fail(progress, "Port name is empty.");

                if (svfLines == null || svfLines.Count == 0)
                    return Fail(progress, "SVF file is empty.");

                teltanorNcp ??= new TELTANOR_NCP();

                progress?.Report(new UpgradeProgress { Step = "FPGA", Message = "Connecting NCP on " + portName + "..." });
                if (!teltanorNcp.Connect(portName))
                    return Fail(progress, "Unable to connect to the specified port (NCP) for FPGA.");

                teltanorNcp.GetFirmwareVersion(out int p, out int v);
                progress?.Report(new UpgradeProgress { Step = "FPGA", Message = $"FW version {p}.{v}" });

                if (teltanorNcp.StartFpgaBurning() != ExecutionResult.Success)
                    return Fail(progress, "StartFpgaBurning failed.");

                // Drops lines starting with "!" and replaces every IRPAUSE with IDLE before
                // packing.
                var commands = svfLines
                    .Where(line => !line.StartsWith("!"))
                    .Select(line => line.Replace("IRPAUSE", "IDLE"))
                    .ToList();

                // The first packet is limited to 256 characters; after any packet is sent the
                // limit becomes 1000.
                int uploadSize = 256;
                int total = commands.Count;
                int sent = 0;

                progress?.Report(new UpgradeProgress { Step = "FPGA", Message = "Burning FPGA...", Current = 0, Total = total });

                while (commands.Count > 0)
                {
                    // Cancellation is checked only between packets, so a packet already being sent
                    // finishes first.
                    token.ThrowIfCancellationRequested();

                    var bulk = "";
                    // Greedily appends whole commands with no separator while they fit. For
                    // example, three 100-character commands produce a 200-character first packet,
                    // and the third command goes in the next packet.
                    while (commands.Count > 0 && bulk.Length + commands[0].Length <= uploadSize)
                    {
                        bulk += commands[0];
                        commands.RemoveAt(0);
                        sent++;
                    }

                    // A command longer than the limit goes out in limit-sized pieces across packets.
                    if (bulk.Length == 0 && commands.Count > 0)
                    {
                        bulk = commands[0].Substring(0, uploadSize);
                        commands[0] = commands[0].Substring(uploadSize);
                    }

                    if (bulk.Length > 0)
                    {
                        var data = Encoding.ASCII.GetBytes(bulk);
                        if (!teltanorNcp.BurnFpga(data))
                            return Fail(progress, "Error in FPGA burning.");

                        // sent counts commands, not bytes, so Current/Total show how many SVF
                        // lines have gone out.
                        progress?.Report(new UpgradeProgress { Step = "FPGA", Message = $"Sent {sent}/{total}", Current = sent, Total = total });
                        uploadSize = 1000;
                    }
                }

                if (teltanorNcp.StopFpgaBurning() != ExecutionResult.Success)
                    return Fail(progress, "StopFpgaBurning failed.");

                progress?.Report(new UpgradeProgress { Step = "DONE", Message = "FPGA burn finished successfully. Restart the encoder." });
                return new UpgradeResult { Success = true };
            }
            catch (OperationCanceledException)
            {
                return Fail(progress, "Canceled by user.");
            }
            catch (Exception ex)
            {
                return Fail(progress, ex.Message);
            }
        }

        /// <summary>
        /// Reports the error as an ERROR step before returning it, so progress listeners see every
        /// failure.
        /// </summary>
        private static UpgradeResult Fail(IProgress<UpgradeProgress> progress, string error)
        {
            progress?.Report(new UpgradeProgress { Step = "ERROR", Message = error });
            return new UpgradeResult { Success = false, Error = error };
        }
    }
}

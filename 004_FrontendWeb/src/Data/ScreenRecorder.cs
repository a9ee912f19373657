/*
 * Records the desktop to an AVI file in OutputFolder/Capture_Videos through ffmpeg (gdigrab on
 * Windows, x11grab elsewhere). Start launches the recorder, Stop asks it to finish and returns the
 * saved file. Without ffmpeg or a desktop, Start throws and the caller shows the error. One
 * recording at a time for the whole application.
 */
using System.Diagnostics;

namespace Frontend.Web.Data;

public class ScreenRecorder
{
    private readonly ConfigService configService;
    private readonly object gate = new();
    private Process? process;
    private string? filePath;

    public ScreenRecorder(ConfigService configService)
    {
        this.configService = configService;
    }

    public bool IsRecording
    {
        get { lock (gate) return process != null && !process.HasExited; }
    }

    public void Start(string serial)
    {
        lock (gate)
        {
            if (process != null && !process.HasExited)
                return;

            string folder = Path.Combine(configService.Load().OutputFolder, "Capture_Videos");
            Directory.CreateDirectory(folder);
            filePath = Path.Combine(folder, $"NES_Recording_{serial}_{DateTime.Now:yyyyMMdd_HHmmss}.avi");

            string[] input;
            if (OperatingSystem.IsWindows())
                input = new[] { "-f", "gdigrab", "-framerate", "10", "-i", "desktop" };
            else
            {
                string display = Environment.GetEnvironmentVariable("DISPLAY");
                if (string.IsNullOrEmpty(display))
                    throw new PlatformNotSupportedException("Screen recording needs a desktop session (no DISPLAY).");
                input = new[] { "-f", "x11grab", "-framerate", "10", "-i", display };
            }

            ProcessStartInfo psi = new("ffmpeg") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardInput = true, RedirectStandardError = false };
            foreach (string arg in input.Concat(new[] { "-y", filePath }))
                psi.ArgumentList.Add(arg);
            try
            {
                process = Process.Start(psi);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Screen recording needs ffmpeg: " + e.Message, e);
            }
        }
    }

    /// <summary>Finishes the recording and returns the file, or null when nothing was recording.</summary>
    public string? Stop()
    {
        lock (gate)
        {
            if (process == null)
                return null;
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.Write('q');
                    process.StandardInput.Flush();
                    if (!process.WaitForExit(10000))
                        process.Kill();
                }
            }
            finally
            {
                process.Dispose();
                process = null;
            }
            return filePath;
        }
    }
}

/*
 * Saves a picture of the primary screen as PNG. On Windows this runs PowerShell with the .NET
 * screen classes; elsewhere ImageMagick's import grabs the X display. Without a desktop (or the
 * tool) the call throws, and the caller shows the error.
 */
using System.Diagnostics;

namespace Frontend.Web.Data;

public static class ScreenCapture
{
    public static async Task CapturePrimaryScreenToPngAsync(string path)
    {
        ProcessStartInfo psi;
        if (OperatingSystem.IsWindows())
        {
            string script =
                "Add-Type -AssemblyName System.Windows.Forms,System.Drawing; " +
                "$b=[System.Windows.Forms.Screen]::PrimaryScreen.Bounds; " +
                "$bmp=New-Object System.Drawing.Bitmap $b.Width,$b.Height; " +
                "$g=[System.Drawing.Graphics]::FromImage($bmp); $g.CopyFromScreen($b.Location,[System.Drawing.Point]::Empty,$b.Size); " +
                "$bmp.Save('" + path.Replace("'", "''") + "',[System.Drawing.Imaging.ImageFormat]::Png)";
            psi = new ProcessStartInfo("powershell", new[] { "-NoProfile", "-Command", script });
        }
        else
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                throw new PlatformNotSupportedException("Screen capture needs a desktop session (no DISPLAY).");
            psi = new ProcessStartInfo("import", new[] { "-window", "root", path });
        }
        psi.UseShellExecute = false;
        psi.CreateNoWindow = true;
        psi.RedirectStandardError = true;

        using Process process = Process.Start(psi) ?? throw new InvalidOperationException("Screen capture could not start " + psi.FileName + ".");
        string error = await process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync();
        if (process.ExitCode != 0 || !File.Exists(path))
            throw new InvalidOperationException($"Screen capture failed ({psi.FileName}, exit {process.ExitCode}): {error.Trim()}");
    }
}

// Part of the stand-in for the vendor PDF package: finds font files for the standard PDF font
// names (Helvetica, Courier, Times) among the machine's fonts, so PDFsharp can draw text on any
// system. The first matching file of each kind wins.
using PdfSharp.Fonts;

namespace Syncfusion.Pdf
{
    internal static class PdfFontSetup
    {
        private static readonly object Gate = new();

        public static void Ensure()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new StandardFontResolver();
            }
        }

        private sealed class StandardFontResolver : IFontResolver
        {
            private static readonly string[] Folders =
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts"),
                "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", "/System/Library/Fonts"
            };

            // Candidate files per face, best first.
            private static readonly Dictionary<string, string[]> Faces = new()
            {
                ["sans"] = new[] { "arial.ttf", "LiberationSans-Regular.ttf", "DejaVuSans.ttf" },
                ["sans-bold"] = new[] { "arialbd.ttf", "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf" },
                ["sans-italic"] = new[] { "ariali.ttf", "LiberationSans-Italic.ttf", "DejaVuSans-Oblique.ttf", "DejaVuSans.ttf" },
                ["sans-bolditalic"] = new[] { "arialbi.ttf", "LiberationSans-BoldItalic.ttf", "DejaVuSans-BoldOblique.ttf", "DejaVuSans-Bold.ttf" },
                ["mono"] = new[] { "cour.ttf", "LiberationMono-Regular.ttf", "DejaVuSansMono.ttf", "DejaVuSans.ttf" },
                ["mono-bold"] = new[] { "courbd.ttf", "LiberationMono-Bold.ttf", "DejaVuSansMono-Bold.ttf", "DejaVuSans-Bold.ttf" },
                ["serif"] = new[] { "times.ttf", "LiberationSerif-Regular.ttf", "DejaVuSerif.ttf", "DejaVuSans.ttf" },
                ["serif-bold"] = new[] { "timesbd.ttf", "LiberationSerif-Bold.ttf", "DejaVuSerif-Bold.ttf", "DejaVuSans-Bold.ttf" },
            };

            private static readonly Dictionary<string, byte[]> Cache = new();

            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                string kind = familyName.StartsWith("Courier", StringComparison.OrdinalIgnoreCase) ? "mono"
                    : familyName.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? "serif" : "sans";
                // Italic is kept only for the sans kind. Courier or Times asked for in italic gets
                // the upright face, or the bold face when bold too, where the standard PDF fonts
                // have Courier-Oblique and Times-Italic.
                string face = kind + (bold && italic && kind == "sans" ? "-bolditalic" : bold ? "-bold" : italic && kind == "sans" ? "-italic" : "");
                return new FontResolverInfo(face);
            }

            public byte[] GetFont(string faceName)
            {
                lock (Cache)
                {
                    if (Cache.TryGetValue(faceName, out byte[] data))
                        return data;
                    foreach (string file in Faces[faceName])
                        foreach (string folder in Folders.Where(Directory.Exists))
                        {
                            string path = Directory.EnumerateFiles(folder, file, SearchOption.AllDirectories).FirstOrDefault();
                            if (path != null)
                                return Cache[faceName] = File.ReadAllBytes(path);
                        }
                    throw new FileNotFoundException("No font file found for " + faceName + " (looked for " + string.Join(", ", Faces[faceName]) + ").");
                }
            }
        }
    }
}

// Stand-in for the vendor's Syncfusion.Pdf.Graphics drawing types (graphics, fonts, brushes,
// pens, colours, images), each wrapping its PDFsharp counterpart.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily
    {
        Helvetica,
        Courier,
        TimesRoman,
        /// <summary>
        /// In this stub Symbol and ZapfDingbats resolve to the sans face, so text is drawn with
        /// ordinary letter glyphs, not the symbol sets these standard PDF fonts carry in
        /// Syncfusion.
        /// </summary>
        Symbol,
        ZapfDingbats
    }

    [Flags]
    public enum PdfFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }

    public struct PdfColor
    {
        public PdfColor(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        internal XColor ToXColor() => XColor.FromArgb(R, G, B);
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush ToXBrush();
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color)
        {
            Color = color;
        }

        public PdfColor Color { get; set; }

        internal override XBrush ToXBrush() => new XSolidBrush(Color.ToXColor());
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(new PdfColor(0, 0, 0));
        public static PdfBrush DimGray => new PdfSolidBrush(new PdfColor(0x69, 0x69, 0x69));
        public static PdfBrush Gray => new PdfSolidBrush(new PdfColor(0x80, 0x80, 0x80));
        public static PdfBrush White => new PdfSolidBrush(new PdfColor(0xFF, 0xFF, 0xFF));
    }

    public class PdfPen
    {
        public PdfPen(PdfColor color, float width = 1)
        {
            Color = color;
            Width = width;
        }

        public PdfColor Color { get; set; }
        public float Width { get; set; }

        internal XPen ToXPen() => new XPen(Color.ToXColor(), Width);
    }

    public abstract class PdfFont
    {
        private static readonly XGraphics Measure = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards);

        internal abstract XFont ToXFont();

        public float Size { get; protected set; }

        public SizeF MeasureString(string text)
        {
            lock (Measure)
            {
                XSize size = Measure.MeasureString(text ?? "", ToXFont());
                return new SizeF((float)size.Width, (float)size.Height);
            }
        }
    }

    /// <summary>One of the standard PDF fonts, drawn with a matching sans, mono or serif face.</summary>
    public class PdfStandardFont : PdfFont
    {
        private readonly XFont font;

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style = PdfFontStyle.Regular)
        {
            PdfFontSetup.Ensure();
            FontFamily = fontFamily;
            Size = size;
            Style = style;
            XFontStyleEx x = XFontStyleEx.Regular;
            if (style.HasFlag(PdfFontStyle.Bold)) x |= XFontStyleEx.Bold;
            if (style.HasFlag(PdfFontStyle.Italic)) x |= XFontStyleEx.Italic;
            if (style.HasFlag(PdfFontStyle.Underline)) x |= XFontStyleEx.Underline;
            if (style.HasFlag(PdfFontStyle.Strikeout)) x |= XFontStyleEx.Strikeout;
            font = new XFont(fontFamily.ToString(), size, x);
        }

        public PdfFontFamily FontFamily { get; }
        public PdfFontStyle Style { get; }

        internal override XFont ToXFont() => font;
    }

    public abstract class PdfImage
    {
        internal XImage Image { get; init; }

        public int Width => Image.PixelWidth;
        public int Height => Image.PixelHeight;
    }

    /// <summary>A PNG, JPEG or BMP picture read from a stream.</summary>
    public class PdfBitmap : PdfImage
    {
        public PdfBitmap(Stream stream)
        {
            MemoryStream copy = new();
            stream.CopyTo(copy);
            copy.Position = 0;
            Image = XImage.FromStream(copy);
        }
    }

    public class PdfGraphics
    {
        private XGraphics gfx;

        internal PdfGraphics(XGraphics gfx)
        {
            this.gfx = gfx;
        }

        private XGraphics G => gfx ?? throw new InvalidOperationException("The document was saved; its pages can no longer be drawn on.");

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            G.DrawString(s ?? "", font.ToXFont(), brush.ToXBrush(), new XPoint(point.X, point.Y), XStringFormats.TopLeft);
        }

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            G.DrawImage(image.Image, x, y, width, height);
        }

        public void DrawImage(PdfImage image, PointF point, SizeF size) => DrawImage(image, point.X, point.Y, size.Width, size.Height);

        public void DrawRectangle(PdfPen pen, RectangleF rectangle)
        {
            G.DrawRectangle(pen.ToXPen(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawRectangle(PdfBrush brush, RectangleF rectangle)
        {
            G.DrawRectangle(brush.ToXBrush(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawEllipse(PdfBrush brush, RectangleF rectangle)
        {
            G.DrawEllipse(brush.ToXBrush(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawEllipse(PdfPen pen, RectangleF rectangle)
        {
            G.DrawEllipse(pen.ToXPen(), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawLine(PdfPen pen, PointF from, PointF to)
        {
            G.DrawLine(pen.ToXPen(), from.X, from.Y, to.X, to.Y);
        }

        internal void Finish()
        {
            gfx?.Dispose();
            gfx = null;
        }
    }
}

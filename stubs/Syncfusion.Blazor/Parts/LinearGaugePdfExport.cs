// Stand-in: Syncfusion.PdfExport.PdfDocument, PdfPageSettings, PdfPageCollection, PdfPage,
// PdfGraphics and PdfBitmap (replace the vendor's chart PDF export types), written from the linear
// gauge's ExportAsync(PDF), which puts one PNG picture of the gauge on a page. The work is done by
// the Syncfusion.Pdf stand-in (PDFsharp); PdfPageOrientation comes from that stand-in.
using System;
using System.IO;

namespace Syncfusion.PdfExport
{
    /// <summary>A PDF document of exported pictures.</summary>
    public class PdfDocument : IDisposable
    {
        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        /// <summary>Settings taken by pages added afterwards.</summary>
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfPageCollection Pages { get; }

        internal global::Syncfusion.Pdf.PdfDocument Inner { get; } = new global::Syncfusion.Pdf.PdfDocument();

        /// <summary>Writes the document as PDF into the stream, which stays open.</summary>
        public void Save(Stream stream) => Inner.Save(stream);

        public void Dispose() => Inner.Dispose();
    }

    public class PdfPageSettings
    {
        public PdfPageOrientation Orientation { get; set; } = PdfPageOrientation.Portrait;
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument document;

        internal PdfPageCollection(PdfDocument document)
        {
            this.document = document;
        }

        /// <summary>Adds an A4 page in the document's orientation.</summary>
        public PdfPage Add()
        {
            document.Inner.PageSettings.Orientation = document.PageSettings.Orientation == PdfPageOrientation.Landscape
                ? global::Syncfusion.Pdf.PdfPageOrientation.Landscape
                : global::Syncfusion.Pdf.PdfPageOrientation.Portrait;
            return new PdfPage(document.Inner.Pages.Add());
        }
    }

    public class PdfPage
    {
        internal PdfPage(global::Syncfusion.Pdf.PdfPage page)
        {
            Graphics = new PdfGraphics(page.Graphics);
        }

        public PdfGraphics Graphics { get; }
    }

    public class PdfGraphics
    {
        private readonly global::Syncfusion.Pdf.Graphics.PdfGraphics inner;

        internal PdfGraphics(global::Syncfusion.Pdf.Graphics.PdfGraphics inner)
        {
            this.inner = inner;
        }

        /// <summary>Draws the picture at its own size (96 pixels to the inch) with its top left at (x, y).</summary>
        public void DrawImage(PdfBitmap image, float x, float y)
        {
            inner.DrawImage(image.Inner, x, y, image.Inner.Width * 0.75f, image.Inner.Height * 0.75f);
        }
    }

    /// <summary>A PNG or JPEG picture read from a stream.</summary>
    public class PdfBitmap : IDisposable
    {
        public PdfBitmap(Stream stream)
        {
            Inner = new global::Syncfusion.Pdf.Graphics.PdfBitmap(stream);
        }

        internal global::Syncfusion.Pdf.Graphics.PdfBitmap Inner { get; }

        public void Dispose()
        {
        }
    }
}

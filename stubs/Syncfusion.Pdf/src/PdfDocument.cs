// Stand-in for the vendor's Syncfusion.Pdf document model (PdfDocument, pages, page settings,
// margins): a document of pages drawn through PDFsharp and saved as a real PDF file.
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>Page margins in points; All sets the four sides.</summary>
    public class PdfMargins
    {
        public float Left { get; set; } = 40;
        public float Top { get; set; } = 40;
        public float Right { get; set; } = 40;
        public float Bottom { get; set; } = 40;

        public float All
        {
            set { Left = Top = Right = Bottom = value; }
        }
    }

    /// <summary>Settings taken by each page when it is added: A4, orientation, margins.</summary>
    public class PdfPageSettings
    {
        public PdfPageOrientation Orientation { get; set; } = PdfPageOrientation.Portrait;
        public PdfMargins Margins { get; set; } = new PdfMargins();
        /// <summary>Page size in points (A4 portrait); swapped for landscape.</summary>
        public SizeF Size { get; set; } = new SizeF(595, 842);
    }

    public class PdfPage
    {
        private readonly SizeF clientSize;

        internal PdfPage(PdfSharp.Pdf.PdfPage page, PdfPageSettings settings)
        {
            page.Width = XUnit.FromPoint(settings.Orientation == PdfPageOrientation.Landscape ? settings.Size.Height : settings.Size.Width);
            page.Height = XUnit.FromPoint(settings.Orientation == PdfPageOrientation.Landscape ? settings.Size.Width : settings.Size.Height);
            PdfMargins m = settings.Margins;
            clientSize = new SizeF((float)page.Width.Point - m.Left - m.Right, (float)page.Height.Point - m.Top - m.Bottom);
            XGraphics gfx = XGraphics.FromPdfPage(page);
            gfx.TranslateTransform(m.Left, m.Top);
            Graphics = new PdfGraphics(gfx);
        }

        /// <summary>Draws inside the margins; (0, 0) is the top left of the client area.</summary>
        public PdfGraphics Graphics { get; }

        public SizeF GetClientSize() => clientSize;
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument document;
        private readonly List<PdfPage> pages = new();

        internal PdfPageCollection(PdfDocument document)
        {
            this.document = document;
        }

        public int Count => pages.Count;

        public PdfPage this[int index] => pages[index];

        public PdfPage Add()
        {
            PdfPage page = new(document.Inner.AddPage(), document.PageSettings);
            pages.Add(page);
            return page;
        }

        internal IEnumerable<PdfPage> All => pages;
    }

    public class PdfDocument : IDisposable
    {
        internal PdfSharp.Pdf.PdfDocument Inner { get; } = new();

        public PdfDocument()
        {
            PdfFontSetup.Ensure();
            Pages = new PdfPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; set; } = new PdfPageSettings();

        public PdfPageCollection Pages { get; }

        /// <summary>Writes the document as PDF into the stream, which stays open.</summary>
        public void Save(Stream stream)
        {
            foreach (PdfPage page in Pages.All)
                page.Graphics.Finish();
            Inner.Save(stream, false);
        }

        public void Close(bool completely = false) => Dispose();

        public void Dispose()
        {
            foreach (PdfPage page in Pages.All)
                page.Graphics.Finish();
            Inner.Dispose();
        }
    }
}

namespace Syncfusion.PdfExport
{
    /// <summary>Page orientation of an exported chart.</summary>
    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }
}

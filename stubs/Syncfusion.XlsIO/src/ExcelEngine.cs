// Stand-in: Syncfusion.XlsIO.ExcelEngine (replaces the vendor's entry point). It hands out one
// application whose workbooks are ClosedXML workbooks (see Implementation/).
using System;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.XlsIO
{
    /// <summary>The entry point: owns the application and the workbooks made through it.</summary>
    public class ExcelEngine : IDisposable
    {
        private readonly ApplicationImpl application = new ApplicationImpl();

        /// <summary>The application whose Workbooks create and open workbooks.</summary>
        public IApplication Excel => application;

        /// <summary>Kept for callers that set it; a workbook here is never saved on disposal.</summary>
        public bool ThrowNotSavedOnDestroy { get; set; }

        /// <summary>Disposes the workbooks made through this engine.</summary>
        public void Dispose()
        {
            application.DisposeWorkbooks();
        }
    }
}

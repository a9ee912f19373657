/*
 * Turns an uploaded or bound file into the live workbook and its sheet models for the spreadsheet
 * component. CreateWorkSheet and OpenWorkBookByMemoryStream both open or create a workbook through
 * the shared ExcelEngine, then rebuild the Sheet list, load named ranges and conditional formats,
 * and load charts. The open path also handles passwords, rejects oversized files or sheets, and
 * maps open failures to validation dialogs. When a file is rejected or needs a password, the
 * stream is parked in PendingOpenStream so a later call can resume with canContinueOpen or a
 * password. GetAsChunk assembles the file bytes from the browser before any of this runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Parser.Biff_Records;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controller class responsible for handling file operations such as opening, creating, and initializing
    /// workbooks in the Spreadsheet component using Syncfusion's XlsIO library.
    /// </summary>
    internal class FileHandlingController
    {
        #region Properties
        // Reference to SfSpreadsheet control instance.
        private SfSpreadsheet _parent;

        /// <summary>
        /// Gets or sets a value indicating whether the workbook is initially loading.
        /// </summary>
        internal bool IsInitialWorkbookLoad { get; set; }

        // Syncfusion Excel engine instance used to load and manipulate workbooks.
        private ExcelEngine _excelEngine;

        // Syncfusion application instance used to create and open workbooks.
        private IApplication _application { get; set; }

        #endregion

        #region Constructor
        ///<summary>
        /// Initializes a new instance of the <see cref="FileHandlingController"/> class.
        ///</summary>
        internal FileHandlingController(SfSpreadsheet parent, ExcelEngine excelEngine)
        {
            // The engine comes from the caller, and every workbook this controller opens or
            // creates goes through its Excel application.
            _parent = parent;
            _excelEngine = excelEngine;
            _application = _excelEngine.Excel;
            // Sets the default version so that Workbooks.Create in CreateWorkSheet produces Xlsx
            // workbooks.
            _application.DefaultVersion = ExcelVersion.Xlsx;
            // This is a static flag on ApplicationImpl, so it applies to every application in the
            // process, not only this one.
            ApplicationImpl.IsTelemetryFeatureLogEnabled = false;
        }
        #endregion

        #region Create Worksheet
        /// <summary>
        /// Creates a new workbook or opens an existing workbook using Syncfusion's XlsIO.
        /// </summary>
        internal void CreateWorkSheet(bool isNewWorkBook = false)
        {
            // The workbook is treated as new when the caller asks for it or when there are no
            // DataSource bytes to open, so a null DataSource never reaches the MemoryStream
            // constructor.
            _parent.IsNewWorkbook = isNewWorkBook || _parent.DataSource == null;
            IApplication application = _excelEngine.Excel;

            // Initialize the Excel workbook (based on data source or new workbook)
            _parent.WorkBook = _parent.IsNewWorkbook ? application.Workbooks.Create(1) : application.Workbooks.Open(new MemoryStream(_parent.DataSource));
            // Ensure the spreadsheet model contains at least a default worksheet
            UpdateSheetCollection(isNewWorkBook);

            // Apply default font settings
            ConfigureDefaultFont();

            // Load named ranges from workbook
            _parent.NamedRangeController.LoadNamedRanges();

            // Conditional formats are loaded after named ranges and after UpdateSheetCollection,
            // so the Sheet models already exist when they are read.
            _parent.ConditionalFormattingController.LoadConditionalFormats();

            // Load existing charts in the workbook
            LoadChartsIfPresent();

            // Notify UI that workbook content has changed.
            _parent.EventAggregator.Notify("ContentStateChange", null);
        }

        /// <summary>
        /// Opens a workbook from a memory stream and optionally applies a password if the workbook is protected.
        /// </summary>
        /// <param name="memoryStream">The memory stream containing the Excel file content.</param>
        /// <param name="canContinueOpen">Indicates whether the workbook open operation was explicitly triggered (skips validation). Default is <c>false</c>.</param>
        /// <param name="password">The optional password used to open a protected workbook.</param>
        internal async Task OpenWorkBookByMemoryStream(MemoryStream memoryStream, bool canContinueOpen = false, string password = null)
        {
            // Every failure inside this block ends in a notification rather than an exception, so
            // callers awaiting this task never see a thrown error.
            try
            {
                // A false result from the begin event cancels the open before the stream is read
                // or the current workbook is replaced.
                if (!_parent.TriggerActionBegin("Open")) return;
                // The stream is rewound because a stream reused from PendingOpenStream may already
                // have been read by an earlier attempt.
                memoryStream.Position = 0;

                // Handle password protection if provided
                var previousWorkbook = _parent.WorkBook;
                PasswordValidateDuringOpen(password, memoryStream);
                // A rejected password leaves the current workbook in place, so the open stops here.
                if (!string.IsNullOrEmpty(password) && ReferenceEquals(previousWorkbook, _parent.WorkBook)) return;

                // Notify UI about protection change if needed
                _parent.EventAggregator.Notify("WorkbookProtectionChanged", _parent.WorkBook.IsCellProtection);

                // Perform file size and data limit validation before proceeding
                if (!canContinueOpen && !LimitValidationCheck(memoryStream, password))
                {
                    // The rejected file was already opened to be measured, so the workbook that
                    // the sheet models were built from is put back, with its protection state.
                    _parent.WorkBook = previousWorkbook;
                    _parent.EventAggregator.Notify("WorkbookProtectionChanged", previousWorkbook.IsCellProtection);
                    return;
                }

                // Release the pending stream once the workbook is opened without a password.
                if (_parent.PendingOpenStream != null && password == null)
                {
                    // When a password is given, PendingOpenStream is left set here.
                    _parent.PendingOpenStream = null;
                }

                // Update models, named ranges, and conditional formats
                UpdateSheetCollection();
                // Runs after UpdateSheetCollection so the names are read from the workbook that
                // was just opened.
                _parent.NamedRangeController.LoadNamedRanges();
                _parent.ConditionalFormattingController.LoadConditionalFormats();

                // Reset spreadsheet display settings
                InitializeSpreadsheetView();

                // Batch final notifications and model changes
                await FinalizeSpreadsheetSetup().ConfigureAwait(false);
                // Load charts if any
                LoadChartsIfPresent();

                // Log telemetry and trigger completion
                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Open File");
                // Only reached when every earlier step succeeded; the early returns for a
                // cancelled begin event or a failed limit check skip it.
                _parent.TriggerActionComplete("Open");
            }
            catch (ArgumentException argEx)
            {
                // An ArgumentException that mentions a password is treated as a protected file,
                // not an unsupported one, so the user is asked for a password instead of seeing an
                // error.
                if (argEx.Message.Contains("password", StringComparison.OrdinalIgnoreCase))
                {
                    // The stream is kept so that the dialog's retry can call this method again
                    // with a password without reloading the file.
                    _parent.PendingOpenStream = memoryStream;
                    _parent.EventAggregator.Notify("ShowUnprotectWorkbookDialog", true);
                    return;
                }
                // Any other ArgumentException falls through to the unsupported-file dialog.
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "UnsupportedFile"));
            }
            catch (InvalidDataException)
            {
                _parent .EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "UnsupportedFile"));
            }
            catch (IOException)
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "UnsupportedFile"));
            }
            catch (Syncfusion.Compression.Zip.ZipException)
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "UnsupportedFile"));
            }
            catch (Exception ex)
            {
                // Any unexpected failure is reported as a corrupted file, and the exception
                // message is passed on for display.
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string, string>(true, "CorruptedFile", ex.Message));
            }
        }

        /// <summary>
        /// Validates the workbook password during the process of opening a file.
        /// If the provided password is valid, the workbook is unlocked; otherwise, 
        /// it triggers an invalid password notification.
        /// </summary>
        /// <param name="password">The password entered by the user to open the workbook.</param>
        /// <param name="memoryStream">The stream containing the Excel file data.</param>
        private void PasswordValidateDuringOpen(string password, MemoryStream memoryStream)
        {
            // A null or empty password takes the plain open path below.
            if (!string.IsNullOrEmpty(password))
            {
                try
                {
                    // On success this replaces the current workbook and clears any earlier
                    // invalid-password message.
                    _parent.WorkBook = _application.Workbooks.Open(memoryStream, Syncfusion.XlsIO.ExcelParseOptions.Default, true, password);
                    _parent.EventAggregator.Notify("ShowInvalidPassword", false);
                }
                catch (ArgumentException)
                {
                    // These handlers swallow the failure and only raise the invalid-password
                    // notice, so OpenWorkBookByMemoryStream's own password catch is not reached
                    // for these exception types.
                    _parent.EventAggregator.Notify("ShowInvalidPassword", true);
                }
                catch (UnauthorizedAccessException)
                {
                    _parent.EventAggregator.Notify("ShowInvalidPassword", true);
                }
                catch (InvalidOperationException)
                {
                    _parent.EventAggregator.Notify("ShowInvalidPassword", true);
                }
            }
            else
            {
                // Opening a protected file without a password surfaces as an exception here, and
                // the caller's catch at the password check handles it.
                _parent.WorkBook = _application.Workbooks.Open(memoryStream);
            }
        }

        /// <summary>
        /// Validates file size limits and data limits before proceeding with the file opening operation.
        /// </summary>
        /// <param name="memoryStream">The memory stream containing the file content to validate.</param>
        /// <returns>True if file size and data limits are within acceptable ranges; otherwise, false.</returns>
        private bool LimitValidationCheck(MemoryStream memoryStream, string password)
        {
            // Ensure file size limit is not exceeded before opening
            const long fileSizeLimit = 10000000; 

            // Check if data limit is exceeded in any worksheet
            const long MaxRows = 1048576;
            const int MaxColumns = 16384;
            // Multiplying by the long MaxRows makes the product long: 16384 × 1048576 =
            // 17,179,869,184, which would overflow an int.
            long maximumCellCount = MaxColumns * MaxRows;
            for (int i = 0; i < _parent.WorkBook.Worksheets.Count; i++)
            {
                IWorksheet worksheet = _parent.WorkBook.Worksheets[i];
                IRange usedRange = worksheet.UsedRange;

                // Xlsx files that are not CSV are measured by their last non-empty row and column;
                // other files use the used range, cast to long before multiplying. For example,
                // 2000 rows by 50 columns gives 100,000 cells.
                long cellCount = ((_parent.WorkBook.Version == ExcelVersion.Xlsx) && !(_parent.WorkBook as WorkbookImpl).m_isCSVFile) ?
                (((worksheet as WorksheetImpl).LastRowWithoutEmptyCell) * ((worksheet as WorksheetImpl).LastColumnWithoutEmptyCell)) :
                ((long)usedRange.LastRow * (long)usedRange.LastColumn);

                // The first sheet over the limit stops the loop, so later sheets are not checked.
                if (cellCount > maximumCellCount)
                {
                    // The stream and the password are passed on, so the dialog can resume this
                    // open with the same input.
                    _parent.PendingOpenStream = memoryStream;
                    _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string, string>(true, "DataLimitExceed", password));
                    return false;
                }
            }

            // Check if file size limit is exceeded
            if (memoryStream.Length > fileSizeLimit)
            {
                // The size check runs only after every sheet has passed the cell-count check, so a
                // file failing both shows only the data-limit dialog.
                _parent.PendingOpenStream = memoryStream;
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string, string>(true, "FileLimitExceed", password));
                return false;
            }
            // A true result lets OpenWorkBookByMemoryStream continue with the workbook that is
            // already loaded.
            return true;
        }

        /// <summary>
        /// Retrieves file data asynchronously in chunks by invoking a JS function.
        /// </summary>
        /// <param name="data">
        /// A <see cref="FileSizeInfo"/> object that contains:
        /// - Id: The unique identifier of the file.
        /// - ChunkSize: The number of chunks the file is divided into.
        /// - Size: The total size of the file in bytes.
        /// </param>
        /// <returns>
        /// A task that returns the complete file data as a byte array,
        /// or <c>null</c> if the data is not available.
        /// </returns>
        internal async Task<byte[]> GetAsChunk(FileSizeInfo data)
        {
            // Returns null for missing input, and the caller must handle null as "no data".
            if (data == null) return null;

            // The buffer is sized from the reported total, and each chunk is copied at the running
            // offset. For example, Size 10 with chunks of 4, 4 and 2 bytes lands them at offsets
            // 0, 4 and 8.
            byte[] fileData = new byte[data.Size];
            int position = 0;

            for (int i = 0; i < data.ChunkSize; i++)
            {
                byte[] dataSegment = await _parent.InvokeMethod<byte[]>("sfBlazor.Spreadsheet.getBytes", false, _parent.DataId, data.Id, i).ConfigureAwait(false);
                // A missing chunk aborts the whole read and discards the partial buffer rather
                // than returning incomplete bytes.
                if (dataSegment == null)
                    return null;

                // CopyTo throws if a chunk would run past the end of the buffer, so the chunk
                // lengths must not add up to more than Size.
                dataSegment.CopyTo(fileData, position);
                position += dataSegment.Length;
                dataSegment = null;
            }

            return fileData;
        }

        /// <summary>
        /// Configures the default font settings for the workbook.
        /// </summary>
        private void ConfigureDefaultFont()
        {
            // Font index 0 is changed in place, so cells that use the default font get Calibri 11.
            WorkbookImpl workbook = _parent.WorkBook as WorkbookImpl;
            workbook.InnerFonts[0].FontName = "Calibri";
            workbook.InnerFonts[0].Size = 11;

            (workbook.Application as ApplicationImpl).SpaceWidth = 5; // This sets the space between two cell boundary
        }

        /// <summary>
        /// Updates the worksheet model collection to match the loaded Excel workbook.
        /// Adds missing worksheets and removes obsolete ones from the spreadsheet model.
        /// Can also be triggered by the user to refresh worksheet models.
        /// </summary>
        private void UpdateSheetCollection(bool isNewWorkBook = false)
        {
            // The model list is rebuilt from scratch, with one Sheet per worksheet in workbook
            // order, so stale sheets from a previous workbook never survive.
            _parent.Spreadsheets.Clear();

            foreach (IWorksheet excelSheet in _parent.WorkBook.Worksheets)
            {
                Sheet sheet = CreateSheetFromWorksheet(excelSheet);
                _parent.Spreadsheets.Add(sheet);
                ConfigureSheetSettings(excelSheet, sheet, isNewWorkBook); // identify last used row and column
            }
        }

        /// <summary>
        /// Creates a new <see cref="Sheet"/> object based on the provided Excel worksheet.
        /// </summary>
        /// <param name="excelSheet">The Excel worksheet from the workbook.</param>
        /// <returns>A new <see cref="Sheet"/> instance populated with the worksheet's properties.</returns>
        private Sheet CreateSheetFromWorksheet(IWorksheet excelSheet)
        {
            // Row and column counts never drop below the component's own settings. For example, a
            // sheet whose LastRow is 20 still gets a RowCount of 100 when the component's RowCount
            // is 100.
            return new Sheet
            {
                Name = excelSheet.Name,
                State = excelSheet.Visibility.ToString(),
                RowCount = Math.Max(excelSheet.Range.LastRow, _parent.RowCount),
                ColumnCount = Math.Max(excelSheet.Range.LastColumn, _parent.ColumnCount),
                ResizedRowHeights = new Dictionary<int, double>(),
                ResizedColumnWidths = new Dictionary<int, double>()
            };
        }

        /// <summary>
        /// Loads all charts present in the workbook sheets and sets the spreadsheet state accordingly.
        /// </summary>
        private void LoadChartsIfPresent()
        {
            // Charts are loaded for each sheet that has any, and sheets without charts are
            // skipped.
            foreach (IWorksheet sheet in _parent.WorkBook.Worksheets)
            {
                if (sheet.Charts.Count > 0)
                {
                    _parent.ChartController.LoadChartAsync(sheet);
                    // This method only ever sets the flag to true, and it does so only when at
                    // least one sheet has charts.
                    IsInitialWorkbookLoad = true;
                }
            }
        }


        /// <summary>
        /// Configures the spreadsheet model sheet settings from the corresponding Excel worksheet.
        /// Enables calculation engine if necessary.
        /// </summary>
        private void ConfigureSheetSettings(IWorksheet excelSheet, Sheet sheet, bool isNewWorkBook = false)
        {
            // Runs once per sheet, so ActiveSheet is set back to 0 on every call. This means
            // GetActiveWorksheet at the end of this method resolves to the first worksheet.
            _parent.ActiveSheet = 0;
            _parent.IsNameRange = true;
            // Calculations are enabled before the active cell's value is read further down.
            SpreadsheetUtils.EnableCalculations(excelSheet);
            WorkbookImpl workbook = (excelSheet.Workbook as WorkbookImpl);
            WorksheetImpl worksheet = excelSheet as WorksheetImpl;
            // Only existing Xlsx files that are not CSV have their bounds replaced; new workbooks
            // and CSV files keep the bounds the library computed.
            if (workbook != null && worksheet != null && (workbook.Version == ExcelVersion.Xlsx) && !(workbook.m_isCSVFile) && !isNewWorkBook)
            {
                // Set LastColumn and LastRow based on LastColumnWIthoutEmptyCell and LastRowWIthoutEmptyCell
                if (worksheet.LastColumnWithoutEmptyCell > 0 || worksheet.LastRowWithoutEmptyCell > 0)
                {
                    (worksheet as WorksheetBaseImpl).LastColumn = worksheet.LastColumnWithoutEmptyCell;
                    (worksheet as WorksheetBaseImpl).LastRow = worksheet.LastRowWithoutEmptyCell;
                }
            }

            WorksheetImpl sheetImpl = excelSheet as WorksheetImpl;
            if (excelSheet.AutoFilters.FilterRange != null)
            {
                sheet.HasFilter = true;
                sheet.ShowSortIcon = true;
                // These tasks are not awaited, so this method continues before the filter updates
                // finish.
                _parent.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(true);
                _parent.FilterModule.ReduceVirtualTrackAsync().ConfigureAwait(true);
            }
            if (sheetImpl != null)
            {
                // The active cell address is taken from the worksheet itself, so the model matches
                // the cell that was saved in the file.
                sheet.ActiveCell = sheetImpl.GetActiveCell().AddressLocal;
                SelectionRecord selection = sheetImpl.GetActiveSelection();
                if (selection?.Addr != null && selection.Addr.Length > 0)
                {
                    // The selection record is zero-based, so one is added to each index, and the
                    // end is clamped to the model's size. For example, a saved whole-sheet
                    // selection on a sheet with RowCount 100 and ColumnCount 26 becomes 1, 1, 100,
                    // 26.
                    int[] indexes = new int[]
                    {
                        selection.Addr[0].EFirstRow + 1,
                        selection.Addr[0].EFirstCol + 1,
                        Math.Min(selection.Addr[0].ELastRow + 1, sheet.RowCount),
                        Math.Min(selection.Addr[0].ELastCol + 1, sheet.ColumnCount)
                    };
                    sheet.SelectedRange = SpreadsheetUtils.getRangeAddress(indexes);
                }
            }
            // Reads the value at this sheet's active-cell address through GetRangeOfActiveSheet,
            // then notifies listeners so the formula bar and ribbon can refresh.
            string value = _parent.ExcelLibrary.GetRangeOfActiveSheet()[sheet.ActiveCell].Value;
            _parent.EventAggregator.Notify("CellValueChanged", value);
            _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
        }

        /// <summary>
        /// Configures the spreadsheet view settings by initializing indices.
        /// </summary>
        internal void InitializeSpreadsheetView(bool isDataSourceUpdate = true)
        {
            // The active sheet is set first, because GetActiveWorksheet below uses it when it
            // measures column widths. That lookup falls back to the first worksheet if the saved
            // index is out of range.
            _parent.ActiveSheet = _parent.WorkBook.ActiveSheetIndex;
            // The viewport is reset to columns 1 to 41 and rows 1 to 51, with no scroll offset.
            _parent.VirtualScrollController.StartColumnIndex = 1;
            _parent.VirtualScrollController.EndColumnIndex = 41;
            _parent.VirtualScrollController.RowStartIndex = 1;
            _parent.VirtualScrollController.RowEndIndex = 51;
            // Column widths and filtered columns are refreshed only when the data source changed;
            // callers pass false to keep the current widths.
            if (isDataSourceUpdate)
            {
                SpreadsheetUtils.ConfigureColumnWidth(_parent, false, default);
                _parent.FilterModule.UpdateFilteredColumnAsync().ConfigureAwait(true);
            }
            _parent.VirtualScrollController.TranslateX = 0;
            _parent.VirtualScrollController.TranslateY = 0;
            // The table width is the sum of the widths of the columns in the new window, 1 through
            // 41, measured on the active worksheet.
            _parent.VirtualScrollController.VirtualTableWidth = SpreadsheetUtils.GetColumnsWidth(_parent.ExcelLibrary.GetActiveWorksheet(), _parent.VirtualScrollController.StartColumnIndex, _parent.VirtualScrollController.EndColumnIndex);
        }


        /// <summary>
        /// Finalizes spreadsheet setup by updating model, tabs, and notifying UI state changes.
        /// </summary>
        private async Task FinalizeSpreadsheetSetup()
        {
            _parent.EventAggregator.Notify("UpdateFooterTabItems", null);
            _parent.EventAggregator.Notify("ContentStateChange", null);
            // RequestType is set before ModelChanged("New") runs.
            _parent.RequestType = "New";
            // The re-render and the model change are started together, and the method waits for
            // both to finish.
            await Task.WhenAll(
                _parent.CallStateHasChangedAsync(),
                _parent.ModelChanged("New")
            ).ConfigureAwait(false);
        }

        #endregion Create Worksheet

        /// <summary>
        /// Disposes the object.
        /// </summary>
        internal void Dispose()
        {
            // The engine came from the constructor's caller, and all references are cleared
            // afterwards, so this controller cannot be used again after Dispose.
            _excelEngine?.Dispose();
            _application = null;
            _parent = null;
            _excelEngine = null;
        }
    }
}

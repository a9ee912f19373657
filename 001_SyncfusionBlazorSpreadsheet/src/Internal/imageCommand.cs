/*
 * Records an image's anchor, position, size and a private copy of its bytes, so adding, moving or
 * resizing an image can be undone and redone. Execute looks the picture up by Id on the recorded
 * sheet. If it exists, the command pushes an inverse holding the current geometry, then either
 * removes the picture, when the command marks a newly added image, or moves it back. If the
 * picture is absent, the inverse is marked new and the picture is re-added from the stored bytes.
 * Each change is mirrored to the browser, then overlay and scroll state are set.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal;
using System.IO;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Shapes;
using static Syncfusion.XlsIO.Implementation.XlsSerialization;

/// <summary>
/// The imageCommand class represents a command that encapsulates the underlying data of an image.
/// It allows adding an image to a specified cell in the spreadsheet.
/// </summary>
internal class imageCommand : HistoryCommandBase
{
    /// <inheritdoc />
    public override string Description => "Image command";

    /// <summary>
    /// Gets or sets the top position of the image in pixels.
    /// </summary>
    private int Top { get; set; }

    /// <summary>
    /// Gets or sets the left position of the image in pixels.
    /// </summary>
    private int Left { get; set; }

    /// <summary>
    /// Gets or sets the width of the image in pixels.
    /// </summary>
    private int Width { get; set; }

    /// <summary>
    /// Gets or sets the height of the image in pixels.
    /// </summary>
    private int Height { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the image.
    /// </summary>
    private string Id { get; set; }

    /// <summary>
    /// Gets or sets the active worksheet in the spreadsheet.
    /// </summary>
    private IWorksheet ActiveWorkSheet { get; set; }

    /// <summary>
    /// Gets or sets the row indexes in the spreadsheet.
    /// </summary>
    private int RowIndexes { get; set; }

    /// <summary>
    /// Gets or sets the column indexes in the spreadsheet.
    /// </summary>
    private int ColumnIndexes { get; set; }

    /// <summary>
    /// Gets or sets the memory stream containing the image data.
    /// </summary>
    private MemoryStream ImageMemoryStream { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating if this represents a new image being added.
    /// </summary>
    private bool IsNewImage { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating if this command is from a row or column resize operation.
    /// When true, image position properties (top, left, width, height) should not be modified.
    /// </summary>
    private bool IsRowColumnResize { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="imageCommand"/> class.
    /// </summary>
    /// <param name="sfSpreadsheet">The Spreadsheet instance.</param>
    /// <param name="activeWorksheet">The active worksheet in the spreadsheet.</param>
    /// <param name="activeCell">The active cell in the spreadsheet.</param>
    /// <param name="sheetIndex">The index of the worksheet where the image will be added.</param>
    /// <param name="scrollTop">The scroll top position.</param>
    /// <param name="scrollLeft">The scroll left position.</param>
    /// <param name="rowIndexes">The row position of the image in the spreadsheet.</param>
    /// <param name="colIndexes">The column position of the image in the spreadsheet.</param>
    /// <param name="top">The top position of the image in pixels.</param>
    /// <param name="left">The left position of the image in pixels.</param>
    /// <param name="width">The width of the image in pixels.</param>
    /// <param name="height">The height of the image in pixels.</param>
    /// <param name="id">The unique identifier for the image.</param>
    /// <param name="memoryStream">The memory stream containing the image data.</param>
    ///  <param name="isNewImage">Indicates the new image</param>
    /// <param name="isRowColumnResize">Indicates if this command is from a row or column resize operation. When true, image position properties are not modified.</param>
    internal imageCommand(SfSpreadsheet sfSpreadsheet, IWorksheet activeWorksheet, string activeCell, int sheetIndex, double scrollTop, double scrollLeft, int top, int left, int width, int height, string id, int rowIndexes, int colIndexes, MemoryStream memoryStream, bool isInsert, bool isUpdate = false)
    {
        this.SfSpreadsheet = sfSpreadsheet;
        this.ActiveWorkSheet = activeWorksheet;
        this.ActiveCell = activeCell;
        this.SheetIndex = sheetIndex;
        this.ScrollTop = scrollTop;
        this.ScrollLeft = scrollLeft;
        this.Top = top;
        this.Left = left;
        this.Width = width;
        this.Height = height;
        this.Id = id;
        this.RowIndexes = rowIndexes;
        this.ColumnIndexes = colIndexes;
        // Each command keeps its own copy, so later writes to the caller's stream, or moving its
        // position, cannot change what gets restored.
        this.ImageMemoryStream = memoryStream != null ? CloneMemoryStream(memoryStream) : null;
        this.IsNewImage = isInsert;
        this.IsRowColumnResize = isUpdate;
    }

    /// <summary>
    /// Clones a MemoryStream to preserve the image data independently from the caller's stream.
    /// </summary>
    /// <param name="source">The source memory stream to clone.</param>
    /// <returns>A new MemoryStream with the same content.</returns>
    private static MemoryStream CloneMemoryStream(MemoryStream source)
    {
        if (source == null)
        {
            return null;
        }
        var clone = new MemoryStream();
        // Copies from the start whatever the current position is. The source is left positioned at
        // its end afterwards.
        source.Position = 0;
        source.CopyTo(clone);
        // Rewound so the copy is read from its first byte when it is added as a picture.
        clone.Position = 0;
        return clone;
    }

    /// <summary>
    /// Executes the command to add an image to the specified cell in the spreadsheet.
    /// </summary>
    public override void Execute(CommandMode mode)
    {
        // Capture the current active sheet before switching to the target sheet.
        var sheetIndexBefore = this.SfSpreadsheet.ActiveSheet;

        // Switch to target sheet to ensure we're working on the correct sheet.
        this.SfSpreadsheet.ActiveSheet = this.SheetIndex;
        // From here on, sheet is the recorded sheet, because ActiveSheet was just switched to
        // SheetIndex.
        IWorksheet sheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
        // Undo feeds the redo stack and redo feeds the undo stack.
        Stack<HistoryCommandBase> stack = mode == CommandMode.Undo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;
        // Whether a picture named Id exists decides the direction. If present, it is removed or
        // moved back; if absent, it was removed earlier and must be added again.
        if (((ITabSheet)sheet).Pictures[this.Id] != null)
        {
            ShapeImpl cImage = ((ITabSheet)sheet).Pictures[this.Id] as ShapeImpl;
            // The inverse captures the picture's current geometry and anchor and is never marked
            // new, so replaying it puts the picture back here rather than removing it.
            stack.Push(new imageCommand(this.SfSpreadsheet, this.ActiveWorkSheet, this.ActiveCell, this.SheetIndex, this.ScrollTop, this.ScrollLeft, cImage.Top, cImage.Left, cImage.Width, cImage.Height, this.Id, cImage.TopRow, cImage.LeftColumn, this.ImageMemoryStream, false));
            if (this.IsNewImage)
            {
                // A new-image command undoes an add: the overlay is told first, the picture is
                // removed, and the browser gets zero geometry with no data.
                this.SfSpreadsheet.EventAggregator.Notify("OverlayStateChanged", null);
                ((IShape)((ITabSheet)sheet).Pictures[this.Id]).Remove();
                this.UpdateImageInUI(this.Id, 0, 0, 0, 0, null);
            }
            else
            {
                // Only restore image position/size if NOT from a row/column resize operation.
                if (!this.IsRowColumnResize)
                {
                    // With IsRowColumnResize set, this block is skipped, so the picture keeps its
                    // current anchor and geometry and only the browser is sent the stored values.
                    ShapeImpl cImage_ = ((ITabSheet)sheet).Pictures[this.Id] as ShapeImpl;
                    cImage_.TopRow = this.RowIndexes;
                    cImage_.LeftColumn = this.ColumnIndexes;
                    cImage_.Top = this.Top;
                    cImage_.Left = this.Left;
                    cImage_.Height = this.Height;
                    cImage_.Width = this.Width;
                }
                // Picture may be null. Then data is null and UpdateImageInUI sends src as 0.
                byte[] data = ((ITabSheet)sheet).Pictures[this.Id].Picture?.ImageData;
                this.UpdateImageInUI(this.Id, this.Top, this.Left, this.Width, this.Height, data);
            }
        }
        else
        {
            var picture = ((ITabSheet)sheet).Pictures[this.Id];
            // The inverse is marked new with zero geometry, so replaying it removes the picture
            // added below.
            stack.Push(new imageCommand(this.SfSpreadsheet, this.ActiveWorkSheet, this.ActiveCell, this.SheetIndex, this.ScrollTop, this.ScrollLeft, 0, 0, 0, 0, this.Id, 0, 0, this.ImageMemoryStream, true));
            // Added to the worksheet captured at construction and anchored at the stored row and
            // column. It is then moved and sized to the stored pixels, and named Id so later
            // commands can find it.
            this.ImageMemoryStream.Position = 0;
            IPictureShape image = ((ITabSheet)this.ActiveWorkSheet).Pictures.AddPicture(this.RowIndexes, this.ColumnIndexes, this.ImageMemoryStream);
            ((IShape)image).Top = this.Top;
            ((IShape)image).Left = this.Left;
            ((IShape)image).Width = this.Width;
            ((IShape)image).Height = this.Height;
            ((IShape)image).Name = this.Id;
            byte[] data = ((ITabSheet)sheet).Pictures[this.Id].Picture?.ImageData;
            // The browser is updated only when the re-added picture has image data.
            if (data != null)
            {
                this.UpdateImageInUI(this.Id, this.Top, this.Left, this.Width, this.Height, data);
            }
        }

        // Render images when the operation switched sheets so the target sheet shows the restored image.
        if (sheetIndexBefore != this.SheetIndex)
        {
            // Images are re-rendered only when this command changed the active sheet. The task is
            // started without being awaited.
            this.SfSpreadsheet.ImageController.RenderImagesOnSheetSwitch(false).GetAwaiter();
        }

        // The overlay flag follows whether the sheet still has any picture after the change.
        this.SfSpreadsheet.ImageController.IsOverlayActive = ((ITabSheet)sheet).Pictures.Count != 0;
        // Scroll is restored directly, because this command does not use UpdateSheetProperties.
        this.SfSpreadsheet.VirtualScrollController.ScrollTop = this.ScrollTop;
        this.SfSpreadsheet.VirtualScrollController.ScrollLeft = this.ScrollLeft;
    }

    /// <summary>
    /// Updates the image in the UI.
    /// </summary>
    /// <param name="id">The ID of the image.</param>
    /// <param name="top">The top position of the image.</param>
    /// <param name="left">The left position of the image.</param>
    /// <param name="width">The width of the image.</param>
    /// <param name="height">The height of the image.</param>
    /// <param name="imageData">The image data.</param>
    private void UpdateImageInUI(string id, double top, double left, double width, double height, byte[] imageData)
    {
        // Image bytes travel as a Base64 string. Without data, src is the number 0.
        var newImageId = imageData != null ? Convert.ToBase64String(imageData) : (object)0;
        var eventArgs = new { id, top, left, width, height, src = newImageId, scrollTop = this.ScrollTop, scrollLeft = this.ScrollLeft, activeCell = this.ActiveCell };
        // The script call receives the component's DataId and the anonymous object. It is started
        // without being awaited.
        this.SfSpreadsheet.InvokeMethod("sfBlazor.Spreadsheet.updateImageUndoRedo", this.SfSpreadsheet.DataId, eventArgs).GetAwaiter();
    }
}

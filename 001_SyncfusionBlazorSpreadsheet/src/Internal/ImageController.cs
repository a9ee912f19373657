/*
 * Keeps the pictures of the XlsIO worksheet in step with the images drawn in the browser and
 * records their changes for undo. Image bytes arrive as base64 chunks collected per id in
 * ImageChunks, and ImageInsertion then anchors the assembled picture. Moves and resizes pass
 * through ImageUndoRedoTracker, which snapshots the old geometry before applying the new one. Copy
 * and cut store a snapshot in CopiedImageInfo, which PicturePasteOperation turns into a new
 * picture in both the workbook and the client. RenderImagesOnSheetSwitch and
 * UpdateImagesAfterRowColumnActions rebuild the drawn images through script interop, and changing
 * operations open a history transaction and push an imageCommand before touching a picture.
 */
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation.Shapes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using static Syncfusion.Blazor.Spreadsheet.Internal.Constants;
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Provides functionality for managing and manipulating image data in a Spreadsheet component.
    /// This class serves as a central controller for handling image operations such as chunking,
    /// insertion, modification, and clipboard interactions with images in the spreadsheet.
    /// </summary>
    internal class ImageController
    {
        /// <summary>
        /// Stores image data in chunks for processing.
        /// </summary>
        internal Dictionary<string, List<byte>> ImageChunks = [];

        /// <summary>
        /// Provides copied image information implementation.
        /// </summary>
        internal CopiedImageInfo? CopiedImageInfo { get; set; } = new CopiedImageInfo();

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageController"/> class.
        /// </summary>
        /// <param name="parent">Represents a parent class object.</param>
        internal ImageController(SfSpreadsheet? parent) => this.Parent = parent;

        /// <summary>
        /// Gets or sets contains a parent class object.
        /// </summary>
        private SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current sheet is switching.
        /// </summary>
        internal bool IsSheetSwitch { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is overlay active.
        /// </summary>
        internal bool IsOverlayActive { get; set; }

        /// <summary>
        /// Saves the chunks of image data that are received from the client-side during image transfer.
        /// This method is essential for handling large image files that need to be transmitted in parts.
        /// </summary>
        /// <param name="base64Chunk">The base64-encoded image data chunk received from the client. This represents a portion of the complete image data.</param>
        /// <param name="id">The unique identifier of the image. This ID is used to associate all chunks belonging to the same image.</param>
        /// <param name="isFirstChunk">Indicates whether this chunk is the first part of the image data. When true, initializes a new data store for this image ID.</param>
        internal Task SaveImageChunks(string base64Chunk, string id, bool isFirstChunk)
        {
            // The first chunk of an id starts a new buffer and replaces any leftover bytes. A
            // later chunk for an id with no buffer throws KeyNotFoundException, so the first chunk
            // must arrive first.
            if (isFirstChunk)
            {
                this.ImageChunks[id] = [];
            }

            // Each chunk is decoded on its own, so every chunk must be complete base64 with a
            // length that is a multiple of four; the decoded bytes are appended in arrival order.
            byte[] chunkArray = Convert.FromBase64String(base64Chunk);
            this.ImageChunks[id].AddRange(chunkArray);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Inserts an image into the spreadsheet from a collection of image data bytes.
        /// Handles the complete process of converting the byte data to an image and
        /// positioning it correctly in the spreadsheet worksheet at specified coordinates.
        /// </summary>
        /// <param name="value">The complete image data as a collection of bytes to be inserted into the spreadsheet.</param>
        /// <param name="id">The unique identifier for the image being inserted. Used to reference and track the image.</param>
        /// <param name="top">The vertical position (in pixels) where the top edge of the image should be placed.</param>
        /// <param name="left">The horizontal position (in pixels) where the left edge of the image should be placed.</param>
        /// <param name="height">The height of the image in pixels.</param>
        /// <param name="width">The width of the image in pixels.</param>
        /// <param name="rowIndexes">The row index where the image should be anchored.</param>
        /// <param name="colIndexes">The column index where the image should be anchored.</param>
        internal async Task ImageInsertion(List<byte> value, string id, int top, int left, int height, int width, int rowIndexes, int colIndexes)
        {
            // The buffer for this id is dropped once its bytes are copied, so ImageChunks does not
            // keep finished images.
            byte[] imageArray = value.ToArray();
            _ = this.ImageChunks.Remove(id);

            using MemoryStream ms = new(imageArray);

            IWorksheet? activeSheet = this.Parent?.ExcelLibrary.GetActiveWorksheet();
            // The insert is recorded with isInsert true before the picture is added. The client's
            // zero-based row and column are shifted to the 1-based anchor, so row 0, column 2
            // becomes row 1, column 3.
            this.Parent!.HistoryManagerModule.BeginTransaction("Image Operation");
            this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, activeSheet, this.Parent!.GetActiveSheet()!.ActiveCell, activeSheet!.Index, this.Parent.VirtualScrollController.ScrollTop, this.Parent.VirtualScrollController.ScrollLeft, 0, 0, 0, 0, id, rowIndexes + 1, colIndexes + 1, ms, isInsert: true, isUpdate: false));
            // Anchoring picks the cell, Top and Left then place the picture in pixels, and the id
            // becomes its name so later Pictures[id] lookups find it.
            IPictureShape image = activeSheet!.Pictures.AddPicture(rowIndexes + 1, colIndexes + 1, ms);
            image.Top = top;
            image.Left = left;
            image.Width = width;
            image.Height = height;
            image.Name = id;
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Modifies the properties of an existing image in the spreadsheet including position, size, and location.
        /// This method finds the image by its identifier and updates its properties with the provided values.
        /// </summary>
        /// <param name="id">The unique identifier of the image to be modified. Used to locate the specific image in the worksheet.</param>
        /// <param name="top">The new vertical position (in pixels) for the top edge of the image.</param>
        /// <param name="left">The new horizontal position (in pixels) for the left edge of the image.</param>
        /// <param name="height">The new height of the image in pixels.</param>
        /// <param name="width">The new width of the image in pixels.</param>
        /// <param name="rowIndexes">The new row index where the image should be anchored.</param>
        /// <param name="colIndexes">The new column index where the image should be anchored.</param>
        internal async Task ImageUndoRedoTracker(string id, int top, int left, int height, int width, int rowIndexes, int colIndexes)
        {
            // A missing picture returns right after the transaction is opened, with nothing
            // pushed.
            this.Parent!.HistoryManagerModule.BeginTransaction("Image Operation");
            IWorksheet? activeSheet = this.Parent?.ExcelLibrary.GetActiveWorksheet();
            if (activeSheet!.Pictures[id] is not { } oldImage)
            {
                return;
            }

            // The old position, size and anchor are pushed before the new values overwrite them,
            // so undo can put the picture back.
            if (activeSheet!.Pictures[id] is ShapeImpl oldImages)
            {
                MemoryStream oldStream = activeSheet!.Pictures[id] as MemoryStream ?? new MemoryStream();

                this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, activeSheet, this.Parent!.GetActiveSheet()!.ActiveCell, activeSheet.Index, this.Parent.VirtualScrollController.ScrollTop, this.Parent.VirtualScrollController.ScrollLeft, oldImages.Top, oldImages.Left, oldImages.Width, oldImages.Height, id, oldImages.TopRow, oldImages.LeftColumn, oldStream, isInsert: false, isUpdate: false));
                // Anchor indexes arrive zero-based and are stored 1-based: rowIndexes 4 becomes
                // TopRow 5.
                oldImages.TopRow = rowIndexes + 1;
                oldImages.LeftColumn = colIndexes + 1;
                oldImages.Top = top;
                oldImages.Left = left;
                oldImages.Height = height;
                oldImages.Width = width;
            }
        }

        /// <summary>
        /// Updates the undo/redo tracker for all existing images in the active worksheet.
        /// This method is called when entering edit mode to capture current image positions
        /// before any modifications are made, enabling proper undo/redo functionality for image operations.
        /// </summary>
        internal void UpdateImagesUndoRedo()
        {
            // One imageCommand with isUpdate true is pushed per picture, capturing its current
            // geometry, anchor and name; a sheet without pictures pushes nothing.
            IWorksheet? activeSheet = this.Parent?.ExcelLibrary.GetActiveWorksheet();
            IPictures pictures = activeSheet!.Pictures;
            Sheet currentSheet = this.Parent!.GetActiveSheet()!;

            foreach (object picture in pictures)
            {
                // Every picture is cast to ShapeImpl, so any other kind would throw
                // InvalidCastException.
                ShapeImpl image = (ShapeImpl)picture;
                MemoryStream oldStream = activeSheet!.Pictures[image.Name] as MemoryStream ?? new MemoryStream();

                void AddToHistory(ShapeImpl img, MemoryStream stream) =>
                    this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, activeSheet, currentSheet.ActiveCell, activeSheet.Index, this.Parent!.VirtualScrollController.ScrollTop, this.Parent.VirtualScrollController.ScrollLeft, img.Top, img.Left, img.Width, img.Height, img.Name, img.TopRow, img.LeftColumn, stream, isInsert: false, isUpdate: true));

                AddToHistory(image, oldStream);
            }
        }

        /// <summary>
        /// Deletes an image from the spreadsheet identified by its unique identifier.
        /// Handles the complete deletion process including removing the image from the worksheet
        /// and updating the spreadsheets client-side representation.
        /// </summary>
        /// <param name="id">The unique identifier of the image to be deleted. Used to locate the specific image in the worksheet.</param>
        internal async Task DeleteImageAsync(string id)
        {
            // A false result from the action-begin event, or no parent, cancels before anything is
            // recorded.
            if (!(this.Parent?.TriggerActionBegin(Constants.ActionBeginArgs.DeleteImage) ?? false))
            {
                return;
            }

            IWorksheet? activeSheet = this.Parent?.ExcelLibrary.GetActiveWorksheet();
            this.Parent?.HistoryManagerModule.BeginTransaction("Image Operation");
            IPictureShape? image = activeSheet!.Pictures[id];
            // The picture's bytes are copied into a fresh stream for the history command; a
            // missing picture, or one without data, gives null.
            MemoryStream? oldStream = image?.Picture?.ImageData is { } imageData ? new MemoryStream(imageData) : null;

            // History is pushed only for a found picture, while the action-complete event fires
            // either way.
            if (image is ShapeImpl oldImage)
            {
                this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, activeSheet, this.Parent!.GetActiveSheet()!.ActiveCell, activeSheet.Index, this.Parent.VirtualScrollController.ScrollTop, this.Parent.VirtualScrollController.ScrollLeft, oldImage.Top, oldImage.Left, oldImage.Width, oldImage.Height, id, oldImage.TopRow, oldImage.LeftColumn, oldStream, isInsert: false, isUpdate: false));
            }

            this.Parent?.TriggerActionComplete(Constants.ActionBeginArgs.DeleteImage);
        }

        /// <summary>
        /// Handles clipboard operations for images, including copy, cut, and paste.
        /// </summary>
        /// <param name="imageId">The unique identifier of the image.</param>
        /// <param name="operation">The type of operation ('cut' or 'copy').</param>
        internal async Task ImageClipboardOperation(string imageId, string operation)
        {
            // Any operation other than the cut constant is handled as a copy.
            bool isCut = operation == Constants.Cut;

            IWorksheet? worksheet = this.Parent?.ExcelLibrary.GetActiveWorksheet();
            IPictureShape? shape = worksheet!.Pictures[imageId];

            // When the picture exists, its geometry, anchor, sheet index and bytes replace the
            // previous CopiedImageInfo and paste is enabled; otherwise the earlier snapshot stays.
            if (shape is not null)
            {
                ShapeImpl? shapeImpl = shape as ShapeImpl;
                this.CopiedImageInfo = new CopiedImageInfo
                {
                    Id = imageId,
                    Top = shapeImpl!.Top,
                    Left = shapeImpl.Left,
                    Width = shapeImpl.Width,
                    Height = shapeImpl.Height,
                    SheetIndex = worksheet.Index,
                    IsCut = isCut,
                    TopRow = shapeImpl.TopRow,
                    LeftColumn = shapeImpl.LeftColumn,
                    ImageData = shape.Picture?.ImageData
                };

                this.Parent?.EventAggregator.Notify(EventTypes.ModifyClipboardState, Constants.EnableImagePaste);
            }

            // A cut pushes a snapshot, deletes the worksheet picture and removes the client image
            // right away, leaving its bytes only in CopiedImageInfo.
            if (isCut)
            {
                if (this.CopiedImageInfo?.IsCut ?? false)
                {
                    this.Parent!.HistoryManagerModule.BeginTransaction("Image Cut Operation");
                    IWorksheet? worksheetForCut = worksheet;
                    IPictureShape? shapeForCut = worksheetForCut!.Pictures[imageId];
                    using MemoryStream stream = new(this.CopiedImageInfo.ImageData);
                    // cut - undo insert and redo delete
                    this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, worksheetForCut, this.Parent!.GetActiveSheet()!.ActiveCell, worksheetForCut.Index, this.Parent.VirtualScrollController.ScrollTop, this.Parent.VirtualScrollController.ScrollLeft, shapeForCut.Top, shapeForCut.Left, shapeForCut.Width, shapeForCut.Height, imageId, this.CopiedImageInfo.TopRow, this.CopiedImageInfo.LeftColumn, stream, isInsert: false, isUpdate: false));
                    worksheetForCut.Pictures[imageId].Remove();
                    this.IsOverlayActive = false;
                    await this.Parent!.InvokeMethod("sfBlazor.Spreadsheet.removeImage", this.Parent.DataId, imageId).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Handles the paste operation for images, including copy and cut operations.
        /// </summary>
        /// <param name="sourceId">The unique identifier of the source image.</param>
        /// <param name="newId">The unique identifier for the new image.</param>
        /// <param name="top">The top position of the image.</param>
        /// <param name="left">The left position of the image.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="isCut">Indicates whether this is a cut operation.</param>
        /// <param name="scrollInfo">Scroll information containing col and row information.</param>
        /// <param name="rowIndex">The row index where the image should be placed.</param>
        /// <param name="colIndex">The column index where the image should be placed.</param>
        internal async Task PicturePasteOperation(string sourceId, string newId, double top, double left, double width, double height, bool isCut, object scrollInfo, int rowIndex, int colIndex)
        {
            // Scroll offsets for the history come from the client's scroll info, deserialized from
            // its JSON text, not from the virtual scroll controller.
            this.Parent?.HistoryManagerModule.BeginTransaction("Image Paste Operation");
            IWorksheet? sheet = this.Parent!.ExcelLibrary.GetActiveWorksheet();
            ScrollInfo? scrollDetails = JsonSerializer.Deserialize<ScrollInfo>(scrollInfo.ToString()!);

            // Nothing is added to the workbook when there is no copied image data.
            if (this.CopiedImageInfo is not null && this.CopiedImageInfo.ImageData is not null)
            {
                using MemoryStream stream = new(this.CopiedImageInfo.ImageData);

                // Pixel values are truncated to whole numbers for the workbook, so a top of 120.7
                // becomes 120, while the client call below still receives the unrounded values.
                this.Parent?.HistoryManagerModule.Push(new imageCommand(this.Parent, sheet, this.Parent!.GetActiveSheet()!.ActiveCell, sheet!.Index, scrollDetails!.ScrollTop, scrollDetails!.ScrollLeft, (int)top, (int)left, (int)width, (int)height, newId, rowIndex + 1, colIndex + 1, stream, isInsert: true, isUpdate: false));
                // The pasted picture is named with the new id, so copies of the same image stay
                // distinct.
                IPictureShape pasteImage = sheet.Pictures.AddPicture(rowIndex + 1, colIndex + 1, stream);
                pasteImage.Top = (int)top;
                pasteImage.Left = (int)left;
                pasteImage.Width = (int)width;
                pasteImage.Height = (int)height;
                pasteImage.Name = newId;
            }

            // The client image is created from the copied bytes as base64, under the new id.
            await this.Parent!.InvokeMethod("sfBlazor.Spreadsheet.createImage", this.Parent!.DataId, new { id = newId, src = Convert.ToBase64String(this.CopiedImageInfo!.ImageData), top = top, left = left, height = height, width = width }, true).ConfigureAwait(false);
            // After a cut, paste is disabled and the snapshot is cleared, so a cut image pastes
            // once; a copied image stays available for repeated pastes.
            this.Parent?.EventAggregator.Notify(EventTypes.ModifyClipboardState, isCut ? Constants.DisableImagePaste : Constants.EnableImagePaste);

            if (isCut)
            {
                this.CopiedImageInfo = null;
            }
        }

        /// <summary>
        /// Invokes a client-side clipboard image action for the specified operation.
        /// </summary>
        /// <param name="action">The clipboard image action to perform (e.g., copy or cut).</param>
        /// <returns>A task that represents the asynchronous invocation is awaited.</returns>
        internal async Task ClipboardImageAction(string action)
        {
            // The action string is passed to the client with an empty third argument.
            await this.Parent!.InvokeMethod("sfBlazor.Spreadsheet.clipboardImageActions", this.Parent!.DataId, action, "").ConfigureAwait(false);
        }

        /// <summary>
        /// Invokes the client-side JavaScript function to render images on a sheet switch.
        /// </summary>
        /// <remarks>
        /// This method triggers the rendering of all images in the active sheet when switching sheets.
        /// </remarks>
        internal async Task RenderImagesOnSheetSwitch(bool isFirstRenderOrOpenNewSheet = false)
        {
            // Runs only when a sheet switch was flagged, or on first render or a newly opened
            // sheet.
            if (this.Parent is not null && (this.IsSheetSwitch || isFirstRenderOrOpenNewSheet))
            {
                IWorksheet? activeSheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
                // Client images of the previous sheet are removed before the active sheet's
                // pictures are drawn.
                await this.Parent.InvokeMethod("sfBlazor.Spreadsheet.removeSheetOverlays", this.Parent.DataId).ConfigureAwait(false);

                IPictures? pictures = activeSheet!.Pictures;
                var pictureCount = pictures.Count;

                for (var i = 0; i < pictureCount; i++)
                {
                    // Spaces in picture names are replaced in the workbook itself, so Picture 1
                    // becomes Picture_1 and the client id and later name lookups use the same
                    // form.
                    pictures[i].Name = pictures[i].Name.Replace(" ", "_", StringComparison.Ordinal);
                    IPictureShape picture = pictures[i];
                    // Each picture is sent with its pixel geometry and its bytes as base64, one
                    // interop call per picture.
                    Image image = new()
                    {
                        ID = picture.Name,
                        Top = picture.Top,
                        Width = picture.Width,
                        Height = picture.Height,
                        Left = picture.Left,
                        Src = Convert.ToBase64String(picture.Picture.ImageData)
                    };
                    await this.Parent.InvokeMethod("sfBlazor.Spreadsheet.createImage", this.Parent.DataId, image, null).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Updates images positions when a row action is done.
        /// </summary>
        /// <param name="index">The row index where the action occurred.</param>
        internal async Task UpdateImagesAfterRowColumnActions(int index)
        {
            // Positions are read from the workbook as they stand when this runs, after the row or
            // column action.
            IPictures pictures = this.Parent!.ExcelLibrary.GetActiveWorksheet()!.Pictures;
            List<Image> updatedImageData = [];

            foreach (object item in pictures)
            {
                // Only pictures anchored below the given row are sent: with index 3, a picture at
                // TopRow 5 is sent and one at TopRow 3 is not.
                if (item is ShapeImpl picture && picture.TopRow > index)
                {
                    updatedImageData.Add(new Image
                    {
                        ID = picture.Name,
                        Top = picture.Top,
                        Left = picture.Left,
                        Height = picture.Height,
                        Width = picture.Width
                    });
                }
            }

            // No interop call is made when no picture qualifies.
            if (updatedImageData.Count > 0)
            {
                await this.Parent.InvokeMethod("sfBlazor.Spreadsheet.updateImagePositions", this.Parent.DataId, updatedImageData).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Releases all resources used by the <see cref="ImageController"/> class.
        /// </summary>
        internal void Dispose()
        {
            // After this, methods that dereference Parent with the null-forgiving operator throw
            // NullReferenceException.
            this.Parent = null;

            if (this.ImageChunks is not null && this.ImageChunks.Count > 0)
            {
                this.ImageChunks.Clear();
            }

            this.CopiedImageInfo = null;
        }
    }
}

/*
 * Builds a part number from a JSON catalog that is read once from the web root and cached for
 * every page instance. Initialization subscribes to the host's print and PDF events, selects the
 * first product line and, when another page handed over a part number, loads it into the fields.
 * Every change goes through SelectOption and then Normalize, which resets any selection that
 * AvailableOptions no longer offers. IsFieldEnabled and AvailableOptions both read the selected
 * product code's catalog entry together with the other fields' selections. PartNumber joins each
 * field's SegmentCode, and IsComplete gates Copy, print and PDF. OnAfterRenderAsync reports that
 * gate to the host and fetches the product picture when the selected product changes.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.JSInterop;
using NLog;
using Shared.Records;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Text.Json;

namespace Frontend.Web.Components.Pages.Tools;

/// <summary>
/// The ordering code generator: builds a part number from the ordering code catalog in the web
/// root. Every field's options are narrowed by the selected product code and by the options
/// already chosen in the other fields.
/// </summary>
public partial class OrderingCodeGenerator : IDisposable
{
    /// <summary>
    /// Used to look up the stored picture path for the current image key.
    /// </summary>
    [Inject]
    private EncoderInfoClient EncoderInfoClient { get; set; } = null!;

    /// <summary>
    /// Queried once during initialization with this client's id for a handed-over part number.
    /// </summary>
    [Inject]
    private ManagerOrderingCodeRequest ManagerOrderingCodeRequest { get; set; } = null!;

    /// <summary>
    /// Used for the clipboard write and for the browser's print dialog.
    /// </summary>
    [Inject]
    private IJSRuntime JS { get; set; } = null!;

    /// <summary>
    /// Its web root file provider supplies both the catalog file and the picture drawn on the PDF.
    /// </summary>
    [Inject]
    private IWebHostEnvironment WebHostEnvironment { get; set; } = null!;

    /// <summary>
    /// Supplies the instance id that tags every notification and log line, so that events raised
    /// for other clients can be told apart.
    /// </summary>
    [Inject]
    private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;

    /// <summary>
    /// Shared event hub: the handlers subscribed during initialization are removed again in
    /// IDisposable.Dispose.
    /// </summary>
    [Inject]
    EventNotification EventNotification { get; set; } = null!;

    /// <summary>
    /// Assigning ToastMsg shows a message.
    /// </summary>
    [Inject]
    ToastNotification ToastNotification { get; set; } = null!;

    /// <summary>
    /// Supplies OutputFolder, under which the PDF files are written.
    /// </summary>
    [Inject]
    ConfigService ConfigService { get; set; } = null!;

    /// <summary>
    /// Read by the markup's styles for the button colour and the border of a combo that has a
    /// selection.
    /// </summary>
    [Inject]
    UIApparence UIApparence { get; set; } = null!;

    /// <summary>
    /// Stays empty until OnInitializedAsync sets it; incoming print and PDF events are compared
    /// against it.
    /// </summary>
    private string clientId { get; set; } = "";

    /// <summary>
    /// Sent to the host as this page's container title.
    /// </summary>
    private readonly string documentTitle = "Ordering Code Generator";

    /// <summary>
    /// Log lines start with the client id.
    /// </summary>
    private Logger logger = LogManager.GetCurrentClassLogger();

    /// The catalog of product lines, their fields and product codes.
    private const string DataFile = "data/OrderingCodes/ordering-codes.json";

    /// The field holding the product code.
    private const string OdAttr = "pa_od";

    /// <summary>
    /// Static, so it is shared by all instances; a failed load leaves it null, and the next page
    /// opening tries again.
    /// </summary>
    private static OrderingData? cachedData;
    /// <summary>
    /// This instance's view of the catalog; null when loading failed.
    /// </summary>
    private OrderingData? data;

    /// The product family drives which of the remaining options are meaningful at all.
    private Family? family;

    /// The selected option per field attribute; the product code starts out unselected.
    private readonly Dictionary<string, Option?> selections = new();
    /// <summary>
    /// Shown under the part number after a handed-over shaft counter had to be replaced; any
    /// selection or reset clears it.
    /// </summary>
    private string? loadNote;

    /// <summary>
    /// The key whose picture was last requested, so the lookup only runs when the key changes.
    /// </summary>
    private string? loadedImageKey;

    /// <summary>
    /// When set, the markup shows only this message and the rest of initialization is skipped.
    /// </summary>
    private string? loadError;
    /// <summary>
    /// Web-root path of the picture; empty means no picture, both on the page and on the PDF.
    /// </summary>
    private string imageSrc = "";
    /// <summary>
    /// Switches the Copy button's label; every change of selection sets it back.
    /// </summary>
    private bool copied;

    /// An evaluation encoder's part number keeps only the product code and ends in EVL.
    private const string EvlSuffix = "EVL";
    /// <summary>
    /// Product line keys that show the EVL toggle; selecting any other line turns evl off.
    /// </summary>
    private static readonly string[] EvlFamilies = ["VLX", "VLP", "TELTANOR"];
    /// <summary>
    /// While true, every field except the product code is disabled and PartNumber uses the fixed
    /// EVL pattern.
    /// </summary>
    private bool evl;

    /// A field with just these two options is shown as a toggle.
    private const string ToggleOn = "Enabled";
    private const string ToggleOff = "Disabled";

    /// A handed-over shaft counter segment that names no orderable size is shown as the closest
    /// size that still fits.
    private const string ShaftCounterAttr = "pa_shaft-turn-counter";

    /// The bit count of a segment written as "S" followed by a number.
    private static int? ShaftCounterBits(string segment) =>
        segment.Length > 1 && segment[0] == 'S'
        && int.TryParse(segment[1..], out var bits)
        && bits > 0
            ? bits
            : null;

    /// The page the Return button leads back to.
    private const string ReturnPage = "Evaluation Options";

    /// <summary>
    /// The order matters: the client id comes first because every notification record carries it,
    /// and the catalog must be loaded before a family or a handed-over number can be selected.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
        EventNotification.NotifyOn_NewContianerTitlePage(
            new PairRecord<string>() { Id = clientId, Data = documentTitle }
        );
        EventNotification.NotifyOn_ShowHomeButton(
            new PairRecord<string>() { Id = clientId, Data = "Ordering Code Generator" }
        );
        // The handlers stay subscribed even if loading fails; both of them check IsComplete, which
        // is false without a family, so they then do nothing.
        EventNotification.PrintParameters += OnPrintPage;
        EventNotification.SavePageToPdf += OnSavePageToPdf;

        try
        {
            if (cachedData == null)
            {
                var file = WebHostEnvironment.WebRootFileProvider.GetFileInfo(DataFile);
                if (!file.Exists)
                    throw new FileNotFoundException(
                        "data/OrderingCodes/ordering-codes.json was not found in the web root."
                    );
                await using var stream = file.CreateReadStream();
                // Case-insensitive matching lets catalog keys in any letter case bind to the
                // properties of the nested classes below.
                cachedData = await JsonSerializer.DeserializeAsync<OrderingData>(
                    stream,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                );
            }
            data = cachedData;
        }
        catch (Exception exception)
        {
            // Ends initialization here: no family is selected and no handed-over number is loaded.
            loadError = $"Ordering code data could not be loaded: {exception.Message}";
            return;
        }

        // Falls back to the first product line; SelectFamily leaves the product code unselected.
        SelectFamily(AvailableFamilies.FirstOrDefault()?.Key);

        // A part number handed over from another page is loaded into the fields.
        var partNumber = ManagerOrderingCodeRequest.TakeRequest(clientId);
        // The Return button is shown for any handed-over number, including one that LoadPartNumber
        // cannot match.
        if (partNumber != null)
        {
            LoadPartNumber(partNumber);
            EventNotification.NotifyOn_ShowReturnButton(
                new PairRecord<string>() { Id = clientId, Data = ReturnPage }
            );
        }
    }

    /// <summary>
    /// Fills the fields from a handed-over part number: the product line by its prefix, the
    /// product code by the second segment, and every other field by the longest code the rest of
    /// the segments start with.
    /// </summary>
    private void LoadPartNumber(string partNumber)
    {
        // For example " p-12-ab3-c-evl " becomes P, 12, AB3, C, EVL, and the trailing EVL is then
        // dropped so the rest reads like a normal part number.
        var segments = partNumber.Trim().ToUpperInvariant().Split('-').ToList();
        var handedEvl = segments.Count > 0 && segments[^1] == EvlSuffix;
        if (handedEvl)
            segments.RemoveAt(segments.Count - 1);

        var match = data?.Families.FirstOrDefault(f =>
            string.Equals(f.Prefix, segments.FirstOrDefault(), StringComparison.OrdinalIgnoreCase)
        );
        // With no matching prefix, or with no product code segment, the page keeps the product
        // line chosen during initialization.
        if (match == null || segments.Count < 2)
            return;

        SelectFamily(match.Key);
        if (handedEvl && EvlFamilies.Contains(match.Key))
            evl = true;
        var odField = match.Fields.First(f => f.Attr == OdAttr);
        // The second segment is matched against each product code's catalog Code, not against the
        // option id.
        var odOption = odField.Options.FirstOrDefault(o =>
            match.Ods.TryGetValue(o.Id, out var od) && od.Code == segments[1]
        );
        // An unknown product code leaves the product line selected with the product code empty.
        if (odOption == null)
            return;
        // Going through SelectOption resets every other field to its default before the segments
        // are applied.
        SelectOption(odField, odOption.Id);

        var odData = match.Ods[odOption.Id];
        // A segment can hold the codes of several fields back to back, and each field consumes its
        // code from the front of rest. With the segments P, 12, AB3, C: a field coded AB takes AB3
        // down to 3, the next field's 3 empties rest, and the next separator field then moves on
        // to C.
        var index = 2;
        var rest = index < segments.Count ? segments[index] : "";
        foreach (var field in match.Fields.Where(f => f.Attr != OdAttr))
        {
            // Moves to the next segment only when the current one is used up and another segment
            // remains; leftover text keeps later fields matching against it.
            if (field.Separator && rest.Length == 0 && index < segments.Count - 1)
            {
                index++;
                rest = segments[index];
            }

            // The longest matching code wins, so AB is chosen over A when rest starts with AB;
            // options without a code for this product are skipped.
            var option = field.Options
                .Select(o => (Option: o, Code: odData.Options.GetValueOrDefault(o.Id)?.Code ?? ""))
                .Where(o => o.Code.Length > 0 && rest.StartsWith(o.Code, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(o => o.Code.Length)
                .Select(o => o.Option)
                .FirstOrDefault();

            // A segment such as S13 that names no option is mapped to an orderable size instead.
            // Candidates have a positive Num, belong to this product and fit their sum limit
            // beside the Num of the current sum-group selections. With sizes 12, 16 and 20, bits
            // 13 picks 16, and bits 24 falls back to 20.
            if (option == null && field.Attr == ShaftCounterAttr && ShaftCounterBits(rest) is { } bits)
            {
                var used = selections.Values.Where(s => s?.Sum != null).Sum(s => s!.Num ?? 0);
                var candidates = field.Options
                    .Where(o => o.Num > 0 && odData.Options.ContainsKey(o.Id))
                    .Where(o => o.Sum is not { } limit || o.Num + used <= limit)
                    .OrderBy(o => o.Num)
                    .ToList();
                option = candidates.FirstOrDefault(o => o.Num >= bits) ?? candidates.LastOrDefault();
                // When no candidate fits, the field keeps the value it already had.
                loadNote = option != null
                    ? $"The encoder's {bits} bit shaft counter is not an orderable size — showing {option.Label} turns instead."
                    : $"The encoder's {bits} bit shaft counter is not an orderable size for this resolution — shown as None.";
                if (option != null)
                    selections[field.Attr] = option;
                // Clearing rest treats the whole segment as consumed, so the next separator field
                // moves on to the next segment.
                rest = "";
                continue;
            }

            if (option != null)
            {
                selections[field.Attr] = option;
                // The consumed length is that of the chosen option's catalog code.
                rest = rest[odData.Options[option.Id].Code.Length..];
            }
        }
        // The assignments above bypass SelectOption, so any loaded option that the other choices
        // rule out is reset here.
        Normalize();
    }

    /// <summary>
    /// Saves the part number, picture and chosen options as a PDF file in the PDF files folder
    /// under the configured output folder.
    /// </summary>
    private async void OnSavePageToPdf(object? sender, PairRecord<bool> value)
    {
        // Every subscribed page receives this event, and only the page of the matching client acts
        // on it.
        if (value.Id != clientId)
            return;
        if (!IsComplete)
        {
            ShowToast(
                "Select all fields marked * to complete the part number.",
                "e-toast-warning"
            );
            return;
        }
        try
        {
            var bytes = BuildPdfBytes();
            // Removes characters that are invalid in file names by splitting on them, so A/B-1
            // becomes AB-1.
            var safeGui = string.Concat(PartNumber.Split(Path.GetInvalidFileNameChars()));
            // The timestamp, down to the second, keeps repeated saves under different names.
            var fileName = $"OrderingCode_{safeGui}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
            var config = await ConfigService.LoadAsync();
            var directory = Path.Combine(config.OutputFolder, "PDF_Files");
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(directory);
            var pdfPath = Path.Combine(directory, fileName);
            await File.WriteAllBytesAsync(pdfPath, bytes);
            ShowToast($"The ordering code was saved to {pdfPath}.", "e-toast-success");
            logger.Info($"{clientId}: Ordering Code Generator saved to {pdfPath}.");
        }
        catch (Exception exception)
        {
            // Any failure, including loading the configuration or writing the file, ends as a
            // toast and a log entry and does not leave this async void handler.
            ShowToast($"Saving the ordering code to PDF failed: {exception.Message}", "e-toast-danger");
            logger.Error(exception, $"{clientId}: Ordering Code Generator failed to save to PDF.");
        }
    }

    /// Lays out the sheet the PDF button saves: heading, picture, part number and the chosen
    /// options of every enabled field.
    private byte[] BuildPdfBytes()
    {
        // Disposed at the end of the method, after Save has copied the document into the stream.
        using var document = new PdfDocument();
        var page = document.Pages.Add();
        var graphics = page.Graphics;
        var titleFont = new PdfStandardFont(PdfFontFamily.Helvetica, 18, PdfFontStyle.Bold);
        var captionFont = new PdfStandardFont(PdfFontFamily.Helvetica, 13, PdfFontStyle.Bold);
        var labelFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11);
        var valueFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11, PdfFontStyle.Bold);
        var partFont = new PdfStandardFont(PdfFontFamily.Helvetica, 16, PdfFontStyle.Bold);
        var footerFont = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
        // Positions are in PDF points, and y moves down the page as each line is drawn.
        const float left = 40;
        const float valueX = 200;
        var y = 40f;
        const float lineHeight = 18;

        graphics.DrawString("Ordering Code", titleFont, PdfBrushes.Black, new PointF(left, y));
        y += 26;
        // The creation time, plus the catalog's Retrieved text when a catalog is loaded.
        var snapshot =
            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}{(data != null ? "  ·  Catalog retrieved " + data.Retrieved : "")}";
        graphics.DrawString(snapshot, footerFont, PdfBrushes.DimGray, new PointF(left, y));
        y += 24;

        // A 120 by 90 box at the top right, placed at a fixed y so that it sits beside the heading
        // whatever y has reached.
        DrawImage(
            graphics,
            page.GetClientSize().Width - 140,
            40,
            120,
            90
        );

        graphics.DrawString("Part Number", captionFont, PdfBrushes.Black, new PointF(left, y));
        y += 20;
        graphics.DrawString(PartNumber, partFont, PdfBrushes.Black, new PointF(left, y));
        y += 34;

        graphics.DrawString("Selections", captionFont, PdfBrushes.Black, new PointF(left, y));
        y += 22;
        // The caller checks IsComplete first, which requires a family.
        DrawRow("Product Line", family!.Title, labelFont, valueFont, ref y, left, valueX, lineHeight, graphics);
        if (EvlFamilies.Contains(family!.Key))
            DrawRow("Evaluation Encoder (EVL)", evl ? "Yes" : "No", labelFont, valueFont, ref y, left, valueX, lineHeight, graphics);
        // Disabled fields are left off the sheet, so with EVL on only the product code is listed.
        foreach (var field in family.Fields.Where(f => IsFieldEnabled(f)))
        {
            var option = selections.GetValueOrDefault(field.Attr);
            var code = SegmentCode(field);
            // Shows for example Label  (AB), only the label when the code is empty, and -- when
            // nothing is selected.
            var value = option == null
                ? "--"
                : code.Length > 0 ? $"{option.Label}  ({code})" : option.Label;
            DrawRow(field.Title, value, labelFont, valueFont, ref y, left, valueX, lineHeight, graphics);
        }

        using var stream = new MemoryStream();
        document.Save(stream);
        return stream.ToArray();
    }

    /// Draws the picture of the selected product on the sheet, read from the web root by the
    /// path the page shows.
    private void DrawImage(PdfGraphics graphics, float x, float y, float width, float height)
    {
        // Without a picture the sheet is drawn without one.
        if (string.IsNullOrEmpty(imageSrc))
            return;
        try
        {
            // imageSrc comes from ToWebPath, which adds a leading slash; it is removed so the
            // provider gets a path relative to the web root.
            var file = WebHostEnvironment.WebRootFileProvider.GetFileInfo(imageSrc.TrimStart('/'));
            if (!file.Exists)
                return;
            using var stream = file.CreateReadStream();
            var image = new PdfBitmap(stream);
            // Fits the image into the box and keeps its proportions: 400 by 200 in 120 by 90 gives
            // min(0.3, 0.45) = 0.3 and draws at 120 by 60.
            var scale = Math.Min(width / image.Width, height / image.Height);
            graphics.DrawImage(image, x, y, image.Width * scale, image.Height * scale);
        }
        catch (Exception exception)
        {
            // A picture that cannot be read is logged as a warning, and the sheet is saved without
            // it.
            logger.Warn(exception, $"{clientId}: Ordering Code Generator could not put the product picture in the PDF.");
        }
    }

    /// <summary>
    /// Draws the label in grey and the value in bold on the same line, with a null value drawn as
    /// empty text, then moves y down one line.
    /// </summary>
    private static void DrawRow(
        string label,
        string? value,
        PdfFont labelFont,
        PdfFont valueFont,
        ref float y,
        float labelX,
        float valueX,
        float lineHeight,
        PdfGraphics graphics
    )
    {
        graphics.DrawString(label, labelFont, PdfBrushes.DimGray, new PointF(labelX, y));
        graphics.DrawString(value ?? "", valueFont, PdfBrushes.Black, new PointF(valueX, y));
        y += lineHeight;
    }

    /// <summary>
    /// Shows the message for four seconds, styled by the given toast CSS class.
    /// </summary>
    private void ShowToast(string message, string css) =>
        ToastNotification.ToastMsg = new ToastData
        {
            Content = message,
            TimeOut = 4000,
            CssClass = css,
            Icon = "e-info toast-icons",
        };

    public void Dispose()
    {
    }

    /// <summary>
    /// Calls made through IDisposable reach this explicit implementation, not the public method
    /// above.
    /// </summary>
    void IDisposable.Dispose()
    {
        EventNotification.NotifyOn_HideHomeButton(
            new PairRecord<string>()
            {
                Id = clientId,
                Data = "Ordering Code Generator",
            }
        );
        // The Return button belongs to this page only: gone when it is left.
        EventNotification.NotifyOn_HideReturnButton(
            new PairRecord<string>() { Id = clientId, Data = ReturnPage }
        );
        // Re-enables the host's print and PDF actions, so the next page does not start with them
        // disabled.
        EventNotification.NotifyOn_DisablePageActions(
            new PairRecord<bool>() { Id = clientId, Data = false }
        );
        // Without this, the shared hub would keep calling into this disposed instance.
        EventNotification.PrintParameters -= OnPrintPage;
        EventNotification.SavePageToPdf -= OnSavePageToPdf;
    }

    /// <summary>
    /// Matches the label without regard to case.
    /// </summary>
    private static Option? ToggleOption(Field field, string label) =>
        field.Options.FirstOrDefault(o => string.Equals(o.Label, label, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// A field whose only two options are labelled Enabled and Disabled is rendered as a checkbox.
    /// </summary>
    private static bool IsToggle(Field field) =>
        field.Options.Count == 2 && ToggleOption(field, ToggleOn) != null && ToggleOption(field, ToggleOff) != null;

    private IEnumerable<Family> AvailableFamilies => data?.Families ?? [];

    /// <summary>
    /// Catalog entry of the selected product code within the current family; null when none is
    /// picked or the id is not listed.
    /// </summary>
    private OdData? SelectedOd => family != null && selections.GetValueOrDefault("pa_od") is { } od ? family.Ods.GetValueOrDefault(od.Id) : null;

    /// <summary>
    /// Enables the page actions (print, PDF) only while the part number is complete, and loads the
    /// picture of the selected product whenever it changes.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The host is notified only on the first render or when completeness changes, not on every
        // render.
        var complete = IsComplete;
        if (firstRender || complete != pageActionsEnabled)
        {
            pageActionsEnabled = complete;
            EventNotification.NotifyOn_DisablePageActions(
                new PairRecord<bool>() { Id = clientId, Data = !complete }
            );
        }

        // The picture follows the selected product, looked up in the encoder data.
        var imageKey = ImageKey;
        // A null key also passes through here, and it clears the picture.
        if (imageKey == loadedImageKey)
            return;
        loadedImageKey = imageKey;
        var newImageSrc = "";
        if (imageKey != null)
        {
            try
            {
                // Any failure of the lookup means no picture is shown.
                newImageSrc = ToWebPath(await EncoderInfoClient.GetEncoderImageAsync(clientId, imageKey));
            }
            catch (Exception)
            {
                newImageSrc = "";
            }
        }
        // If the selection changed during the await, the result is stale and dropped, and the next
        // render fetches the new key. An unchanged path needs no extra render.
        if (imageKey != ImageKey || newImageSrc == imageSrc)
        {
            return;
        }
        imageSrc = newImageSrc;
        // This runs after rendering, so a re-render has to be requested; in that render the key
        // equals loadedImageKey, so the method returns early.
        StateHasChanged();
    }

    /// <summary>
    /// An unknown key leaves family null, and the markup then shows no form.
    /// </summary>
    private void SelectFamily(string? key)
    {
        family = data?.Families.FirstOrDefault(f => f.Key == key);
        // Only VLX, VLP and TELTANOR carry the EVL option: the toggle and the EVL strip of the part
        // number disappear with any other product line.
        if (family != null && !EvlFamilies.Contains(family.Key))
            evl = false;
        // Rebuilds the selections for the new family's fields.
        ResetSelections();
    }

    /// <summary>
    /// Selections are left untouched, so turning EVL off again restores the earlier choices.
    /// </summary>
    private void SetEvl(bool value)
    {
        evl = value;
        copied = false;
    }

    /// <summary>
    /// An empty id (the Select... entry) or an unknown id falls back to the field's default, which
    /// is null when the field has none.
    /// </summary>
    private void SelectOption(Field field, string? id)
    {
        var option = field.Options.FirstOrDefault(o => o.Id == id);
        // A new product code brings its own option catalog, so every other field starts over with
        // its default.
        if (field.Attr == "pa_od")
            ResetSelections();
        // Assigned after the reset above, so the new product code survives it.
        selections[field.Attr] = option ?? field.Default;

        copied = false;
        loadNote = null;
        // Every change ends with Normalize, since it can invalidate choices in other fields.
        Normalize();
    }

    /// <summary>
    /// Sets every field back to its default option and leaves the product code unselected.
    /// </summary>
    private void ResetSelections()
    {
        // With the product code null, SelectedOd is null and every other field is disabled until a
        // product code is chosen.
        selections.Clear();
        foreach (var field in family?.Fields ?? [])
        {
            selections[field.Attr] = field.Attr == "pa_od" ? null : field.Default;
        }

        copied = false;
        loadNote = null;
    }

    /// <summary>
    /// The encoder codes chosen for the other fields of the selected product, from the option
    /// catalog of the <c>-OD</c> code selected above.
    /// </summary>
    private IEnumerable<(Field Field, OptionData Data)> OtherSelections(Field field)
    {
        // Without a product code there is no option data to return.
        if (SelectedOd is not { } od)
            yield break;
        foreach (var other in family!.Fields)
        {
            // Skips the asked-about field itself, the product code and disabled fields, so their
            // options impose no rules.
            if (other == field || other.Attr == "pa_od" || !IsFieldEnabled(other))
                continue;
            if (selections.GetValueOrDefault(other.Attr) is not { } option)
                continue;
            // Options the product's catalog does not list are ignored.
            if (od.Options.TryGetValue(option.Id, out var data))
                yield return (other, data);
        }
    }

    /// <summary>
    /// A field is enabled when the selected product code allows it and no other selection disables
    /// it, or when another selection enables it. With the evaluation encoder chosen, only the
    /// product code stays enabled.
    /// </summary>
    private bool IsFieldEnabled(Field field, int depth = 0)
    {
        // The product code is always selectable.
        if (field.Attr == "pa_od")
            return true;
        // A missing product code or the EVL choice disables every other field.
        if (SelectedOd is not { } od || evl)
            return false;
        // The selections of the other enabled fields, looked at one level deep only.
        var fixedOptions = depth == 0
            ? family!.Fields.Where(f => f != field && f.Attr != "pa_od" && IsFieldEnabled(f, depth + 1))
                .Select(f => selections.GetValueOrDefault(f.Attr) is { } option
                    ? od.Options.GetValueOrDefault(option.Id) : null)
                .OfType<OptionData>().ToList()
            : [];
        // An Enable from another selection wins over the product's Allowed list and over any
        // Disable.
        if (fixedOptions.Any(o => o.Enable.Contains(field.Attr)))
            return true;
        // Otherwise the product must list the field in Allowed, and neither the product nor
        // another selection may disable it. At depth 1 fixedOptions is empty, so only this test
        // applies, which keeps the recursion to one level.
        return od.Allowed.ContainsKey(field.Attr) && !od.Disable.Contains(field.Attr)
            && !fixedOptions.Any(o => o.Disable.Contains(field.Attr));
    }

    /// <summary>
    /// The field's options that can be chosen now: those the selected product code knows and
    /// allows, not disabled by it or by another selection, and within the limit of their sum
    /// group. Options not in this list are shown greyed out.
    /// </summary>
    private List<Option> AvailableOptions(Field field)
    {
        // Product code options are limited only to those listed in the family's catalog entries.
        if (field.Attr == "pa_od")
            return field.Options.Where(o => family!.Ods.ContainsKey(o.Id)).ToList();
        if (SelectedOd is not { } od)
            return [];
        var others = OtherSelections(field).ToList();
        // Holds option ids disabled by the product and by the other current selections.
        var disabledIds = od.Disable
            .Concat(others.SelectMany(o => o.Data.Disable))
            .ToHashSet();
        // Null when the product has no Allowed list for this field; the field's options are then
        // not restricted by it.
        var allowedIds = od.Allowed.GetValueOrDefault(field.Attr);
        var options = field.Options.Where(option =>
        {
            if (!od.Options.ContainsKey(option.Id) || disabledIds.Contains(option.Id))
                return false;
            // The default option passes even when the Allowed list does not name it.
            if (allowedIds is not null && !allowedIds.Contains(option.Id) && !option.IsDefault)
                return false;
            // Options sharing a Sum value form a group whose Num total must not exceed it. With a
            // limit of 20 and another selection of 12, options of 4 and 8 stay, and 12 is removed
            // (24 > 20).
            if (option.Sum is { } limit
                && others.Select(o => this.selections[o.Field.Attr]).Where(s => s?.Sum == limit).Sum(s => s!.Num ?? 0)
                    + (option.Num ?? 0) > limit)
                return false;
            return true;
        }).ToList();

        // A negative effect of another selection removes that many options, the highest first.
        foreach (var effect in others.SelectMany(o => o.Data.Effects).Where(e => e.Attr == field.Attr && e.Effect < 0))
        {
            // An effect of -2 removes the two options with the highest Num, and an option without
            // Num counts as 0. With 4, 8 and 16, an effect of -1 removes 16.
            for (var removed = 0; removed < -effect.Effect && options.Count > 0; removed++)
                options.Remove(options.MaxBy(o => o.Num ?? 0)!);
        }
        return options;
    }

    /// <summary>
    /// A change above can leave a selected option no longer available: the field is then set back
    /// to its default if that is available, or to none. Runs until everything settles, since
    /// resetting a field narrows the lists further.
    /// </summary>
    private void Normalize()
    {
        // At most ten passes, so the loop always ends.
        for (var pass = 0; pass < 10; pass++)
        {
            var changed = false;
            foreach (var field in family!.Fields.Where(f => f.Attr != "pa_od" && IsFieldEnabled(f)))
            {
                var selected = selections.GetValueOrDefault(field.Attr);
                // A field left empty is not touched.
                if (selected == null)
                    continue;
                var available = AvailableOptions(field);
                if (available.Contains(selected))
                    continue;
                // The default is used only when it is itself still available; otherwise the field
                // becomes empty.
                var none = field.Default is { } n && available.Contains(n) ? n : null;
                if (none != selected)
                {
                    selections[field.Attr] = none;
                    changed = true;
                }
            }
            // Stops as soon as a pass changes nothing.
            if (!changed)
                break;
        }
    }

    /// <summary>
    /// Returns an empty string when there is no product code, when the field is disabled or when
    /// nothing is chosen. An option whose catalog code is empty adds nothing to the part number.
    /// </summary>
    private string SegmentCode(Field field)
    {
        if (SelectedOd is not { } od || !IsFieldEnabled(field) || selections.GetValueOrDefault(field.Attr) is not { } option)
            return "";
        return field.Attr == "pa_od" ? od.Code : od.Options.GetValueOrDefault(option.Id)?.Code ?? "";
    }

    /// <summary>
    /// A required field that is disabled never counts as missing.
    /// </summary>
    private bool IsMissing(Field field) =>
        field.Required && IsFieldEnabled(field) && selections.GetValueOrDefault(field.Attr) == null;

    /// <summary>
    /// The picture key of the selected product: its prefix and product code.
    /// </summary>
    private string? ImageKey =>
        family != null && SelectedOd is { } od ? $"{family.Prefix}-{od.Code}" : null;

    /// Normalizes a stored image path to the web root-absolute path the page body names.
    private static string ToWebPath(string? storedPath)
    {
        // For example D:\site\wwwroot\images\p.png becomes /images/p.png.
        if (string.IsNullOrWhiteSpace(storedPath))
            return "";
        var path = storedPath.Trim().Replace('\\', '/');
        var index = path.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);
        if (index >= 0)
            path = path[(index + "wwwroot/".Length)..];
        return path.StartsWith('/') ? path : "/" + path;
    }

    /// <summary>
    /// True once a product code is chosen and no enabled required field is empty.
    /// </summary>
    private bool IsComplete => family != null && SelectedOd != null && !family.Fields.Any(IsMissing);

    /// <summary>
    /// The last value reported to the host; it starts false, and the first render always reports.
    /// </summary>
    private bool pageActionsEnabled;

    /// <summary>The whole part number, as copied and saved.</summary>
    private string PartNumber
    {
        get
        {
            // With a prefix P and code 12 this gives P-12-XX-XX-EVL.
            if (evl)
                return $"{family!.Prefix}-{SelectedOd?.Code}-XX-XX-{EvlSuffix}";
            // A dash is added before each separator field unless the text already ends in one, so
            // empty segments do not double the dashes. Fields coded 12, AB, 3, empty and C, with
            // separators on all but the 3, give P-12-AB3-C.
            var partNumber = family!.Prefix;
            foreach (var @field in family.Fields)
            {
                if (@field.Separator && !partNumber.EndsWith('-'))
                    partNumber += "-";
                partNumber += SegmentCode(@field);
            }
            return partNumber.TrimEnd('-');
        }
    }

    private async Task CopyAsync()
    {
        // The button stays disabled until the number is complete; copied is set only after the
        // clipboard call returns.
        await JS.InvokeVoidAsync("navigator.clipboard.writeText", PartNumber);
        copied = true;
    }

    private async void OnPrintPage(object? sender, PairRecord<bool> value)
    {
        // Events for other clients, and those raised while the number is incomplete, are ignored.
        if (value.Id != clientId || !IsComplete)
            return;
        try
        {
            // The markup's print styles limit the printed sheet to the two cards and hide the
            // action buttons.
            await JS.InvokeVoidAsync("window.print");
        }
        catch (Exception exception)
        {
            logger.Error(exception, $"{clientId}: Ordering Code Generator failed to print.");
        }
    }

    /// <summary>
    /// Root of the catalog file; Retrieved is printed on the PDF.
    /// </summary>
    private sealed class OrderingData
    {
        public string Retrieved { get; set; } = "";
        public List<Family> Families { get; set; } = new();
    }

    /// <summary>
    /// A product line: Prefix starts the part number, Fields are in part-number order, and Ods is
    /// keyed by product code option id.
    /// </summary>
    private sealed class Family
    {
        public string Key { get; set; } = "";
        public string Title { get; set; } = "";
        public string Prefix { get; set; } = "";
        public List<Field> Fields { get; set; } = new();
        public Dictionary<string, OdData> Ods { get; set; } = new();
    }

    /// <summary>
    /// Default is the first option flagged IsDefault, or null when no option is flagged.
    /// </summary>
    private sealed class Field
    {
        public bool Separator { get; set; }
        public bool Required { get; set; }
        public Option? Default => Options.FirstOrDefault(o => o.IsDefault);
        public string Attr { get; set; } = "";
        public string Title { get; set; } = "";
        public List<Option> Options { get; set; } = new();
    }

    /// <summary>
    /// Num is counted against the limit named by Sum; options with the same Sum share that limit.
    /// </summary>
    private sealed class Option
    {
        public bool IsDefault { get; set; }
        public int? Num { get; set; }
        public int? Sum { get; set; }
        public string Id { get; set; } = "";
        public string Label { get; set; } = "";
    }

    /// <summary>
    /// Rules for one product code: Allowed maps field attributes to option ids, and Disable is
    /// checked against both field attributes and option ids.
    /// </summary>
    private sealed class OdData
    {
        public string Code { get; set; } = "";
        public Dictionary<string, List<string>> Allowed { get; set; } = new();
        public List<string> Disable { get; set; } = new();
        public Dictionary<string, OptionData> Options { get; set; } = new();
    }

    /// <summary>
    /// The option's segment code for this product, plus the fields it enables or disables and its
    /// effects on other fields.
    /// </summary>
    private sealed class OptionData
    {
        public string Code { get; set; } = "";
        public List<string> Disable { get; set; } = new();
        public List<string> Enable { get; set; } = new();
        public List<OptionEffect> Effects { get; set; } = new();
    }

    /// <summary>
    /// Only negative values are acted on; each one removes that many of the highest options from
    /// the field named by Attr.
    /// </summary>
    private sealed class OptionEffect
    {
        public int Effect { get; set; }
        public string Attr { get; set; } = "";
    }
}

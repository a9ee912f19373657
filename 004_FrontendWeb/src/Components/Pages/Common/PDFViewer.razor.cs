/*
 * Renders a PDF document inside a card, or an alert naming the missing file when the requested
 * path does not lead to an existing file. On every parameter update, OnParametersSet turns
 * DocumentPath into a physical path through TryResolveDocumentPath and File.Exists.
 * BuildRenderTree then hands the card body to RenderCardBody, which picks either the viewer or the
 * alert from documentExists. When the viewer reports the document loaded, pdfReady adds a
 * "visible" class to its wrapper. Initialization and disposal send a matching show and hide
 * home-button notification, keyed by this client's instance id.
 */
using Shared.Records;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.SfPdfViewer;

namespace Frontend.Web.Components.Pages.Common;

[RenderModeInteractiveServer]
public class PDFViewer : ComponentBase, IDisposable
{
    [Inject]
    private IWebHostEnvironment HostEnvironment { get; set; } = default!;
    [Inject]
    private Frontend.Web.Data.EventNotification EventNotification { get; set; } = default!;
    [Inject]
    private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;

    [Parameter]
    public string DocumentPath { get; set; } = string.Empty;

    [Parameter]
    public string DocumentTitle { get; set; } = string.Empty;

    private string clientID { get; set; } = string.Empty;
    /// <summary>
    /// Only these tools reach the viewer's toolbar settings, and the same list instance is handed
    /// over on every render.
    /// </summary>
    List<ToolbarItem> ToolbarItems = new List<ToolbarItem>
    {
        ToolbarItem.PageNavigationTool,
        ToolbarItem.MagnificationTool,
        ToolbarItem.SearchOption,
        ToolbarItem.PrintOption,
        ToolbarItem.DownloadOption,
        ToolbarItem.OrganizePagesTool
    };
    /// <summary>
    /// False after every parameter update until the viewer raises DocumentLoaded, and it decides
    /// whether the shell div gets the "visible" class.
    /// </summary>
    private bool pdfReady;
    private bool documentExists;
    private string resolvedDocumentPath = string.Empty;
    private string pdfErrorMessage = "PDF file was not found.";

    /// <summary>
    /// Added as raw markup after the card on every render. The shell and the error box share the
    /// 70vh height, so the card keeps its size whichever one is shown.
    /// </summary>
    private const string ViewerStyles = """
<style>
    /* Syncfusion's PDF viewer JS sets the toolbar to position:fixed; top:0,
       which pins it to the viewport top and lays it over the page title.
       Force it back into the viewer's normal flow so it stays inside the viewer. */
    .pdf-viewer-shell #toolbarContainer.e-pv-toolbar,
    .pdf-viewer-shell .e-pv-toolbar {
        position: relative !important;
        top: auto !important;
        left: auto !important;
        z-index: auto !important;
    }

    /* Give a uniform 10px gap on all sides between the card and the viewer. */
    .dallerel-card-pdf-viewer .e-card-content {
        padding: 10px !important;
    }

    /* Fixed-height, clipped box so the viewer fills it exactly and its inner
       containers can't overflow past the bottom 10px gap. The viewer is set to
       Height="100%" so it tracks this height. */
    .pdf-viewer-shell {
        height: 70vh;
        overflow: hidden;
        border-radius: 8px;
        box-sizing: border-box;
    }

    .pdf-viewer-error {
        height: 70vh;
        display: flex;
        align-items: center;
        justify-content: center;
        gap: 10px;
        color: #b42318;
        font-family: 'Montserrat', "Segoe UI", sans-serif;
        font-size: 16px;
        font-weight: 500;
        text-align: center;
    }

    /* Make the toolbar fill the full width of the viewer. */
    .pdf-viewer-shell #toolbarContainer.e-pv-toolbar,
    .pdf-viewer-shell .e-pv-toolbar {
        width: 100% !important;
        box-sizing: border-box;
    }
</style>
""";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "control-section");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "margin-left: 2%; margin-right: 2%; margin-bottom: 1vh; padding: 2px;");

        builder.OpenComponent<SfCard>(5);
        builder.AddComponentParameter(6, "CssClass", "rounded-4 dallerel-card-pdf-viewer");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardContent>(0);
            card.AddAttribute(1, "ChildContent", (RenderFragment)RenderCardBody);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(8, ViewerStyles);
    }

    private void RenderCardBody(RenderTreeBuilder builder)
    {
        if (documentExists)
        {
            // This branch uses sequence numbers 0–6 and the error branch uses 7–12, so the diff
            // treats them as different content when documentExists flips.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pdf-viewer-shell " + (pdfReady ? "visible" : ""));
            builder.OpenComponent<SfPdfViewer2>(2);
            builder.AddComponentParameter(3, "Height", "100%");
            builder.AddComponentParameter(4, "Width", "100%");
            builder.AddComponentParameter(5, "DocumentPath", resolvedDocumentPath);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(viewer =>
            {
                viewer.OpenComponent<PdfViewerEvents>(0);
                // The callback is created with this component as receiver, so Blazor re-renders
                // this component after OnPdfLoaded sets pdfReady.
                viewer.AddComponentParameter(1, "DocumentLoaded",
                    EventCallback.Factory.Create<LoadEventArgs>(this, OnPdfLoaded));
                viewer.CloseComponent();

                viewer.OpenComponent<PdfViewerToolbarSettings>(2);
                viewer.AddComponentParameter(3, "ToolbarItems", ToolbarItems);
                viewer.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "pdf-viewer-error");
        builder.AddAttribute(9, "role", "alert");
        builder.AddMarkupContent(10, "<i class=\"bi bi-exclamation-circle\" aria-hidden=\"true\"></i>\n                        ");
        builder.OpenElement(11, "span");
        builder.AddContent(12, pdfErrorMessage);
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // Reset here so a newly set path is not marked visible before its own load event arrives.
        pdfReady = false;
        // TryResolveDocumentPath can return true for a fallback path it never checked, so
        // File.Exists is the real existence test. Short-circuiting skips File.Exists when nothing
        // resolved.
        documentExists = TryResolveDocumentPath(DocumentPath, out var resolvedPath) && File.Exists(resolvedPath);
        resolvedDocumentPath = documentExists ? resolvedPath : string.Empty;

        if (!documentExists)
        {
            // For example, "docs\manual.pdf" becomes "docs/manual.pdf", then "manual.pdf", giving
            // "PDF file 'manual.pdf' was not found.". A blank path falls back to the generic
            // message.
            var requestedFile = Path.GetFileName(DocumentPath.Replace('\\', '/'));
            pdfErrorMessage = string.IsNullOrWhiteSpace(requestedFile)
                ? "PDF file was not found."
                : $"PDF file '{requestedFile}' was not found.";
        }
    }

    private bool TryResolveDocumentPath(string documentPath, out string physicalPath)
    {
        // Only meaningful when the method returns true; the caller never reads it after a false
        // result.
        physicalPath = null!;

        if (string.IsNullOrWhiteSpace(documentPath))
            return false;

        var normalizedPath = documentPath.Trim().Replace('\\', '/');

        // Whether a path counts as rooted follows Path.IsPathRooted on the host OS. Rooted paths
        // are used unchanged, and the web root is not consulted.
        if (Path.IsPathRooted(normalizedPath))
        {
            physicalPath = normalizedPath;
            return true;
        }

        // For example, "/wwwroot/docs/a.pdf" becomes "wwwroot/docs/a.pdf" and then "docs/a.pdf",
        // which is relative to the web root.
        normalizedPath = normalizedPath.TrimStart('/');
        if (normalizedPath.StartsWith("wwwroot/", StringComparison.OrdinalIgnoreCase))
            normalizedPath = normalizedPath["wwwroot/".Length..];

        // The file provider's answer is taken only when it reports an existing file that has a
        // physical path on disk.
        var fileInfo = HostEnvironment.WebRootFileProvider.GetFileInfo(normalizedPath);
        if (fileInfo.Exists && !string.IsNullOrEmpty(fileInfo.PhysicalPath))
        {
            physicalPath = fileInfo.PhysicalPath;
            return true;
        }

        // When WebRootPath is null, the web root is assumed to be a wwwroot folder under the
        // content root.
        var fallbackRoot = HostEnvironment.WebRootPath
            ?? Path.Combine(HostEnvironment.ContentRootPath, "wwwroot");

        // Returns true without checking that the file exists; OnParametersSet does that check.
        physicalPath = Path.Combine(fallbackRoot, normalizedPath.Replace('/', Path.DirectorySeparatorChar));
        return true;
    }

    protected override async Task OnInitializedAsync()
    {
        // clientID has to be known before the notification because it is the Id that Dispose later
        // sends back with the hide notification.
        var id = await ClientIdentityProvider.GetAsync();
        clientID = id.InstanceId;

        // Show Home button
        EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>()
        {
            Id = clientID,
            Data = "PDFViewer",
        });
    }

    private void OnPdfLoaded()
    {
        pdfReady = true;
    }

    public void Dispose()
    {
        // Sends the same Id and Data as the show notification in OnInitializedAsync, so the pair
        // matches for this client.
        EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>()
        {
            Id = clientID,
            Data = "PDFViewer",
        });
    }
}

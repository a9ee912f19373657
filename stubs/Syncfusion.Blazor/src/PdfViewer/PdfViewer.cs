// Stand-in: Syncfusion.Blazor.SfPdfViewer (replaces the vendor's PDF viewer): SfPdfViewer2,
// PdfViewerToolbarSettings, PdfViewerEvents, ToolbarItem and LoadEventArgs. Shows the document in
// the browser's own PDF viewer: a file on the server is streamed to pdfviewer.js, which shows it
// through a blob URL in an iframe; a URL is shown as it is. DocumentLoaded is raised afterwards.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.SfPdfViewer
{
    public enum ToolbarItem
    {
        OpenOption,
        PageNavigationTool,
        MagnificationTool,
        PanTool,
        SelectionTool,
        SearchOption,
        PrintOption,
        DownloadOption,
        UndoRedoTool,
        AnnotationEditTool,
        FormDesignerEditTool,
        CommentTool,
        SubmitForm,
        OrganizePagesTool,
    }

    public class LoadEventArgs
    {
        public string DocumentName { get; set; }
    }

    public partial class PdfViewerToolbarSettings : ComponentBase
    {
        [CascadingParameter]
        internal SfPdfViewer2 Viewer { get; set; }

        /// <summary>
        /// ToolbarItems and ShowTooltip are stored but never read in this stub, which draws no
        /// toolbar of its own, unlike Syncfusion's viewer, which builds its toolbar from these
        /// items.
        /// </summary>
        [Parameter]
        public List<ToolbarItem> ToolbarItems { get; set; }

        [Parameter]
        public bool ShowTooltip { get; set; } = true;
    }

    public partial class PdfViewerEvents : ComponentBase
    {
        [CascadingParameter]
        internal SfPdfViewer2 Viewer { get; set; }

        [Parameter]
        public EventCallback<LoadEventArgs> DocumentLoaded { get; set; }

        protected override void OnParametersSet()
        {
            if (Viewer != null)
            {
                Viewer.Events = this;
            }
        }
    }

    public partial class SfPdfViewer2 : SfBaseComponent
    {
        private ElementReference frame;
        private string shownPath;

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string DocumentPath { get; set; }

        [Parameter]
        public string Height { get; set; } = "100%";

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal PdfViewerEvents Events { get; set; }

        /// <summary>Shows another document.</summary>
        public async Task LoadAsync(string documentPath, string password = null)
        {
            // The password argument is ignored in this stub, whereas Syncfusion's viewer uses it
            // to open a password-protected document.
            DocumentPath = documentPath;
            await ShowAsync().ConfigureAwait(true);
        }

        internal override Task OnAfterScriptRendered() => ShowAsync();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (!firstRender && DocumentPath != shownPath)
            {
                await ShowAsync().ConfigureAwait(true);
            }
        }

        private async Task ShowAsync()
        {
            shownPath = DocumentPath;
            if (string.IsNullOrWhiteSpace(DocumentPath))
            {
                return;
            }
            string path = DocumentPath.Trim();
            bool isUrl = path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith("data:", StringComparison.OrdinalIgnoreCase) || path.StartsWith('/') && !File.Exists(path);
            if (isUrl)
            {
                await InvokeMethod("sfBlazor.PdfViewer.showUrl", frame, path).ConfigureAwait(true);
            }
            else if (File.Exists(path))
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                using var streamReference = new DotNetStreamReference(stream, leaveOpen: false);
                await InvokeMethod("sfBlazor.PdfViewer.showStream", frame, streamReference).ConfigureAwait(true);
            }
            else
            {
                return;
            }
            if (Events != null)
            {
                // DocumentLoaded fires here as soon as the stream or URL has been handed to the
                // script, not after the document has been loaded and parsed as in Syncfusion's
                // viewer.
                await SfBaseUtils.InvokeEvent(Events.DocumentLoaded, new LoadEventArgs { DocumentName = Path.GetFileName(path) }).ConfigureAwait(true);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfPdfViewer2>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", ID);
            builder.AddAttribute(6, "class", "e-control e-pdfviewer e-lib");
            builder.AddAttribute(7, "style", "width:" + (WidgetHelpers.Length(Width) ?? "100%") + ";height:" + (WidgetHelpers.Length(Height) ?? "100%"));
            builder.OpenElement(8, "iframe");
            builder.AddAttribute(9, "class", "e-pv-viewer-container");
            builder.AddAttribute(10, "title", string.IsNullOrEmpty(DocumentPath) ? "PDF document" : Path.GetFileName(DocumentPath));
            builder.AddAttribute(11, "style", "width:100%;height:100%;border:none");
            builder.AddElementReferenceCapture(12, reference => frame = reference);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

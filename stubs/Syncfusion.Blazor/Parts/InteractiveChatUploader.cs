// Stand-in: Syncfusion.Blazor.Inputs uploader (replaces the vendor's SfUploader), written from the
// members 003 (the AI assist view's attachments) calls: SfUploader, UploaderAsyncSettings,
// UploaderEvents, FileInfo, SaveFormat and the selection, upload and removal event arguments. The
// uploader is a file input: chosen files raise FileSelected and ValueChange; with a SaveUrl each
// is posted (multipart, under the uploader's name) after BeforeUpload, reporting Progressing and
// then Success or OnFailure (a file over MaxFileSize is not posted: it fails with the localized
// "Uploader_InvalidMaxFileSize" status it was chosen with); RemoveAsync raises OnRemove and, with a RemoveUrl, posts the file
// name there. Partial, so other parts' helpers may add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>How an uploaded file is sent.</summary>
    public enum SaveFormat
    {
        Binary,
        Base64,
    }

    /// <summary>One file known to the uploader.</summary>
    public class FileInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public double Size { get; set; }

        /// <summary>The upload state as readable text.</summary>
        public string Status { get; set; }

        public string MimeContentType { get; set; }

        /// <summary>A URL the file can be shown from (set by the application, e.g. a data URL).</summary>
        public string FileSource { get; set; }
    }

    /// <summary>A chosen file, as ValueChange reports it.</summary>
    public class UploadFileItem
    {
        public FileInfo FileInfo { get; set; }
    }

    public class SelectedEventArgs
    {
        public List<FileInfo> FilesData { get; set; }

        public bool Cancel { get; set; }
    }

    public class UploadChangeEventArgs
    {
        public List<UploadFileItem> Files { get; set; }
    }

    public class BeforeUploadEventArgs
    {
        public List<FileInfo> FilesData { get; set; }

        public List<object> CustomFormData { get; set; }

        public List<object> CurrentRequest { get; set; }

        public bool WithCredentials { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Raised before one file is sent.</summary>
    public class UploadingEventArgs
    {
        public FileInfo FileData { get; set; }

        public List<object> CustomFormData { get; set; }

        public List<object> CurrentRequest { get; set; }

        public bool Cancel { get; set; }
    }

    public class ProgressEventArgs
    {
        public FileInfo File { get; set; }

        public double Loaded { get; set; }

        public double Total { get; set; }
    }

    public class SuccessEventArgs
    {
        public FileInfo File { get; set; }

        /// <summary>upload or remove.</summary>
        public string Operation { get; set; }

        public string StatusText { get; set; }
    }

    public class FailureEventArgs
    {
        public FileInfo File { get; set; }

        public string Operation { get; set; }

        public string StatusText { get; set; }
    }

    public class RemovingEventArgs
    {
        public List<FileInfo> FilesData { get; set; }

        public List<object> CustomFormData { get; set; }

        public List<object> CurrentRequest { get; set; }

        public bool PostRawFile { get; set; } = true;

        public bool Cancel { get; set; }
    }

    public partial class UploaderAsyncSettings : ComponentBase
    {
        [CascadingParameter]
        internal SfUploader Parent { get; set; }

        [Parameter]
        public string SaveUrl { get; set; }

        [Parameter]
        public string RemoveUrl { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                Parent.AsyncSettings = this;
            }
        }
    }

    public partial class UploaderEvents : ComponentBase
    {
        [CascadingParameter]
        internal SfUploader Parent { get; set; }

        [Parameter]
        public EventCallback<SelectedEventArgs> FileSelected { get; set; }

        [Parameter]
        public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }

        [Parameter]
        public EventCallback<BeforeUploadEventArgs> BeforeUpload { get; set; }

        [Parameter]
        public EventCallback<ProgressEventArgs> Progressing { get; set; }

        [Parameter]
        public EventCallback<SuccessEventArgs> Success { get; set; }

        [Parameter]
        public EventCallback<FailureEventArgs> OnFailure { get; set; }

        [Parameter]
        public EventCallback<RemovingEventArgs> OnRemove { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }
    }

    public partial class SfUploader : SfBaseComponent
    {
        private static readonly HttpClient Http = new HttpClient();

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private ISyncfusionStringLocalizer Localizer { get; set; }

        [Parameter]
        public string ID { get; set; }

        /// <summary>The form field name each file is posted under.</summary>
        [Parameter]
        public string Name { get; set; } = "UploadFiles";

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string AllowedExtensions { get; set; }

        [Parameter]
        public double MaxFileSize { get; set; } = 30000000;

        [Parameter]
        public bool AllowMultiple { get; set; } = true;

        /// <summary>
        /// ShowProgressBar is never read, and no file list or progress bar is drawn; Syncfusion's
        /// uploader lists the chosen files with their progress.
        /// </summary>
        [Parameter]
        public bool ShowProgressBar { get; set; } = true;

        /// <summary>Where files may be dropped; the stand-in takes files from its picker only.</summary>
        [Parameter]
        public string DropArea { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal UploaderAsyncSettings AsyncSettings { get; set; }

        internal UploaderEvents Events { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-upload", "e-control-wrapper", CssClass));
            builder.OpenComponent<CascadingValue<SfUploader>>(2);
            builder.AddAttribute(3, "Value", this);
            builder.AddAttribute(4, "IsFixed", true);
            builder.AddAttribute(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenComponent<InputFile>(6);
            var attributes = new Dictionary<string, object> { ["id"] = ID, ["class"] = "e-uploader" };
            if (AllowMultiple)
            {
                attributes["multiple"] = true;
            }
            // The extensions only narrow the browser's picker; chosen files are not checked
            // against them, unlike Syncfusion's uploader, which marks a file of another type as
            // not allowed.
            if (!string.IsNullOrEmpty(AllowedExtensions))
            {
                attributes["accept"] = AllowedExtensions;
            }
            builder.AddAttribute(7, "AdditionalAttributes", attributes);
            builder.AddAttribute(8, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFilesChosen));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private async Task OnFilesChosen(InputFileChangeEventArgs args)
        {
            var chosen = new List<(FileInfo Info, IBrowserFile File)>();
            // More files than this count makes GetMultipleFiles throw InvalidOperationException.
            // Without AllowMultiple the input also lacks the multiple attribute, so only one file
            // can be chosen.
            foreach (IBrowserFile file in args.GetMultipleFiles(AllowMultiple ? 100 : 1))
            {
                chosen.Add((new FileInfo
                {
                    Id = SfBaseUtils.GenerateID("file"),
                    Name = file.Name,
                    Size = file.Size,
                    MimeContentType = file.ContentType,
                    Status = file.Size > MaxFileSize ? Localizer.GetText("Uploader_InvalidMaxFileSize") : "Ready to upload",
                }, file));
            }
            var selected = new SelectedEventArgs { FilesData = chosen.Select(c => c.Info).ToList() };
            await SfBaseUtils.InvokeEvent(Events?.FileSelected ?? default, selected).ConfigureAwait(true);
            if (selected.Cancel)
            {
                return;
            }
            await SfBaseUtils.InvokeEvent(Events?.ValueChange ?? default, new UploadChangeEventArgs { Files = chosen.Select(c => new UploadFileItem { FileInfo = c.Info }).ToList() }).ConfigureAwait(true);
            if (string.IsNullOrEmpty(AsyncSettings?.SaveUrl))
            {
                return;
            }
            // CustomFormData and WithCredentials are never read after the event, so nothing a
            // handler adds reaches the request, unlike Syncfusion's uploader, which sends the
            // extra form data.
            var before = new BeforeUploadEventArgs { FilesData = selected.FilesData, CustomFormData = new List<object>(), CurrentRequest = new List<object>() };
            await SfBaseUtils.InvokeEvent(Events?.BeforeUpload ?? default, before).ConfigureAwait(true);
            if (before.Cancel)
            {
                return;
            }
            foreach (var (info, file) in chosen)
            {
                if (info.Size > MaxFileSize)
                {
                    await SfBaseUtils.InvokeEvent(Events?.OnFailure ?? default, new FailureEventArgs { File = info, Operation = "upload", StatusText = info.Status }).ConfigureAwait(true);
                    continue;
                }
                await UploadAsync(info, file).ConfigureAwait(true);
            }
        }

        private async Task UploadAsync(FileInfo info, IBrowserFile file)
        {
            try
            {
                using var content = new MultipartFormDataContent();
                using var stream = file.OpenReadStream((long)MaxFileSize);
                var part = new StreamContent(stream);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(string.IsNullOrEmpty(info.MimeContentType) ? "application/octet-stream" : info.MimeContentType);
                content.Add(part, Name, info.Name);
                using HttpResponseMessage response = await Http.PostAsync(Navigation.ToAbsoluteUri(AsyncSettings.SaveUrl), content).ConfigureAwait(true);
                // Progressing is raised once, after the whole post has answered, with Loaded equal
                // to the size, rather than as the bytes are sent.
                await SfBaseUtils.InvokeEvent(Events?.Progressing ?? default, new ProgressEventArgs { File = info, Loaded = info.Size, Total = info.Size > 0 ? info.Size : 1 }).ConfigureAwait(true);
                if (response.IsSuccessStatusCode)
                {
                    // The success and failure texts are fixed English here, while Syncfusion's
                    // uploader takes them from its localized strings.
                    info.Status = "File uploaded successfully";
                    await SfBaseUtils.InvokeEvent(Events?.Success ?? default, new SuccessEventArgs { File = info, Operation = "upload", StatusText = info.Status }).ConfigureAwait(true);
                    return;
                }
                info.Status = "File failed to upload";
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is InvalidOperationException || ex is TaskCanceledException)
            {
                info.Status = "File failed to upload";
            }
            await SfBaseUtils.InvokeEvent(Events?.OnFailure ?? default, new FailureEventArgs { File = info, Operation = "upload", StatusText = info.Status }).ConfigureAwait(true);
        }

        /// <summary>Removes the files: OnRemove may cancel; with a RemoveUrl each name is posted there.</summary>
        public async Task RemoveAsync(FileInfo[] fileData = null, bool customFormData = false, bool postRawFile = true)
        {
            // A null fileData removes nothing here, whereas Syncfusion's RemoveAsync removes every
            // file.
            var args = new RemovingEventArgs { FilesData = (fileData ?? Array.Empty<FileInfo>()).ToList(), CustomFormData = new List<object>(), CurrentRequest = new List<object>(), PostRawFile = postRawFile };
            await SfBaseUtils.InvokeEvent(Events?.OnRemove ?? default, args).ConfigureAwait(true);
            if (args.Cancel || string.IsNullOrEmpty(AsyncSettings?.RemoveUrl))
            {
                return;
            }
            foreach (FileInfo file in args.FilesData)
            {
                try
                {
                    // Only the name is posted, whatever postRawFile and customFormData say, and no
                    // Success or OnFailure follows a removal; errors are dropped.
                    using var content = new MultipartFormDataContent { { new StringContent(file.Name ?? string.Empty), Name } };
                    using HttpResponseMessage response = await Http.PostAsync(Navigation.ToAbsoluteUri(AsyncSettings.RemoveUrl), content).ConfigureAwait(true);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                }
            }
        }
    }
}

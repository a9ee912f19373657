// Stand-in: the DataVizCommon drawing options and the SVG print/export helper that the sankey
// diagram (013) uses, written from its callers. Options are plain holders of SVG attribute values;
// SvgPrintExport prints or exports an SVG element through wwwroot/scripts/svgexport.js and raises
// the component's ExportCompleted event; the browser sends back a blob: URL of the file, and the
// file itself only when its base64 content is asked for (as a stream, past the message limit).
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DataVizCommon
{
    public partial class TextOptions
    {
        public string Id { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public string X { get; set; } = "0";
        public string Y { get; set; } = "0";
        public string Fill { get; set; } = string.Empty;
        public string FontSize { get; set; } = string.Empty;
        public string FontFamily { get; set; } = string.Empty;
        public string FontStyle { get; set; } = string.Empty;
        public string FontWeight { get; set; } = string.Empty;
        public string TextAnchor { get; set; } = string.Empty;
        public string DominantBaseline { get; set; } = string.Empty;
        public string Transform { get; set; } = string.Empty;
        public string AccessibilityText { get; set; } = string.Empty;
    }

    public partial class PathOptions
    {
        public string Id { get; set; } = string.Empty;
        public string Direction { get; set; } = string.Empty;
        public string Fill { get; set; } = string.Empty;
        public string Stroke { get; set; } = string.Empty;
        public double StrokeWidth { get; set; }
        public string StrokeDashArray { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
        public string Visibility { get; set; } = string.Empty;
        public string ClipPath { get; set; } = string.Empty;
        public string AccessibilityText { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
    }

    public partial class RectOptions
    {
        public string Id { get; set; } = string.Empty;
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string Fill { get; set; } = string.Empty;
        public string Stroke { get; set; } = string.Empty;
        public double StrokeWidth { get; set; }
        public double Opacity { get; set; } = 1;
        public string Transform { get; set; } = string.Empty;
        public string AriaHidden { get; set; } = string.Empty;
        public string DashArray { get; set; } = string.Empty;
        public string TabIndex { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string AccessibilityText { get; set; } = string.Empty;
    }

    public class CircleOptions
    {
        public string Id { get; set; } = string.Empty;
        public string Cx { get; set; } = "0";
        public string Cy { get; set; } = "0";
        public string R { get; set; } = "0";
        public string Fill { get; set; } = string.Empty;
        public string Stroke { get; set; } = string.Empty;
        public double StrokeWidth { get; set; }
        public double Opacity { get; set; } = 1;
    }

    /// <summary>
    /// Prints an SVG element, or exports it as PNG, JPEG, SVG or PDF, in the browser.
    /// </summary>
    public class SvgPrintExport
    {
        private readonly IJSRuntime _jsRuntime;

        public SvgPrintExport(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public Task Print(ElementReference element)
        {
            return SfBaseUtils.InvokeMethod(_jsRuntime, "sfBlazor.SvgExport.print", element);
        }

        /// <summary>
        /// Exports the SVG with the given id; returns a blob: URL of the file, which the browser
        /// also downloads when <paramref name="allowDownload"/> is set (a file name without an
        /// extension gets the type's).
        /// </summary>
        public Task<string> Export(Enum type, string fileName, string svgId, Enum orientation = null, bool allowDownload = true)
        {
            string landscape = orientation?.ToString() == "Landscape" ? "landscape" : "portrait";
            return SfBaseUtils.InvokeMethod<string>(_jsRuntime, "sfBlazor.SvgExport.export", type.ToString(), fileName, svgId, landscape, allowDownload);
        }

        /// <summary>
        /// Raises the component's ExportCompleted event with the exported file's blob: URL, or
        /// with its base64 content, which is read from the browser first.
        /// </summary>
        public static async Task TriggerOnExportCompleted(object component, string blobUrl, bool isBase64)
        {
            var property = component?.GetType().GetProperty("ExportCompleted", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (property?.GetValue(component) is not Delegate handler)
            {
                return;
            }
            Type argsType = handler.GetType().GetGenericArguments().FirstOrDefault();
            object args = argsType == null ? null : Activator.CreateInstance(argsType);
            string value = isBase64 && component is SfBaseComponent owner ? await ReadBase64(owner.JSRuntime, blobUrl) : blobUrl;
            argsType?.GetProperty(isBase64 ? "Base64" : "BlobUrl")?.SetValue(args, value);
            handler.DynamicInvoke(args);
        }

        /// <summary>
        /// The base64 content of an exported file, read from its blob: URL as a stream (not held to
        /// the circuit's message size).
        /// </summary>
        internal static async Task<string> ReadBase64(IJSRuntime jsRuntime, string blobUrl)
        {
            if (string.IsNullOrEmpty(blobUrl))
            {
                return blobUrl;
            }
            await using IJSStreamReference file = await jsRuntime.InvokeAsync<IJSStreamReference>("sfBlazor.SvgExport.bytes", blobUrl);
            await using Stream stream = await file.OpenReadStreamAsync(100_000_000);
            using MemoryStream bytes = new MemoryStream();
            await stream.CopyToAsync(bytes);
            return Convert.ToBase64String(bytes.ToArray());
        }
    }
}

// Stand-in: Syncfusion.Blazor.LicenseContext and LicenseContextProvider (replace the vendor's
// licence notice component). The provider asks the licensing stand-in, which always refuses, and
// shows a plain unlicensed notice where the component placed it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Licensing;

namespace Syncfusion.Blazor
{
    /// <summary>What a component tells the licence check about itself.</summary>
    public class LicenseContext
    {
        public Platform[] PrimaryPlatform { get; set; }
    }

    public class LicenseContextProvider : ComponentBase
    {
        [Parameter]
        public LicenseContext Context { get; set; }

        private bool isLicensed;

        private string message;

        protected override void OnParametersSet()
        {
            Platform platform = Context?.PrimaryPlatform?.Length > 0 ? Context.PrimaryPlatform[0] : Platform.Blazor;
            isLicensed = SyncfusionLicenseProvider.ValidateLicense(platform, out message);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (isLicensed)
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-license-notice");
            builder.AddAttribute(2, "role", "note");
            builder.AddAttribute(3, "style", "font:12px sans-serif;color:#7a4b00;background:#fff4d6;border:1px solid #e0c47a;padding:2px 6px;margin:2px 0;");
            builder.AddContent(4, message);
            builder.CloseElement();
        }
    }
}

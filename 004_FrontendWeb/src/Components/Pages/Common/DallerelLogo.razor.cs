  /*
   * Shows the logo at a fixed 100 by 30 pixel size, centered in a div capped at 30px height, and
   * places a TabTitle component before it. Although it derives from ImageBase, it overrides
   * rendering and draws a nested ImageBase with fixed parameters, so its own inherited image
   * parameters have no effect on the output.
   */
  using Frontend.Web.Data;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;
  using Microsoft.AspNetCore.Components.Web;

  namespace Frontend.Web.Components.Pages.Common
  {
    [DallerelLogo.InteractiveServerRenderModeAttribute]
    public class DallerelLogo : ImageBase
    {
      [Inject]
      private UIApparence UIApparence { get; set; }

      /// <inheritdoc/>
      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "margin-Top: 0.05vh; max-width: inherit-2; max-height: 30px;");
        builder.AddAttribute(4, "align", "center");
        // The nested ImageBase gets its own parameters and converts them during its own
        // initialization, so it renders width="100" and height="30".
        builder.OpenComponent<ImageBase>(5);
        builder.AddComponentParameter(6, "imageName", "images/DallerelLogo.png");
        builder.AddComponentParameter(7, "imageWidth", 100);
        builder.AddComponentParameter(8, "imageHeight", 30);
        builder.CloseComponent();
        builder.CloseElement();
      }

      /// <summary>
      /// Gives the logo component the interactive server render mode.
      /// </summary>
      private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
      {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
      }
    }
  }

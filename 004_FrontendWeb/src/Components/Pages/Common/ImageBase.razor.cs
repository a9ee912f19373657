  /*
   * Renders a single img element from the imageName, imageWidth and imageHeight parameters. The
   * width and height are turned into strings once, during initialization. A style block emitted
   * with it makes the page body background transparent.
   */
  namespace Frontend.Web.Components.Pages.Common;
  using System.Threading.Tasks;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;

  public class ImageBase : ComponentBase
  {
    #region Properties

    private const string StyleMarkup = """
      <style>
          body {
              background-color: transparent;
          }
      </style>
      """;

    [Parameter]
    public string imageName { get; set; } = "";

    /// <summary>
    /// Defaults to -1 when the parent does not set it. The value is written into the attribute
    /// unchanged.
    /// </summary>
    [Parameter]
    public int imageWidth { get; set; } = -1;

    [Parameter]
    public int imageHeight { get; set; } = -1;


    /// <summary>
    /// Hold "0" until OnInitializedAsync copies the parameters into them, and reflect only the
    /// parameter values present at that time.
    /// </summary>
    private string imageWidthStr = "0";
    private string imageHeightStr = "0";

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "div");
      builder.OpenElement(1, "img");
      builder.AddAttribute(2, "src", imageName);
      builder.AddAttribute(3, "alt");
      builder.AddAttribute(4, "width", imageWidthStr);
      builder.AddAttribute(5, "height", imageHeightStr);
      builder.CloseElement();
      builder.CloseElement();

      // Emitted with every instance and applies to the whole page body, not only to this image.
      builder.AddMarkupContent(7, StyleMarkup);
    }

    #endregion
    
    #region OnInitialized
    protected override async Task OnInitializedAsync()
    {
      // For example, imageWidth 100 renders width="100". An unset width renders width="-1".
      imageWidthStr = imageWidth.ToString();
      imageHeightStr = imageHeight.ToString();
    }

    #endregion
  }

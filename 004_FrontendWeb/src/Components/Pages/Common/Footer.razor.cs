  using System.Threading.Tasks;
  using Frontend.Web.Clients;
  using Frontend.Web.Data;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;
  using Microsoft.AspNetCore.Components.Routing;
  using Microsoft.AspNetCore.Components.Web;
  using NLog;
  using NLog.Web;
  using MethodBase = System.Reflection.MethodBase;

  namespace Frontend.Web.Components.Pages.Common;

  /// <summary>
  /// Reachable at /footer and always rendered in interactive server mode through the nested
  /// attribute.
  /// </summary>
  [Route("/footer")]
  [Footer.InteractiveServerRenderModeAttribute]
  public class Footer : ComponentBase
  {
    #region Private Members

    /// <summary>
    /// footerMain is fixed to the bottom of the viewport and shifted 200px from the left. The two
    /// columns are spaced by viewport-relative left padding, so their positions scale with the
    /// window width.
    /// </summary>
    private const string StyleMarkup = """
      <style>

          #footerMain {
              position:fixed;
              bottom: 0;
              left: 200px;
              margin-bottom: 10px;
          }

          #footerRow {
              font-weight: normal;
          }

          #footerColumn1 {
              padding-left: 28vw;
          }

          #footerColumn2 {
              padding-left: 22.5vw;
          }

      </style>
      """;

    /// <summary>
    /// A class logger, used only for the debug entry written at initialization.
    /// </summary>
    private readonly Logger logger = LogManager.GetCurrentClassLogger();

    [Inject]
    private UIApparence UIApparence { get; set; }

    [Inject]
    private GeneralClient GeneralClient { get; set; }

    #endregion

    #region Protected Members

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "id", "footerMain");
      builder.OpenElement(2, "table");
      builder.AddAttribute(3, "align", "center");
      builder.OpenElement(4, "tr");
      builder.AddAttribute(5, "id", "footerRow");

      builder.OpenElement(6, "td");
      builder.AddAttribute(7, "id", "footerColumn1");
      builder.AddAttribute(8, "align", "left");
      builder.OpenElement(9, "label");
      builder.AddMarkupContent(10, "Copyright © 2025 ");
      builder.OpenElement(11, "span");
      // NavLink is given "_blank" as target, so the company link opens in a new browsing context.
      // Its text is passed as a ChildContent render fragment.
      builder.OpenComponent<NavLink>(12);
      builder.AddComponentParameter(13, "href", "http://www.company.example/");
      builder.AddComponentParameter(14, "target", "_blank");
      builder.AddComponentParameter(15, "CssClass", "e-link");
      builder.AddAttribute(16, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(17, "Example Devices Ltd.")));
      builder.CloseComponent();
      builder.CloseElement();
      builder.AddContent(18, " All Rights Reserved.");
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(20, "td");
      builder.AddAttribute(21, "id", "footerColumn2");
      builder.OpenElement(22, "label");
      builder.AddAttribute(23, "align", "right");
      builder.AddAttribute(24, "class", "float-right");
      builder.AddContent(25, "Version: ");
      builder.OpenElement(26, "span");
      builder.AddAttribute(27, "style", "border: 1px solid darkgrey; padding-left:3px; padding-right:3px;");
      // Read on every render, with no caching in this component.
      builder.AddContent(28, AppVersion.ApplicationVersion);
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.AddMarkupContent(30, StyleMarkup);
    }

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
      // Logs at Debug level the name returned by GetCurrentMethod.
      this.logger.Debug(MethodBase.GetCurrentMethod()?.Name);
    }


    #endregion

    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
      public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
  }

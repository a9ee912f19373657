  /*
   * Serves the /updateconnection page, which lays out the connect controls and the connection
   * progress list as two cards side by side. ShowAsWelcome chooses between two layouts: a
   * full-viewport welcome overlay with a logo and title, or a standard layout that flows inside
   * its container. On initialization the page fetches this client's instance id. In standard mode
   * it sends a show-home-button notification tagged with that id and the page name. On disposal it
   * always sends the matching hide notification, whatever the mode, so anything that listens for
   * both can pair them by id and name.
   */
  using System;
  using System.Threading.Tasks;
  using Frontend.Web.Clients;
  using Frontend.Web.Components.Pages.Common;
  using Frontend.Web.Data;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;
  using Microsoft.AspNetCore.Components.Web;
  using Shared.Records;

  namespace Frontend.Web.Components.Pages.Connection
  {
    /// <summary>
    /// Reachable by URL and always rendered in interactive server mode through the nested attribute
    /// at the end of the class.
    /// </summary>
    [Route("/updateconnection")]
    [UpdateConnection.InteractiveServerRenderModeAttribute]
    public class UpdateConnection : ComponentBase, IDisposable
    {
      #region Private Members

      /// <summary>
      /// By itself, connection-page covers the whole viewport as a fixed overlay. Adding
      /// connection-page-standard overrides this to relative positioning at full container size.
      /// The inner grid reserves an auto-height header row above the card rows.
      /// </summary>
      private const string StyleMarkup = """
        <style>

            .connection-page {
                position: fixed;
                inset: 0;
                padding: 0.1vh 2.5vw;
                background-color: #262262;
                color: white;
                font-family: 'Montserrat';
                display: flex;
                align-items: center;
                justify-content: center;
                z-index: 1;
                overflow: hidden;
                box-sizing: border-box;
                pointer-events: auto;
            }

            .connection-page-standard {
                background-color: #F2F2F8;
                /* When embedded as a sub page, flow inside the container instead of
                   overlaying the whole viewport (which hides the container title). */
                position: relative;
                inset: auto;
                z-index: auto;
                height: 100%;
                width: 100%;
            }

            .connection-page,
            .connection-page * {
                font-family: 'Montserrat';
            }

            .connection-page-inner {
                flex: 0 1 1400px;
                max-width: 1400px;
                height: 100%;
                display: grid;
                grid-template-rows: auto minmax(0, 1.6fr) minmax(0, 1fr);
                gap: 4.5vh;
                min-height: 0;
                box-sizing: border-box;
            }

            .connection-page-header {
                display: flex;
                flex-direction: column;
                align-items: center;
                justify-content: center;
                gap: 3vh;
                margin-top: 8vh;
            }

            .connection-page-logo {
                position: absolute;
                top: 2vw;
                left: 1vw;
                width: 13vw;
                max-width: 240px;
                height: 9vh;
                object-fit: contain;
            }

            .connection-welcome-title {
                text-align: center;
                font-size: 28px;
                font-weight: 700;
                color: #ffffff;
                margin: 0;
                line-height: 1.2;
            }

            .connection-top-row {
                display: flex;
                justify-content: center;
                align-items: stretch;
                gap: 2vw;
                min-height: 0;
                height: 100%;
            }

            .connection-card-connect {
                flex: 0 0 auto;
            }

            .connection-card-stepper {
                flex: 0 0 auto;
                width: 18vw;
            }

            .connection-bottom-row {
                display: grid;
                grid-template-columns: 1fr 1fr 1fr;
                gap: 2vw;
                align-items: stretch;
                min-height: 0;
                height: 100%;
            }

            .connection-card {
                background-color: white;
                color: #1a1a1a;
                border-radius: 12px;
                box-shadow: 0 4px 12px rgba(0, 0, 0, 0.25);
                padding: 1.5vh 1vw;
                display: flex;
                flex-direction: column;
                height: 100%;
                min-height: 0;
                min-width: 0;
                overflow: hidden;
                box-sizing: border-box;
            }

            .connection-card-connect {
                min-height: 0;
            }

            .connection-card-stepper {
                min-height: 0;
                justify-content: flex-start;
                align-items: stretch;
            }

            .connection-card-placeholder {
                align-items: center;
                justify-content: center;
                padding: 1.5vh 1vw;
            }

            .connection-placeholder-x {
                height: 80%;
                aspect-ratio: 1 / 1;
                max-width: 80%;
                border: 1px solid #b0b0b0;
                position: relative;
            }

                .connection-placeholder-x::before,
                .connection-placeholder-x::after {
                    content: "";
                    position: absolute;
                    top: 50%;
                    left: 0;
                    width: 100%;
                    height: 1px;
                    background-color: #b0b0b0;
                }

                .connection-placeholder-x::before {
                    transform: rotate(45deg);
                }

                .connection-placeholder-x::after {
                    transform: rotate(-45deg);
                }

            .connection-card-tools {
                align-items: center;
                justify-content: center;
            }

            .connection-card-tools-label {
                font-size: 1.3rem;
                font-weight: 500;
                color: #1a1a1a;
            }

        </style>
        """;

      /// <summary>
      /// When true, renders the welcome overlay with logo and title and sends no show-home-button
      /// notification. When false, renders the standard embedded layout and sends it.
      /// </summary>
      private bool ShowAsWelcome { get; set; }

      /// <summary>
      /// Holds the InstanceId returned by ClientIdentityProvider; it stays an empty string until
      /// that call completes in OnInitializedAsync.
      /// </summary>
      private string clientId = "";

      /// <summary>
      /// Source of the client InstanceId that tags both home-button notifications.
      /// </summary>
      [Inject]
      private ClientIdentityProvider ClientIdentityProvider { get; set; }

      /// <summary>
      /// Receives the show and hide home-button notifications for this page.
      /// </summary>
      [Inject]
      private EventNotification EventNotification { get; set; }

      [Inject]
      private ConnectionInfo ConnectionInfo { get; set; }

      [Inject]
      private ToastNotification ToastNotification { get; set; }

      [Inject]
      private NCPClient NCPClient { get; set; }

      [Inject]
      private UIApparence UIApparence { get; set; }

      [Inject]
      private NavigationManager NavigationManager { get; set; }

      #endregion


      #region Protected Members

      /// <inheritdoc/>
      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
        // The TabTitle component is placed before the page container, outside the styled layout.
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        // Yields "connection-page " in welcome mode and "connection-page connection-page-standard"
        // otherwise.
        builder.AddAttribute(3, "class", "connection-page " + (this.ShowAsWelcome ? "" : "connection-page-standard"));
        if (this.ShowAsWelcome)
        {
          // The logo is absolutely positioned against the top-left of the overlay, so it renders
          // only in welcome mode.
          builder.AddMarkupContent(4, "<img class=\"connection-page-logo\" src=\"images/DallerelLogoWelcome.png\" alt=\"Dallerel\">");
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "connection-page-inner");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "connection-page-header");
        if (this.ShowAsWelcome)
        {
          builder.AddMarkupContent(9, "<h1 class=\"connection-welcome-title\">Welcome to Dallerel Encoder Studio ™</h1>");
        }

        // In standard mode this header div stays empty but still takes the grid's auto-height
        // header row.
        builder.CloseElement();

        // The top row holds two cards: Connection_Control and then Connection_Stepper, which shows
        // the progress of the connection flow.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "connection-top-row");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "connection-card connection-card-connect");
        builder.OpenComponent<Connection_Control>(15);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "connection-card connection-card-stepper");
        builder.OpenComponent<Connection_Stepper>(19);
        builder.CloseComponent();
        builder.CloseElement();
        // These three closes end the top row, the inner grid and the page container, in that
        // order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // As in the stepper, the style block is emitted after the layout, at the root of the
        // render tree.
        builder.AddMarkupContent(21, StyleMarkup);
      }

      /// <inheritdoc/>
      protected override async Task OnInitializedAsync()
      {
        // The id must be fetched before the notification below, because it is the notification's
        // Id.
        this.clientId = (await this.ClientIdentityProvider.GetAsync()).InstanceId;
        // The home button is shown only in the embedded, standard layout.
        if (!this.ShowAsWelcome)
        {
          // The Data value "UpdateConnection" names this page and is repeated exactly in the hide
          // notification.
          var pairRecord = new PairRecord<string>
          {
            Id = this.clientId,
            Data = "UpdateConnection"
          };

          this.EventNotification.NotifyOn_ShowHomeButton(pairRecord);
        }
      }

      #endregion

      #region IDispose

      /// <inheritdoc/>
      public void Dispose()
      {
      }

      /// <inheritdoc/>
      void IDisposable.Dispose()
      {
        var pairRecord = new PairRecord<string>
        {
          Id = this.clientId,
          Data = "UpdateConnection"
        };

        // Sent on every disposal, even in welcome mode, where no show was sent. It carries the
        // same Id and Data as the show notification.
        this.EventNotification.NotifyOn_HideHomeButton(pairRecord);
      }

      #endregion

      private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
      {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
      }
    }
  }

  /*
   * Shows a two-step progress list for the connection flow ("Select Port", then "Connecting") that
   * follows the connection state. The component subscribes to the injected ConnectionInfo's
   * ConnectionStepChanged event on initialization and unsubscribes when disposed. Each event maps
   * the new ConnectionStep to two indices, activeStep and completedStep, and then requests a
   * re-render on the renderer's context. BuildRenderTree turns those indices into per-step CSS
   * classes and icons, and StyleMarkup styles them.
   */
  using Frontend.Web.Data;
  using System;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;
  using Microsoft.AspNetCore.Components.Web;
  using Syncfusion.Blazor;
  using Syncfusion.Blazor.Buttons;
  using Syncfusion.Blazor.Charts;
  using Syncfusion.Blazor.Inputs;

  namespace Frontend.Web.Components.Pages.Connection
  {
    /// <summary>
    /// Uses the nested attribute at the end of the class, so the component always renders in
    /// interactive server mode.
    /// </summary>
    [Connection_Stepper.InteractiveServerRenderModeAttribute]
    public class Connection_Stepper : ComponentBase, IDisposable
    {
      #region Protected Members

      // Ordered list of steps shown while the connection flow is in progress.
      private static readonly string[] stepLabels = new[]
      {
        "Select Port",
        "Connecting"
      };

      /// <summary>
      /// Emitted after the list on every render. The classes is-active, is-completed and is-last
      /// that BuildRenderTree sets select the text color, the filled inner dot and the vertical
      /// connector, which ::after draws below every step but the last.
      /// </summary>
      private const string StyleMarkup = """
        <style>

            .connection-stepper-wrapper {
                width: 100%;
                height: 100%;
                box-sizing: border-box;
                padding: 20px 14px;
            }

            .connection-stepper {
                list-style: none;
                margin: 0;
                padding: 0;
                display: flex;
                flex-direction: column;
                gap: 10px;
                width: 100%;
            }

            .connection-step {
                position: relative;
                display: flex;
                align-items: center;
                gap: 10px;
                padding: 12px 10px;
                color: #9d9d9d;
                font-size: 14px;
                font-weight: 500;
                font-family: "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
            }

            .connection-step-indicator {
                width: 18px;
                height: 18px;
                min-width: 18px;
                min-height: 18px;
                flex: 0 0 18px;
                aspect-ratio: 1 / 1;
                border-radius: 50%;
                border: 1.5px solid #9f9f9f;
                background-color: #ffffff;
                box-shadow: 0 0 0 4px #ffffff;
                box-sizing: border-box;
                position: relative;
                z-index: 1;
            }

            .connection-step-check {
                width: 18px;
                height: 18px;
                min-width: 18px;
                min-height: 18px;
                flex: 0 0 18px;
                position: relative;
                z-index: 1;
            }

            .connection-step:not(.is-last)::after {
                content: "";
                position: absolute;
                left: 18px;
                top: 39px;
                bottom: -21px;
                width: 2px;
                background-color: #bdbdbd;
                z-index: 0;
            }

            .connection-step.is-active,
            .connection-step.is-completed {
                color: #5a5a5a;
            }

            .connection-step.is-active .connection-step-indicator::after,
            .connection-step.is-completed .connection-step-indicator::after {
                content: "";
                position: absolute;
                width: 8px;
                height: 8px;
                border-radius: 50%;
                background-color: #6b6b6b;
                left: 50%;
                top: 50%;
                transform: translate(-50%, -50%);
            }

        </style>
        """;

      /// <summary>
      /// Source of the ConnectionStepChanged event that drives activeStep and completedStep.
      /// </summary>
      [Inject]
      private ConnectionInfo ConnectionInfo { get; set; }

      // activeStep == -1 => no active step (hidden flow). When active, index into stepLabels.
      // completedStep == -1 => no dots lit. When >= 0, steps 0..completedStep are lit.
      private int activeStep = -1;
      /// <summary>
      /// With two steps, completedStep = 1 lights both steps, and completedStep = 0 lights only
      /// "Select Port".
      /// </summary>
      private int completedStep = -1;

      /// <inheritdoc/>
      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "connection-stepper-wrapper");
        builder.OpenElement(2, "ol");
        builder.AddAttribute(3, "class", "connection-stepper");
        for (int i = 0; i < stepLabels.Length; i++)
        {
          // For the Connecting state (activeStep 1, completedStep 0), step 0 gets a check and step
          // 1 gets the active dot. The mapping below never makes one step both active and
          // completed.
          var isActive = i == this.activeStep;
          var isCompleted = i <= this.completedStep;
          var isLast = i == stepLabels.Length - 1;

          builder.OpenElement(4, "li");
          // Flags that are off leave blanks in the class string. For example, the last step while
          // Connecting gets "connection-step is-active  is-last".
          builder.AddAttribute(5, "class", "connection-step " + (isActive ? "is-active" : "") + " " + (isCompleted ? "is-completed" : "") + " " + (isLast ? "is-last" : ""));
          // A completed step shows a filled check icon in place of the hollow indicator circle, so
          // is-completed's inner-dot rule never finds an indicator to style.
          if (isCompleted)
          {
            builder.AddMarkupContent(6, "<span class=\"connection-step-check\"><svg viewBox=\"0 0 20 20\" width=\"18\" height=\"18\" aria-hidden=\"true\"><circle cx=\"10\" cy=\"10\" r=\"10\" fill=\"#029993\"></circle>\n                            <path d=\"M5.5 10.3l2.8 2.8 6.2-6.2\" fill=\"none\" stroke=\"#ffffff\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg></span>");
          }
          else
          {
            builder.AddMarkupContent(7, "<span class=\"connection-step-indicator\"></span>");
          }

          builder.OpenElement(8, "span");
          builder.AddAttribute(9, "class", "connection-step-label");
          builder.AddContent(10, stepLabels[i]);
          builder.CloseElement();
          builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        // The style block sits outside the wrapper div, as a sibling at the root of the render
        // tree.
        builder.AddMarkupContent(12, StyleMarkup);
      }

      /// <inheritdoc/>
      protected override void OnInitialized()
      {
        // Paired with the removal in the explicit IDisposable.Dispose, so the shared
        // ConnectionInfo does not keep calling a component that has been disposed.
        this.ConnectionInfo.ConnectionStepChanged += this.ConnectionStepChanged;
        // The connect card may set the step before this list subscribes (it restores a connected
        // session at once), so the current step is shown from the start.
        this.ConnectionStepChanged(this, this.ConnectionInfo.Step);
      }

      /// <summary>
      /// Maps each state to indices: None, Start, Disconnected and Failed clear both; NcpSelecting
      /// and PortSelecting mark step 0 active; Connecting completes step 0 and activates step 1;
      /// Connected completes both. A value not listed leaves both fields as they were but still
      /// re-renders.
      /// </summary>
      private async void ConnectionStepChanged(object? sender, ConnectionStep value)
      {
        switch (value)
        {
          case ConnectionStep.None:
          case ConnectionStep.Start:
            this.activeStep = -1;
            this.completedStep = -1;
            break;

          case ConnectionStep.NcpSelecting:
          case ConnectionStep.PortSelecting:
            this.activeStep = 0;
            this.completedStep = -1;
            break;

          case ConnectionStep.Connecting:
            this.activeStep = 1;
            this.completedStep = 0;
            break;

          case ConnectionStep.Connected:
            this.activeStep = -1;
            this.completedStep = 1;
            break;

          case ConnectionStep.Disconnected:
          case ConnectionStep.Failed:
            this.activeStep = -1;
            this.completedStep = -1;
            break;
        }

        // The event can be raised outside the renderer's synchronization context, so
        // StateHasChanged is routed through InvokeAsync.
        await this.InvokeAsync(this.StateHasChanged);
      }

      #endregion


      #region IDisposable

      /// <inheritdoc/>
      public void Dispose()
      {
      }

      /// <inheritdoc/>
      void IDisposable.Dispose()
      {
        // Calls made through IDisposable reach this explicit implementation, not the public
        // Dispose above, so this is where the event subscription is removed.
        this.ConnectionInfo.ConnectionStepChanged -= this.ConnectionStepChanged;
      }

      #endregion

      /// <summary>
      /// Supplies InteractiveServer as the render mode for the attribute on the class.
      /// </summary>
      private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
      {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
      }
    }
  }

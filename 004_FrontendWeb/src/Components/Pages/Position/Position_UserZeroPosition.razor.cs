/*
 * Renders a collapsible card that lets the user make an encoder's live position its new zero, or
 * return the zero to factory 0, then pushes the result to the server and to the rest of the page.
 * On init it loads the saved config, subscribes to unit and position events, and reads the
 * encoder's resolution and current zero from the server. The Set button reloads the config and
 * either runs the set at once or opens a modal dialog, whose own Set leads to the same
 * ExecuteSetAsync. A successful set rewrites the shared position entry, raises a position
 * notification and posts a toast. The event subscriptions are removed again on disposal.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Position;

/// <summary>
/// All markup is built in code rather than a template, so the view depends only on the fields below
/// and the Expand parameter. Handlers change those fields, and the next render picks them up.
/// </summary>
public class Position_UserZeroPosition : ComponentBase, IDisposable
{
    #region Inject

    [Inject]
    private PositionClient PositionClient { get; set; }

    [Inject]
    private ConfigService ConfigService { get; set; }

    /// <summary>
    /// Shared store keyed by ClientID. It is read for the starting position and overwritten after a
    /// successful set.
    /// </summary>
    [Inject]
    private ManagerPositionAndCount ManagerPositionAndCount { get; set; }

    /// <summary>
    /// Source of the encoder's resolution string, looked up by ClientID during initialization.
    /// </summary>
    [Inject]
    private ManagerEncoderInformation ManagerEncoderInformation { get; set; }

    [Inject]
    private ToastNotification ToastNotification { get; set; }

    /// <summary>
    /// Subscribed to for unit and position changes in OnInitializedAsync and unsubscribed in
    /// IDisposable.Dispose. It is also used to broadcast the new position after a set.
    /// </summary>
    [Inject]
    private EventNotification EventNotification { get; set; }

    #endregion

    #region Parameters

    /// <summary>
    /// Keys every lookup and server call. When it is empty, the shared-store reads fall back to 0,
    /// resolution is computed from an empty string, and the server read of the zero is skipped.
    /// </summary>
    [Parameter]
    public string ClientID { get; set; } = "";

    #region Expandable Panel Parameters

    /// <summary>
    /// Also passed to OnToggleRequested, so the parent can tell which panel asked to toggle.
    /// </summary>
    [Parameter]
    public string CardTitle { get; set; } = "User Zero Position";

    /// <summary>
    /// Icons are named by the action they offer: the up chevron is shown while expanded and the
    /// down chevron while collapsed.
    /// </summary>
    private string closeIcon = "bi bi-chevron-up";
    private string openIcon = "bi bi-chevron-down";
    private string expandIcon { get; set; } = "";

    /// <summary>
    /// Collapsed cards get the grey tint and expanded cards get white. SetExpandedState picks one,
    /// and the card receives it as its style.
    /// </summary>
    private string closeBackgroundColor = "background-color: #E9E9F0;";
    private string openBackgroundColor = "background-color: white;";
    private string expandBackgroundColor { get; set; } = "";

    private string expandButtonCss { get; set; } = "e-flat icon-only-btn";

    /// <summary>
    /// Owned by the parent. This component never sets it; it only asks to toggle through
    /// OnToggleRequested and restyles in OnParametersSet.
    /// </summary>
    [Parameter]
    public bool Expand { get; set; }

    /// <summary>
    /// Receives CardTitle. When nothing is bound, clicks on the header do nothing.
    /// </summary>
    [Parameter]
    public EventCallback<string> OnToggleRequested { get; set; }

    #endregion

    #endregion

    #region Fields

    /// <summary>
    /// value and currentUzpPosition hold the user zero in whole degrees. Convert.ToInt32 rounds to
    /// the nearest integer with ties to even, so 30.5 becomes 30 and 31.5 becomes 32.
    /// </summary>
    private int value = 0;
    /// <summary>
    /// Either "Current" or "Reset", which are the Value strings of the two radios. ExecuteSetAsync
    /// and the dialog text test only for "Current", so any other value acts as Reset.
    /// </summary>
    private string positionMode = "Current";
    private int currentUzpPosition = 0;
    /// <summary>
    /// Live position shown in the read-only box. It is refreshed by position events for this
    /// ClientID and set to 0 after a successful Current-mode set.
    /// </summary>
    private double currentPosition = 0.0;
    // Config is loaded async in OnInitializedAsync; defaults to Degrees so the unit
    // suffix is correct from the first render.
    private string unitStr { get; set; } = "0.## Degrees";
    /// <summary>
    /// Step size chosen together with the format in SetUnit: 0.01 for the two-decimal formats and
    /// 0.1 for the one-decimal microradian format.
    /// </summary>
    private double step { get; set; } = 0.01;
    /// <summary>
    /// Encoder resolution as an integer, needed by every counts-to-degrees and degrees-to-counts
    /// conversion. It stays 0 until OnInitializedAsync fills it in.
    /// </summary>
    private int resolution = 0;
    /// <summary>
    /// Replaced by the saved config on init and again on every Set click. OnConfirmSet writes
    /// through this same instance.
    /// </summary>
    private AppConfig config = new AppConfig();
    private bool isConfirmDialogOpen = false;
    /// <summary>
    /// Bound to the dialog checkbox and cleared each time the dialog is opened, so a tick never
    /// carries over from an earlier dialog.
    /// </summary>
    private bool dontAskAgainConfirm = false;

    #endregion

    #region Rendering

    /// <summary>
    /// The card, the confirmation dialog and a style element are emitted side by side. The card's
    /// header and body are separate RenderFragments, each with its own sequence numbers starting at
    /// 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "expandable-panel");
        builder.AddAttribute(2, "style", "width: 100%; max-width: 750px;");
        builder.OpenComponent<SfCard>(3);
        builder.AddComponentParameter(4, "CssClass", "rounded-4");
        builder.AddComponentParameter(5, "style", expandBackgroundColor);
        // ChildContent is passed as a lambda fragment so the header and content sit inside the
        // card component.
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<CardHeader>(0);
            cardBuilder.AddAttribute(1, "ChildContent", new RenderFragment(RenderCardHeader));
            cardBuilder.CloseComponent();
            cardBuilder.OpenComponent<CardContent>(2);
            cardBuilder.AddAttribute(3, "ChildContent", new RenderFragment(RenderCardContent));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The region gives RenderConfirmDialog its own sequence space, so its numbers starting at
        // 0 cannot clash with the 0 to 9 used in this method.
        builder.OpenRegion(7);
        RenderConfirmDialog(builder);
        builder.CloseRegion();

        // The stylesheet is emitted on every render, so the colors from UIApparence are read at
        // render time.
        builder.OpenElement(8, "style");
        builder.AddMarkupContent(9, BuildStyleSheet());
        builder.CloseElement();
    }

    /// <summary>
    /// A two-cell table: the title cell can only expand the card, while the chevron button toggles
    /// it both ways.
    /// </summary>
    private void RenderCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "III");
        builder.OpenElement(2, "tr");

        builder.OpenElement(3, "td");
        // HeaderTitleClick acts only while the card is collapsed, and the pointer cursor is shown
        // only then, so clicking the title of an open card does nothing.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderTitleClick));
        builder.AddAttribute(5, "style", Expand ? "" : "cursor: pointer;");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "expandable-card-title " + (Expand ? "expandable-card-title-expanded" : ""));
        builder.AddContent(8, CardTitle);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "td");
        builder.OpenComponent<SfButton>(10);
        builder.AddComponentParameter(11, "CssClass", expandButtonCss);
        builder.AddComponentParameter(12, "IconCss", expandIcon);
        // Always forwards to the parent, whether the card is open or closed.
        builder.AddComponentParameter(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExpandHandler));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCardContent(RenderTreeBuilder builder)
    {
        // A collapsed card keeps its header but renders an empty body. The radios, position box
        // and Set button do not exist until the card is expanded.
        if (!Expand)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "rounded-4 uzp-panel");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "uzp-mode-radio-list");

        // Current position row: radio and the read-only live position.
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "uzp-mode-row");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "uzp-radio-wrap");
        // Each radio is wrapped in its own region because RenderModeRadio numbers its frames from
        // 0, which would otherwise collide with this method's sequence numbers.
        builder.OpenRegion(8);
        RenderModeRadio(builder, "Current Position", "Current");
        builder.CloseRegion();
        builder.CloseElement();
        builder.OpenComponent<SfNumericTextBox<double>>(9);
        // Read-only with no spin buttons, because the box only displays the live position. The
        // ValueChanged binding just keeps the field in step with the component.
        builder.AddComponentParameter(10, "Readonly", true);
        builder.AddComponentParameter(11, "ShowSpinButton", false);
        // The text is greyed whenever the selected mode is anything other than Current.
        builder.AddComponentParameter(12, "CssClass", "rounded-4 uzp-current-position-box " + (positionMode != "Current" ? "uzp-text-greyed" : ""));
        // Format follows the current unit from SetUnit and can change on a unit event. Decimals
        // stays fixed at 2 whatever the unit.
        builder.AddComponentParameter(13, "Format", unitStr);
        builder.AddComponentParameter(14, "Decimals", (int?)2);
        builder.AddComponentParameter(15, "Value", currentPosition);
        builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<double>(this, (double newValue) => currentPosition = newValue));
        builder.AddComponentParameter(17, "ValueExpression", (Expression<Func<double>>)(() => currentPosition));
        builder.CloseComponent();
        builder.CloseElement();

        // Factory reset row.
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "uzp-mode-row");
        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "uzp-radio-wrap");
        builder.OpenRegion(22);
        RenderModeRadio(builder, "Reset to Factory 0", "Reset");
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "style", "display: flex; justify-content: flex-end; margin-top: 25px;");
        builder.OpenComponent<SfButton>(25);
        builder.AddComponentParameter(26, "CssClass", "btn btn-primary rounded-5 dallerel-primary-button uzp-set-button");
        builder.AddComponentParameter(27, "role", "button");
        // The Set button never changes the zero directly. OnButtonSetClicked decides whether to
        // run at once or ask first.
        builder.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonSetClicked));
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Set")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// All radios share the group name uzp-mode, so only one can be on. Each radio's Value is its
    /// mode string and Checked is the shared positionMode, so the radio whose Value matches is the
    /// checked one.
    /// </summary>
    private void RenderModeRadio(RenderTreeBuilder builder, string label, string mode)
    {
        builder.OpenComponent<SfRadioButton<string>>(0);
        builder.AddComponentParameter(1, "Name", "uzp-mode");
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "Value", mode);
        builder.AddComponentParameter(4, "Checked", positionMode);
        // Selecting a radio writes its mode string back into positionMode. The next render uses it
        // to grey the position box and to word the dialog.
        builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, (string selected) => positionMode = selected));
        builder.AddComponentParameter(6, "CheckedExpression", (Expression<Func<string>>)(() => positionMode));
        builder.CloseComponent();
    }

    /// <summary>
    /// The dialog is always in the render tree. Only its Visible parameter, tied to
    /// isConfirmDialogOpen, decides whether it shows.
    /// </summary>
    private void RenderConfirmDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "Width", "360px");
        builder.AddComponentParameter(2, "IsModal", true);
        builder.AddComponentParameter(3, "ShowCloseIcon", true);
        builder.AddComponentParameter(4, "AllowDragging", false);
        builder.AddComponentParameter(5, "CssClass", "uzp-confirm-dialog");
        builder.AddComponentParameter(6, "Visible", isConfirmDialogOpen);
        // Keeps the field in sync when the dialog closes itself, for example through the close
        // icon, so the next Set click can reopen it.
        builder.AddComponentParameter(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool visible) => isConfirmDialogOpen = visible));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<DialogTemplates>(0);
            dialogBuilder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, "Set User Zero Position")));
            dialogBuilder.AddAttribute(2, "Content", new RenderFragment(RenderConfirmDialogContent));
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderConfirmDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "uzp-confirm-dialog-content");

        builder.OpenElement(2, "p");
        builder.AddAttribute(3, "class", "uzp-confirm-dialog-message");
        builder.AddContent(4, "Are you sure you want to ");
        // The wording follows the mode selected at the moment the dialog renders.
        builder.AddContent(5, positionMode == "Current" ? "set the current position as the new zero" : "reset the zero position to 0");
        builder.AddContent(6, "?");
        builder.CloseElement();

        builder.OpenElement(7, "label");
        builder.AddAttribute(8, "class", "uzp-confirm-dialog-dont-ask");
        builder.OpenElement(9, "input");
        builder.AddAttribute(10, "type", "checkbox");
        builder.AddAttribute(11, "checked", BindConverter.FormatValue(dontAskAgainConfirm));
        // This pair mirrors what @bind generates for a checkbox. The binder writes the box's state
        // into dontAskAgainConfirm, and SetUpdatesAttributeName tells the renderer that the
        // browser updates checked itself.
        builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (bool selected) => dontAskAgainConfirm = selected, dontAskAgainConfirm));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<span>Don't ask again</span>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "uzp-confirm-dialog-actions");
        builder.OpenComponent<SfButton>(16);
        builder.AddComponentParameter(17, "CssClass", "uzp-confirm-cancel-button");
        builder.AddComponentParameter(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmCancel));
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<SfButton>(20);
        builder.AddComponentParameter(21, "CssClass", "uzp-confirm-set-button");
        builder.AddComponentParameter(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmSet));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Set")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The $$ raw string treats single braces as literal CSS braces. Only the doubled-brace
    /// expressions are filled in, and all of them are colors from UIApparence.
    /// </summary>
    private static string BuildStyleSheet()
    {
        return $$"""

            .III table, tr, td {
                /* border: 1px solid #000000 !important; */
            }

            .e-card .e-card-header .e-card-header-caption .e-card-header-title {
                font-size: 25px;
                line-height: 32px;
            }

            .e-card .e-card-header .e-card-header-caption .e-card-sub-title {
                font-size: 16px;
                line-height: 20px;
            }

            .e-card .e-card-content {
                padding-top: 0px;
            }

            .e-card-layout {
                display: flex;
                margin: auto;
                justify-content: center;
                align-items: center;
            }

            table {
                width: 100%;
            }

            .TextCenter {
                text-align: center;
            }

            .custom-card .card-header-container {
                display: flex;
                align-items: center;
                justify-content: space-between;
                width: 100%;
            }

            .expandable-card-title {
                font-weight: 500;
                font-size: 16px;
                font-family: 'Montserrat';
                color: black;
                width: 100%;
            }

            .expandable-card-title.expandable-card-title-expanded {
                font-weight: bold;
            }

            .custom-card .header-btn {
                margin-left: auto;
            }

            .icon-only-btn.e-btn,
            .icon-only-btn.e-btn.e-flat {
                width: 32px;
                height: 32px;
                min-width: 32px;
                padding: 0 !important;
                display: inline-flex !important;
                align-items: center !important;
                justify-content: center !important;
                border: none !important;
                border-radius: 50% !important;
                background-color: transparent !important;
                box-sizing: border-box;
                line-height: 1 !important;
            }

            .icon-only-btn.e-btn .e-btn-icon {
                margin: 0 !important;
                padding: 0 !important;
                width: auto !important;
                line-height: 1 !important;
            }

            .icon-only-btn.icon-only-btn-expanded.e-btn,
            .icon-only-btn.icon-only-btn-expanded.e-btn.e-flat {
                background-color: transparent !important;
            }


            .rrrI table, tr, td {
                /* border: 1px solid #000000 !important; */
            }

            .uzp-panel {
                padding: 10px;
                width: 100%;
                background-color: #FFFFFF;
                box-sizing: border-box;
            }

            .uzp-section-header-row {
                display: flex;
                align-items: center;
                gap: 16px;
                margin-bottom: 6px;
            }

            .uzp-section-header {
                font-family: 'Montserrat';
                font-size: 13px;
                font-weight: 600;
                color: #555;
                flex: 0 0 160px;
                min-width: 160px;
            }

            .uzp-section-divider {
                border: none;
                border-top: 1px solid #d9d9d9;
                margin: 0 0 10px 0;
                width: 416px;
            }

            .uzp-mode-radio-list {
                display: flex;
                flex-direction: column;
                gap: 8px;
                align-items: flex-start;
                margin-bottom: 12px;
                font-family: 'Montserrat';
            }

                .uzp-mode-radio-list .e-radio + label,
                .uzp-mode-radio-list .e-radio + label .e-label {
                    font-family: 'Montserrat';
                    font-size: 14px;
                }

            /* The position box drops under its radio when the card is too narrow for both on one line. */
            .uzp-mode-row {
                display: flex;
                align-items: center;
                flex-wrap: wrap;
                gap: 8px 16px;
                max-width: 100%;
            }

            .uzp-mode-radio-list {
                width: 100%;
            }

            /* A fixed size, not a share of the window: 4vw clipped "Set" on a narrow window. */
            .uzp-panel .uzp-set-button.e-btn {
                min-width: 90px;
            }

            .uzp-confirm-dialog.e-dialog {
                max-width: calc(100vw - 32px);
            }

            .uzp-radio-wrap {
                flex: 0 0 160px;
                min-width: 160px;
                white-space: nowrap;
                display: inline-flex;
                align-items: center;
            }

                .uzp-radio-wrap .e-radio + label {
                    white-space: nowrap;
                }

            .uzp-current-position-box,
            .uzp-custom-position-box {
                flex: 0 1 240px;
                width: 240px;
                max-width: 100%;
                min-width: 140px;
                height: 34px !important;
                min-height: 34px !important;
                max-height: 34px !important;
                box-sizing: border-box !important;
            }

            /* Render both position fields as a plain rounded grey pill (value + unit)
               instead of a default Syncfusion editable input. */
            .uzp-current-position-box.e-input-group,
            .uzp-current-position-box.e-input-group.e-control-wrapper,
            .uzp-current-position-box.e-input-group.e-readonly,
            .uzp-current-position-box.e-input-group.e-disabled,
            .uzp-custom-position-box.e-input-group,
            .uzp-custom-position-box.e-input-group.e-control-wrapper,
            .uzp-custom-position-box.e-input-group.e-readonly,
            .uzp-custom-position-box.e-input-group.e-disabled {
                background-color: #f5f5f5 !important;
                border: 1px solid #d9d9d9 !important;
                border-radius: 8px !important;
                padding: 0 12px !important;
                box-shadow: none !important;
                display: flex !important;
                align-items: center !important;
            }

                /* Kill the Syncfusion focus/hover underline animation. */
                .uzp-current-position-box.e-input-group::before,
                .uzp-current-position-box.e-input-group::after,
                .uzp-custom-position-box.e-input-group::before,
                .uzp-custom-position-box.e-input-group::after {
                    display: none !important;
                }

                .uzp-current-position-box.e-input-group input.e-input,
                .uzp-current-position-box.e-input-group input.e-input:read-only,
                .uzp-current-position-box.e-input-group .e-numerictextbox,
                .uzp-custom-position-box.e-input-group input.e-input,
                .uzp-custom-position-box.e-input-group input.e-input:read-only,
                .uzp-custom-position-box.e-input-group .e-numerictextbox {
                    background-color: #f5f5f5 !important;
                    font-family: 'Montserrat';
                    font-size: 14px;
                    color: #1a1a1a;
                    text-align: left;
                    cursor: default;
                    padding-top: 2px !important;
                    padding-bottom: 2px !important;
                    min-height: 0 !important;
                    height: 24px !important;
                    line-height: 24px !important;
                }

                .uzp-current-position-box.uzp-text-greyed.e-input-group input.e-input,
                .uzp-current-position-box.uzp-text-greyed.e-input-group input.e-input:read-only {
                    color: #b0b0b0 !important;
                }

                .uzp-mode-radio-list .e-radio:checked + label::before,
                .uzp-mode-radio-list .e-radio:checked:focus + label::before,
                .uzp-mode-radio-list .e-radio:checked:hover + label::before {
                    border-color: #000000;
                    background-color: #ffffff;
                }

                .uzp-mode-radio-list .e-radio:checked + label::after,
                .uzp-mode-radio-list .e-radio:checked:focus + label::after,
                .uzp-mode-radio-list .e-radio:checked:hover + label::after {
                    background-color: #000000;
                    color: #000000;
                }

                .uzp-mode-radio-list .e-radio + label .e-ripple-element {
                    background-color: #000000;
                }

            .uzp-panel .dallerel-primary-button {
                background-color: {{UIApparence.DallerelButton_BackgroundColor}} !important;
                border-color: {{UIApparence.DallerelButton_BackgroundColor}} !important;
                color: #ffffff !important;
            }

            .uzp-panel .dallerel-primary-button:hover {
                background-color: {{UIApparence.DallerelButton_HoverBackgroundColor}};
                border-color: {{UIApparence.DallerelButton_HoverBorderColor}};
                color: {{UIApparence.DallerelButton_HoverForgroundColor}};
            }

            .uzp-panel .dallerel-secondary-button:hover {
                background-color: #E9E9F0 !important;
                color: #171833 !important;
            }

            .e-numeric {
                font-family: 'Montserrat';
            }

            .e-numeric .e-spin-up,
            .e-numeric .e-spin-down {
                border-radius: 25px;
            }

            .uzp-confirm-dialog.e-dialog {
                border-radius: 24px !important;
                overflow: hidden;
            }

            .uzp-confirm-dialog .e-dlg-header-content {
                padding: 1.25rem 1.5rem 1rem;
            }

            .uzp-confirm-dialog .e-dlg-header-content .e-dlg-header {
                font-family: 'Montserrat';
                font-weight: 700;
                color: #1a1a1a;
            }

            .uzp-confirm-dialog .e-dlg-content {
                padding: 0 1.5rem 1.5rem !important;
            }

            .uzp-confirm-dialog-content {
                font-family: 'Montserrat';
            }

            .uzp-confirm-dialog-message {
                margin: 0.25rem 0 1rem 0;
                font-size: 15px;
                color: #3f3f3f;
                line-height: 1.4;
            }

            .uzp-confirm-dialog-dont-ask {
                display: inline-flex;
                align-items: center;
                gap: 8px;
                font-size: 14px;
                color: #3f3f3f;
                cursor: pointer;
                user-select: none;
            }

            .uzp-confirm-dialog-dont-ask input[type="checkbox"] {
                width: 16px;
                height: 16px;
                accent-color: {{UIApparence.DallerelGeneral_BackgroundColor}};
                cursor: pointer;
            }

            .uzp-confirm-dialog-actions {
                display: flex;
                justify-content: flex-end;
                gap: 10px;
                margin-top: 24px;
            }

            .uzp-confirm-cancel-button.e-btn,
            .uzp-confirm-cancel-button.e-css.e-btn {
                background-color: #ffffff;
                border: 1px solid #c5c5c5;
                color: #3f3f3f;
                border-radius: 999px;
                min-width: 90px;
                height: 36px;
                font-size: 14px;
                padding: 0 18px;
            }

            .uzp-confirm-cancel-button.e-btn:not(:disabled):not(.e-disabled):hover,
            .uzp-confirm-cancel-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: #E9E9F0 !important;
                color: #171833 !important;
            }

            .uzp-confirm-set-button.e-btn,
            .uzp-confirm-set-button.e-css.e-btn {
                background-color: {{UIApparence.DallerelButton_BackgroundColor}};
                border-color: {{UIApparence.DallerelButton_BackgroundColor}};
                color: #ffffff;
                border-radius: 999px;
                min-width: 90px;
                height: 36px;
                font-size: 14px;
                font-weight: 500;
                padding: 0 18px;
            }

            .uzp-confirm-set-button.e-btn:not(:disabled):not(.e-disabled):hover,
            .uzp-confirm-set-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: {{UIApparence.DallerelButton_HoverBackgroundColor}};
                border-color: {{UIApparence.DallerelButton_HoverBorderColor}};
                color: {{UIApparence.DallerelButton_HoverForgroundColor}};
            }

            """;
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Config is loaded before SetUnit so the saved unit applies from the first render. Resolution
    /// must be known before the server's zero, which arrives as counts, can be turned into degrees.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadConfig();
        // config.Unit is cast straight to PositionUnit. A number that matches no case falls
        // through to SetUnit's default two-decimal degrees format.
        SetUnit((PositionUnit)config.Unit);
        currentPosition = ReadCurrentPosition();

        // Handlers are attached after the first position read. They are detached in
        // IDisposable.Dispose so the shared service stops calling into this component once it is
        // gone.
        EventNotification.ChangeUnit += ChangeUnit;
        EventNotification.PositionAndCountUpdated += OnPositionAndCountUpdated;

        SetExpandedState(Expand);

        // An empty ClientID, a missing encoder entry or a null Resolution all fall back to
        // converting an empty string.
        resolution = Utilities.ConvertResolutionStringToInt(
            (!string.IsNullOrEmpty(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
                ? ManagerEncoderInformation.Dic[ClientID].Resolution ?? string.Empty
                : string.Empty);

        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            // The server returns the user zero as counts. It is converted to degrees at the known
            // resolution and stored rounded to whole degrees.
            var positionCount = await PositionClient.GetUZPAsync(ClientID);
            value = Convert.ToInt32(Utilities.ConvertCountsToPosition(positionCount, resolution, PositionUnit.Degree));
            currentUzpPosition = value;
        }

    }

    /// <summary>
    /// Reads the current live position from the shared position store for this encoder.
    /// Returns 0 when no value is available yet.
    /// </summary>
    private double ReadCurrentPosition()
    {
        if (!string.IsNullOrEmpty(ClientID) && ManagerPositionAndCount.IsPositionAndCountExist(ClientID))
        {
            return ManagerPositionAndCount.Dic[ClientID].Position;
        }
        return 0.0;
    }

    /// <summary>
    /// async void matches the event signature. Events for other encoders are ignored, and
    /// InvokeAsync runs StateHasChanged on the renderer's context in case the event is raised on
    /// another thread.
    /// </summary>
    private async void OnPositionAndCountUpdated(object? sender, PositionAndCountModel value)
    {
        if (value.Id == ClientID)
        {
            currentPosition = value.Position;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Runs after every parameter update, so when the parent flips Expand, the icon, tint and
    /// button class change in the same render.
    /// </summary>
    protected override void OnParametersSet()
    {
        SetExpandedState(Expand);
    }

    /// <summary>
    /// Does not change Expand itself. It hands CardTitle to the parent, and the card only opens or
    /// closes when the parent passes a new Expand back.
    /// </summary>
    private async Task ExpandHandler()
    {
        if (OnToggleRequested.HasDelegate)
        {
            await OnToggleRequested.InvokeAsync(CardTitle);
        }
    }

    private async Task HeaderTitleClick()
    {
        if (!Expand)
        {
            await ExpandHandler();
        }
    }

    /// <summary>
    /// Expanded gives an up chevron, a white background and the extra icon-only-btn-expanded class.
    /// Collapsed gives a down chevron and the grey background.
    /// </summary>
    private void SetExpandedState(bool isExpanded)
    {
        expandIcon = isExpanded ? closeIcon : openIcon;
        expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
        expandButtonCss = isExpanded ? "e-flat icon-only-btn icon-only-btn-expanded" : "e-flat icon-only-btn";
    }

    private async Task LoadConfig()
    {
        config = await ConfigService.LoadAsync();
    }

    /// <summary>
    /// Handles unit change events from the shared event notification service.
    /// </summary>
    private void ChangeUnit(object? sender, PositionUnit value)
    {
        SetUnit(value);
    }

    /// <summary>
    /// Sets the unit display format and step size based on the selected position unit.
    /// </summary>
    private async void SetUnit(PositionUnit value)
    {
        // Only Microradian differs, with one decimal and a 0.1 step. Degrees, Radian and any other
        // value get the two-decimal degrees format and a 0.01 step.
        switch (value)
        {
            case PositionUnit.Degree:
                unitStr = "0.## Degrees";
                step = 0.01;
                break;
            case PositionUnit.Radian:
                unitStr = "0.## Degrees";
                step = 0.01;
                break;
            case PositionUnit.MicroRadian:
                unitStr = "0.# μRadian";
                step = 0.1;
                break;
            default:
                unitStr = "0.## Degrees";
                step = 0.01;
                break;
        }

        // Called both from init and from unit events, so it requests a render itself through
        // InvokeAsync rather than relying on the caller.
        await InvokeAsync(StateHasChanged);
    }

    private async Task OnButtonSetClicked()
    {
        // Config can have been changed (e.g. the unit) without refreshing this component,
        // so reload it rather than trust the value loaded at init.
        config = await ConfigService.LoadAsync();

        // A saved value of exactly 1 skips the dialog. Any other value asks first.
        if (config.SkipUserZeroPositionConfirm == 1)
        {
            await ExecuteSetAsync();
            return;
        }

        dontAskAgainConfirm = false;
        // Opening the dialog only changes state here. The zero is set later from OnConfirmSet, or
        // not at all if the user cancels.
        isConfirmDialogOpen = true;
        await InvokeAsync(StateHasChanged);
    }

    private void OnConfirmCancel()
    {
        // Cancel closes the dialog without saving anything, and the zero stays unchanged.
        isConfirmDialogOpen = false;
    }

    private async Task OnConfirmSet()
    {
        // The dialog is closed before the awaited save and server calls, so it does not stay open
        // while they run.
        isConfirmDialogOpen = false;

        if (dontAskAgainConfirm)
        {
            // Hide the confirmation for every future use until this 
            // setting is turned off.
            config.SkipUserZeroPositionConfirm = 1;
            // The config saved is the one reloaded by OnButtonSetClicked, so the other settings it
            // holds are written back as they were loaded.
            await ConfigService.SaveAsync(config);
        }

        await ExecuteSetAsync();
    }

    private async Task ExecuteSetAsync()
    {
        // Captured before any await. The Reset branch and the toast use this copy, while the
        // Current branch reads currentPosition after its first server call.
        var rawAbsolutePosition = currentPosition;

        double newUzpDegrees;
        double newCurrentPosition;
        bool isSuccess;

        if (positionMode == "Current")
        {
            // Current mode shifts the existing zero by the shown position. The stored zero is read
            // fresh from the server rather than taken from currentUzpPosition.
            var uzpPositionCount = await PositionClient.GetUZPAsync(ClientID ?? string.Empty);
            var uzpCurrentPosition = Utilities.ConvertCountsToPosition(uzpPositionCount, resolution, PositionUnit.Degree);
            // Example: a stored zero of 300° and a shown position of 90° give 390°, which wraps to
            // 30°. The sum is wrapped once and only when it is above 360, so exactly 360° is sent
            // as is.
            double newUzpValue = uzpCurrentPosition + currentPosition;
            if (newUzpValue > 360.0) { newUzpValue -= 360.0; }

            // The new zero goes to the server as counts at the encoder's resolution. After
            // success, the displayed position at this spot becomes 0.
            isSuccess = await PositionClient.SetUZPAsync(
                ClientID ?? string.Empty,
                Utilities.ConvertPositionToCounts(newUzpValue, resolution)
            );

            newUzpDegrees = newUzpValue;
            newCurrentPosition = 0.0;
        }
        else
        {
            newUzpDegrees = 0.0;
            // Reset sends 0 counts, and the shown position is left at the value captured above.
            isSuccess = await PositionClient.SetUZPAsync(ClientID ?? string.Empty, 0);
            newCurrentPosition = rawAbsolutePosition;
        }

        // On failure nothing local changes, and only the error toast below is posted.
        if (isSuccess)
        {
            currentUzpPosition = Convert.ToInt32(newUzpDegrees);

            currentPosition = newCurrentPosition;
            // The broadcast model carries the new position with Counts set to 0.
            var updatedModel = new PositionAndCountModel
            {
                Id = ClientID ?? string.Empty,
                Position = newCurrentPosition,
                Counts = 0
            };
            // The shared entry is replaced only when one already exists. A missing entry is not
            // created, but the notification below still goes out.
            if (!string.IsNullOrEmpty(ClientID) && ManagerPositionAndCount.IsPositionAndCountExist(ClientID))
            {
                ManagerPositionAndCount.Dic[ClientID] = updatedModel;
            }
            EventNotification.NotifyOn_NewPositionAndCount(updatedModel);
        }

        // A toast is posted for success and failure alike. On success it shows the captured
        // position with two decimals and a degree sign in both modes, whatever the unit setting.
        var toast = new ToastData();
        toast.Content = isSuccess
            ? $"User zero position set to {rawAbsolutePosition:F2}°"
            : "Failed to set user zero position.";
        toast.TimeOut = 3000;
        toast.CssClass = "e-toast-info";
        toast.Icon = isSuccess ? "e-info toast-icons" : "e-error toast-icons";

        // Assigning ToastMsg is the only hand-off to the toast service.
        ToastNotification.ToastMsg = toast;
    }

    #endregion

    #region Dispose

    public void Dispose()
    {
    }

    /// <summary>
    /// A call made through IDisposable, as the Blazor renderer makes when the component is removed,
    /// runs this explicit implementation and not the public Dispose above.
    /// </summary>
    void IDisposable.Dispose()
    {
        EventNotification.ChangeUnit -= ChangeUnit;
        EventNotification.PositionAndCountUpdated -= OnPositionAndCountUpdated;
    }

    #endregion

}

/*
 * Builds the page's render tree by hand: a full-screen panel with a title, a card holding
 * explanatory text, three radio options and a Confirm button, followed by an inline stylesheet.
 * Every radio reads and writes the selectedInternetApproval field shared with the other part of
 * this class. The button stays disabled while that field is empty and calls OnButtonOK when
 * clicked. The page is routed at /internet-approval and runs in interactive server mode, so these
 * callbacks can fire.
 */
using System.Linq.Expressions;
using Frontend.Web.Components.Pages.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.InternetApproval;

[Route("/internet-approval")]
[InteractiveServerMode]
public partial class InternetApproval : ComponentBase
{
    /// <summary>
    /// Emitted as one raw style block at the end of every render. Its selectors are global class
    /// names, not scoped ones, so every rule keys off the internet-approval-* classes used below.
    /// The radio and button rules target the Syncfusion e-radio and e-btn classes inside those
    /// containers.
    /// </summary>
    private const string PageStyle = "<style>\n\n\t.internet-approval-page {\n\t\tposition: fixed;\n\t\tinset: 0;\n\t\tpadding: 0.1vh 2.5vw;\n\t\tbackground-color: #262262;\n\t\tcolor: white;\n\t\tfont-family: 'Montserrat';\n\t\tdisplay: flex;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\tz-index: 1;\n\t\toverflow: hidden;\n\t\tbox-sizing: border-box;\n\t\tpointer-events: auto;\n\t}\n\n\t.internet-approval-page,\n\t.internet-approval-page * {\n\t\tfont-family: 'Montserrat';\n\t}\n\n\t.internet-approval-page-inner {\n\t\tflex: 0 1 1400px;\n\t\tmax-width: 1400px;\n\t\theight: 100%;\n\t\tdisplay: grid;\n\t\tgrid-template-rows: auto minmax(0, 1.6fr) minmax(0, 1fr);\n\t\tgap: 4.5vh;\n\t\tmin-height: 0;\n\t\tbox-sizing: border-box;\n\t}\n\n\t.internet-approval-page-header {\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\tgap: 3vh;\n\t\tmargin-top: 8vh;\n\t}\n\n\t.internet-approval-page-logo {\n\t\tposition: absolute;\n\t\ttop: 2vw;\n\t\tleft: 5vw;\n\t\twidth: 13vw;\n\t\tmax-width: 240px;\n\t\theight: 9vh;\n\t\tobject-fit: contain;\n\t}\n\n\t.internet-approval-welcome-title {\n\t\ttext-align: center;\n\t\tfont-size: 28px;\n\t\tfont-weight: 700;\n\t\tcolor: #ffffff;\n\t\tmargin: 0;\n\t\tline-height: 1.2;\n\t}\n\n\t.internet-approval-top-row {\n\t\tdisplay: flex;\n\t\tjustify-content: center;\n\t\talign-items: stretch;\n\t\tgap: 2vw;\n\t\tmin-height: 0;\n\t\theight: 100%;\n\t}\n\n\t.internet-approval-card-connect {\n\t\tflex: 0 0 auto;\n\t}\n\n\t.internet-approval-card-stepper {\n\t\tflex: 0 0 auto;\n\t\twidth: 18vw;\n\t}\n\n\t.internet-approval-bottom-row {\n\t\tdisplay: grid;\n\t\tgrid-template-columns: 1fr 1fr 1fr;\n\t\tgap: 2vw;\n\t\talign-items: stretch;\n\t\tmin-height: 0;\n\t\theight: 100%;\n\t}\n\n\t.internet-approval-card {\n\t\tbackground-color: white;\n\t\tcolor: #1a1a1a;\n\t\tborder-radius: 12px;\n\t\tbox-shadow: 0 4px 12px rgba(0, 0, 0, 0.25);\n\t\tpadding: 1.5vh 1vw;\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\theight: 100%;\n\t\tmin-height: 0;\n\t\tmin-width: 0;\n\t\toverflow: hidden;\n\t\tbox-sizing: border-box;\n\t}\n\n\t.internet-approval-card-connect {\n\t\tmin-height: 0;\n\t}\n\n\t.internet-approval-card-stepper {\n\t\tmin-height: 0;\n\t\tjustify-content: center;\n\t\talign-items: stretch;\n\t}\n\n\t.internet-approval-card-placeholder {\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\tpadding: 1.5vh 1vw;\n\t}\n\n\t.internet-approval-placeholder-x {\n\t\theight: 80%;\n\t\taspect-ratio: 1 / 1;\n\t\tmax-width: 80%;\n\t\tborder: 1px solid #b0b0b0;\n\t\tposition: relative;\n\t}\n\n\t\t.internet-approval-placeholder-x::before,\n\t\t.internet-approval-placeholder-x::after {\n\t\t\tcontent: \"\";\n\t\t\tposition: absolute;\n\t\t\ttop: 50%;\n\t\t\tleft: 0;\n\t\t\twidth: 100%;\n\t\t\theight: 1px;\n\t\t\tbackground-color: #b0b0b0;\n\t\t}\n\n\t\t.internet-approval-placeholder-x::before {\n\t\t\ttransform: rotate(45deg);\n\t\t}\n\n\t\t.internet-approval-placeholder-x::after {\n\t\t\ttransform: rotate(-45deg);\n\t\t}\n\n\t.internet-approval-card-tools {\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t}\n\n\t.internet-approval-card-tools-label {\n\t\tfont-size: 1.3rem;\n\t\tfont-weight: 500;\n\t\tcolor: #1a1a1a;\n\t}\n\n\t.internet-approval-role-card {\n\t\tdisplay: flex;\n\t\tflex-direction: row;\n\t\talign-items: stretch;\n\t\tbackground-color: white;\n\t\tcolor: #1a1a1a;\n\t\tborder-radius: 18px;\n\t\tbox-shadow: 0 8px 24px rgba(0, 0, 0, 0.25);\n\t\toverflow: hidden;\n\t\twidth: min(820px, 80vw);\n\t\tmax-width: 100%;\n\t\tmin-height: 0;\n\t}\n\n\t.internet-approval-role-card-image {\n\t\tflex: 0 0 38%;\n\t\tbackground-color: #f3f3f3;\n\t\tdisplay: flex;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\toverflow: hidden;\n\t}\n\n\t\t.internet-approval-role-card-image img {\n\t\t\twidth: 100%;\n\t\t\theight: 100%;\n\t\t\tobject-fit: cover;\n\t\t\tdisplay: block;\n\t\t}\n\n\t.internet-approval-role-card-content {\n\t\tflex: 1 1 auto;\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\tjustify-content: flex-start;\n\t\tpadding: 2vh 2vw;\n\t\tgap: 1.4vh;\n\t\tmin-width: 0;\n\t}\n\n\t.internet-approval-role-card-title {\n\t\tfont-size: 1.4rem;\n\t\tfont-weight: 700;\n\t\tcolor: #1a1a1a;\n\t\tmargin: 0 0 0.4vh 0;\n\t}\n\n\t.internet-approval-role-row {\n\t\tdisplay: flex;\n\t\talign-items: center;\n\t\tgap: 0.9vw;\n\t\tpadding: 1vh 1vw;\n\t\tborder-radius: 999px;\n\t\tcursor: pointer;\n\t\ttransition: background-color 0.15s ease;\n\t\tuser-select: none;\n\t}\n\n\t\t.internet-approval-role-row:hover {\n\t\t\tbackground-color: #f5f5f7;\n\t\t}\n\n\t.internet-approval-role-row-selected {\n\t\tbackground-color: #e9e9ef;\n\t}\n\n\t.internet-approval-role-icon {\n\t\tflex: 0 0 auto;\n\t\twidth: 36px;\n\t\theight: 36px;\n\t\tborder-radius: 999px;\n\t\tbackground-color: #f1f1f4;\n\t\tcolor: #4a4a55;\n\t\tdisplay: flex;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t}\n\n\t\t.internet-approval-role-icon svg {\n\t\t\twidth: 22px;\n\t\t\theight: 22px;\n\t\t}\n\n\t.internet-approval-role-text {\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\tmin-width: 0;\n\t}\n\n\t.internet-approval-role-name {\n\t\tfont-size: 1rem;\n\t\tfont-weight: 600;\n\t\tcolor: #1a1a1a;\n\t\tline-height: 1.2;\n\t}\n\n\t.internet-approval-role-description {\n\t\tfont-size: 0.85rem;\n\t\tcolor: #6a6a75;\n\t\tline-height: 1.2;\n\t}\n\n\t.internet-approval-text {\n\t\tfont-size: 1rem;\n\t\tcolor: #1a1a1a;\n\t\tline-height: 1.4;\n\t\tmargin: 0;\n\t}\n\n\t.internet-approval-radio-list {\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\tgap: 8px;\n\t\tmargin-top: 0.6vh;\n\t}\n\n\t\t.internet-approval-radio-list .e-radio + label,\n\t\t.internet-approval-radio-list .e-radio + label .e-label {\n\t\t\tfont-family: 'Montserrat';\n\t\t\tfont-size: 14px;\n\t\t}\n\n\t\t.internet-approval-radio-list .e-radio:checked + label::before,\n\t\t.internet-approval-radio-list .e-radio:checked:focus + label::before,\n\t\t.internet-approval-radio-list .e-radio:checked:hover + label::before {\n\t\t\tborder-color: #3f3f3f;\n\t\t\tbackground-color: #ffffff;\n\t\t}\n\n\t\t.internet-approval-radio-list .e-radio:checked + label::after,\n\t\t.internet-approval-radio-list .e-radio:checked:focus + label::after,\n\t\t.internet-approval-radio-list .e-radio:checked:hover + label::after {\n\t\t\tbackground-color: #3f3f3f;\n\t\t\tcolor: #3f3f3f;\n\t\t}\n\n\t\t.internet-approval-radio-list .e-radio + label .e-ripple-element {\n\t\t\tbackground-color: #3f3f3f;\n\t\t}\n\n\t.internet-approval-buttons {\n\t\tdisplay: flex;\n\t\tjustify-content: flex-end;\n\t\tmargin-top: auto;\n\t}\n\n\t.internet-approval-ok-button.e-btn {\n\t\tmin-width: 110px;\n\t\tpadding: 0.8vh 1.6vw;\n\t\tfont-family: 'Montserrat';\n\t\tfont-size: 14px;\n\t\tfont-weight: 600;\n\t\tcolor: #ffffff;\n\t\tbackground-color: #000000;\n\t\tborder: none;\n\t\tborder-radius: 999px;\n\t\tcursor: pointer;\n\t\ttransition: background-color 0.15s ease, opacity 0.15s ease;\n\t}\n\n\t\t.internet-approval-ok-button.e-btn:hover:not([disabled]),\n\t\t.internet-approval-ok-button.e-btn:focus:not([disabled]) {\n\t\t\tbackground-color: #1a1a1a;\n\t\t\tcolor: #ffffff;\n\t\t}\n\n\t\t.internet-approval-ok-button.e-btn[disabled],\n\t\t.internet-approval-ok-button.e-btn.e-disabled {\n\t\t\tbackground-color: #a8a8b5;\n\t\t\tcolor: #ffffff;\n\t\t\tcursor: not-allowed;\n\t\t\topacity: 1;\n\t\t}\n\n</style>";

    /// <summary>
    /// Sequence numbers are fixed per source position, not counted at run time. This lets the
    /// renderer match frames between renders and update only the Disabled flag and the radio state
    /// when the selection changes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Rendered with no parameters.
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n\n");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "internet-approval-page");
        // Static markup strings become single frames. The renderer never diffs inside them, so the
        // logo and text cost nothing on re-render.
        builder.AddMarkupContent(4, "<img class=\"internet-approval-page-logo\" src=\"images/DallerelLogoWelcome.png\" alt=\"Dallerel\">\n\n\t");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "internet-approval-page-inner");
        builder.AddMarkupContent(7, "<div class=\"internet-approval-page-header\"><h1 class=\"internet-approval-welcome-title\">Welcome to Dallerel Encoder Studio ™</h1></div>\n\n\t\t");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "internet-approval-top-row");

        // Opens the card: an image column plus a content column, which holds the heading, text,
        // radio list and button.
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "internet-approval-role-card");
        builder.AddMarkupContent(12, "<div class=\"internet-approval-role-card-image\"><img src=\"images/Industry.jfif\" alt></div>\n\t\t\t\t");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "internet-approval-role-card-content");
        builder.AddMarkupContent(15, "<h2 class=\"internet-approval-role-card-title\">Allow Internet Access?</h2>\n\n\t\t\t\t\t");
        builder.AddMarkupContent(16, "<p class=\"internet-approval-text\">\n\t\t\t\t\t\tThis app runs offline by default. To fetch the latest data, it needs to connect to an external source Welvadex.com.\n\t\t\t\t\t</p>\n\n\t\t\t\t\t");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "internet-approval-radio-list");
        // Each option takes a block of seven sequence numbers (19–25, 27–33, 35–41). The markup
        // between options uses the gaps, so no two frames at this level share a number.
        AddApprovalOption(builder, 19, "Always Allow", "Allow");
        builder.AddMarkupContent(26, "\n\t\t\t\t\t\t");
        AddApprovalOption(builder, 27, "Connect Once", "Once");
        builder.AddMarkupContent(34, "\t\t\t\t\t\t\n\t\t\t\t\t\t");
        AddApprovalOption(builder, 35, "Stay Offline", "Offline");
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n\n\t\t\t\t\t");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "internet-approval-buttons");
        builder.OpenComponent<SfButton>(45);
        builder.AddComponentParameter(46, "CssClass", "internet-approval-ok-button");
        // True while the field is "" or null. After a radio's CheckedChanged sets the field, this
        // component re-renders and the button becomes enabled.
        builder.AddComponentParameter(47, "Disabled", string.IsNullOrEmpty(selectedInternetApproval));
        // The callback is created with this component as receiver, so Blazor re-renders the page
        // after OnButtonOK completes. OnButtonOK checks the empty selection itself as well, so a
        // click that reaches it while disabled does nothing.
        builder.AddComponentParameter(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonOK));
        // The button's label is passed as a child-content fragment. Its sequence number 50 lives
        // in the fragment's own builder, not in this one.
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(50, "\n\t\t\t\t\t\t\tConfirm\n\t\t\t\t\t\t");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The five closes run innermost first: role-card content, role card, top row, inner grid,
        // outer page div. The radio list and button row were already closed above. If these calls
        // become unbalanced, the tree will not match the markup the stylesheet expects.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(51, "\n\n\n\n\n");
        // Placed after the page div, so the style element is a sibling of the page and not inside
        // the fixed-position panel.
        builder.AddMarkupContent(52, PageStyle);
    }

    /// <summary>
    /// Wraps one radio in its own region. Inside it, sequence numbers restart at 0, so the same
    /// helper can be called several times without its frames clashing. The sequence argument only
    /// places the region in the parent tree.
    /// </summary>
    private void AddApprovalOption(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SfRadioButton<string>>(0);
        // The same Name for all three radios makes them one group, so picking one clears the
        // others.
        builder.AddComponentParameter(1, "Name", "internet-approval");
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "Value", value);
        // Every radio gets the same current selection. The one whose Value equals it shows as
        // checked; for example, a field value of "Once" checks only "Connect Once".
        builder.AddComponentParameter(4, "Checked", selectedInternetApproval);
        // Writes the picked option's Value ("Allow", "Once" or "Offline") into the shared field,
        // which both the Disabled flag and OnButtonOK's switch read.
        builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, (string selected) => selectedInternetApproval = selected));
        // Names the field being bound, alongside the value and change callback, as Blazor's
        // two-way binding pattern does.
        builder.AddComponentParameter(6, "CheckedExpression", (Expression<Func<string>>)(() => selectedInternetApproval));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// A private RenderModeAttribute subclass. Applying it to the page gives the page interactive
    /// server rendering. Without an interactive mode, the radio and button callbacks would never
    /// run.
    /// </summary>
    private sealed class InteractiveServerModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}

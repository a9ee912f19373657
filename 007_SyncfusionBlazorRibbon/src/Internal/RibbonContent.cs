/*
 * Renders the content area of one ribbon tab as a div holding one wrapper div per group of the
 * tab. A group that is both collapsed and collapsible is shown as a vertical drop-down button
 * whose popup hosts a RibbonGroupContainer; any other group hosts its container in place. Each
 * drop-down button is captured into classicGroupDDBRefs by group ID. Its Opened and Closed
 * callbacks pass that button's dataId to the Ribbon's overflow-popup document-click handler. Its
 * OnClose callback cancels the close while Ribbon.canOverflowDDBClose is true.
 */
namespace Syncfusion.Blazor.Ribbon.Internal
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Timers;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor;
    using Syncfusion.Blazor.SplitButtons;
    using Syncfusion.Blazor.Data;

    /// <summary>
    /// Represents the content area of a single ribbon tab.
    /// </summary>
    public class RibbonContent : SfOwningComponentBase
    {
        /// <summary>
        /// Defines the ribbon tab.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonTab Tab { get; set; }

        /// <summary>
        /// Identifies ribbon component, and value will be assigned automatically when this content is placed inside Ribbon tag.
        /// </summary>
        [CascadingParameter]
        public SfRibbon Ribbon { get; set; }

        /// <summary>
        /// Not read during rendering; OnParametersSet keeps it non-null even when a parent passes
        /// null.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<RibbonTab> Tabs { get; set; } = new List<RibbonTab>();

        /// <summary>
        /// Overwritten by every group container's reference capture, so it holds whichever
        /// container was captured last, not one per group.
        /// </summary>
        internal RibbonGroupContainer groupContainer { get; set; }
        /// <summary>
        /// Keyed by Group.ID; the Opened and Closed callbacks look up the button here to read its
        /// dataId.
        /// </summary>
        internal Dictionary<string, SfDropDownButton> classicGroupDDBRefs = new Dictionary<string, SfDropDownButton>();

        /// <summary>
        /// Sets Cancel from the flag, so a true flag keeps the popup open and false lets the close
        /// proceed; null args are ignored.
        /// </summary>
        private static void HandleOverflowPopupBeforeOpenClose(BeforeOpenCloseMenuEventArgs args, bool canOverflowDDBClose = false)
        {
            if (args == null)
            {
                return;
            }

            args.Cancel = canOverflowDDBClose;
        }

        /// <summary>
        /// Overrides the OnParametersSet method
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // An explicit null parameter replaces the field initializer, so this restores an empty
            // list before anything reads it.
            this.Tabs ??= new List<RibbonTab>();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops references to the captured container and the tab; base disposal runs only
                // on this disposing path.
                groupContainer = null;
                Tab = null;

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Renders the tab content markup.
        /// </summary>
        /// <param name="builder">The rendertreebuilder is used to frame the child content</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", Tab.ID + "_content");
            // When the tab is not disabled the class ends with a trailing space, which is harmless
            // in a class list.
            builder.AddAttribute(2, "class", Tab.CssClass + " e-ribbon-tab-item " + (Tab.isDisabled ? "e-disabled" : ""));

            for (int i = 0; i < Tab.Groups?.Count; i++)
            {
                RibbonGroup Group = Tab.Groups[i];
                string emptyCollectionCssClass = string.Empty;

                // The loop does not stop at the first match: the group gets the empty-collection
                // class once, whether one or every collection has null Items.
                for (int j = 0; j < Group.Collections?.Count; j++)
                {
                    RibbonCollection Collection = Group.Collections[j];
                    if (Group.Collections[j].Items == null)
                    {
                        emptyCollectionCssClass = "e-ribbon-emptyCollection";
                    }
                }

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "id", Group.ID);
                builder.AddAttribute(5, "class", Group.CssClass + " e-ribbon-group " + emptyCollectionCssClass + " " + (Group.IsDisabled ? "e-disabled" : ""));

                // Both flags must be true for the popup form; collapsed but not collapsible groups
                // still render inline.
                if (Group.IsCollapsed == true && Group.IsCollapsible == true)
                {
                    // Marks that the group is hosted in the overflow popup; the inline path below
                    // resets it to false.
                    Group.removeShrink = true;
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "id", Group.ID + "_overflow_container");
                    builder.AddAttribute(8, "class", "e-ribbon-group-overflow e-ribbon-large-item");
                    builder.OpenComponent<SfDropDownButton>(9);
                    builder.AddComponentParameter(10, "id", Group.ID + "_overflow_dropdown");
                    builder.AddComponentParameter(11, nameof(SfDropDownButton.Content), Group.HeaderText);
                    builder.AddComponentParameter(12, nameof(SfDropDownButton.IconCss), Group.GroupIconCss);
                    builder.AddComponentParameter(13, nameof(SfDropDownButton.IconPosition), SplitButtonIconPosition.Bottom);
                    builder.AddComponentParameter(14, nameof(SfDropDownButton.CssClass), "e-vertical e-ribbon-group-overflow-ddb");
                    // The events child attaches open/close handlers to the drop-down button that
                    // contains it.
                    builder.AddAttribute(15, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<DropDownButtonEvents>(16);
                        __builder2.AddComponentParameter(17, nameof(DropDownButtonEvents.Opened), EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () =>
                        {
                            return Ribbon.HandleDocClickListenerForOverflowPopup(Group.ID, classicGroupDDBRefs[Group.ID].dataId, false);
                        }));
                        __builder2.AddComponentParameter(18, nameof(DropDownButtonEvents.Closed), EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () =>
                        {
                            return Ribbon.HandleDocClickListenerForOverflowPopup(Group.ID, classicGroupDDBRefs[Group.ID].dataId, true);
                        }));
                        // Runs before the popup closes, so setting Cancel there keeps it open.
                        __builder2.AddComponentParameter(19, nameof(DropDownButtonEvents.OnClose), EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, (BeforeOpenCloseMenuEventArgs args) =>
                        {
                            HandleOverflowPopupBeforeOpenClose(args, Ribbon.canOverflowDDBClose);
                        }));
                        __builder2.CloseComponent();
                    }));
                    // The popup hosts the same container the inline path renders, so a collapsed
                    // group shows the same items, only inside the popup.
                    builder.AddAttribute(20, nameof(SfDropDownButton.PopupContent), (RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<RibbonGroupContainer>(21);
                        __builder2.AddComponentParameter(22, nameof(RibbonGroupContainer.Tab), Tab);
                        __builder2.AddComponentParameter(23, nameof(RibbonGroupContainer.Group), Group);
                        __builder2.AddComponentReferenceCapture(24, __value => { groupContainer = ((RibbonGroupContainer)__value); });
                        __builder2.CloseComponent();
                    }));
                    // Re-renders overwrite the entry for the same group ID rather than adding
                    // another one.
                    builder.AddComponentReferenceCapture(25, __value => { classicGroupDDBRefs[Group.ID] = ((SfDropDownButton)__value); });
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    Group.removeShrink = false;
                    builder.OpenComponent<RibbonGroupContainer>(26);
                    builder.AddComponentParameter(27, nameof(RibbonGroupContainer.Tab), Tab);
                    builder.AddComponentParameter(28, nameof(RibbonGroupContainer.Group), Group);
                    // A key of group ID plus "grp" lets the renderer match each inline container
                    // to its group when groups are added, removed or reordered.
                    builder.SetKey(Group.ID + "grp");
                    builder.AddComponentReferenceCapture(29, __value => { groupContainer = ((RibbonGroupContainer)__value); });
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}

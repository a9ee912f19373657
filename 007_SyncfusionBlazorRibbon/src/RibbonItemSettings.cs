/*
 * Settings components of the button, check box, colour picker and combo box items. Each one
 * follows the pattern of the drop-down settings: it is declared inside a RibbonItem, hands itself
 * to that item once it initializes and drops the link on disposal. Nothing here renders markup or
 * raises the callbacks; RibbonItemContainer reads these objects to render the item and raises
 * their events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// Button settings.
    /// </summary>
    public class RibbonButtonSettings : SfOwningComponentBase
    {
        [CascadingParameter]
        [JsonIgnore]
        internal RibbonItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the text of the button; not shown at the small size.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the CSS class of the button's icon.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the CSS class of the button.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether the button has the primary style.
        /// </summary>
        [Parameter] public bool IsPrimary { get; set; }

        /// <summary>
        /// Gets or sets whether the button toggles between an active and a normal state on click.
        /// </summary>
        [Parameter] public bool IsToggle { get; set; }

        /// <summary>
        /// Raised when the button is clicked.
        /// </summary>
        [Parameter] public EventCallback<MouseEventArgs> Clicked { get; set; }

        /// <summary>
        /// Specifies attributes for the button element.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonButtonSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            Parent?.UpdateButtonSettings(this);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.Parent = null;
            }
        }
    }

    /// <summary>
    /// Check box settings.
    /// </summary>
    public class RibbonCheckBoxSettings : SfOwningComponentBase
    {
        [CascadingParameter]
        [JsonIgnore]
        internal RibbonItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the label of the check box.
        /// </summary>
        [Parameter] public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether the check box is checked.
        /// </summary>
        [Parameter] public bool Checked { get; set; }

        /// <summary>
        /// Gets or sets the event callback for Checked property change.
        /// </summary>
        [Parameter] public EventCallback<bool> CheckedChanged { get; set; }

        /// <summary>
        /// Gets or sets the CSS class of the check box.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Raised when the checked state changes.
        /// </summary>
        [Parameter] public EventCallback<Syncfusion.Blazor.Buttons.ChangeEventArgs<bool>> ValueChange { get; set; }

        /// <summary>
        /// Specifies attributes for the check box.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonCheckBoxSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            Parent?.UpdateCheckBoxSettings(this);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.Parent = null;
            }
        }
    }

    /// <summary>
    /// Colour picker settings.
    /// </summary>
    public class RibbonColorPickerSettings : SfOwningComponentBase
    {
        [CascadingParameter]
        [JsonIgnore]
        internal RibbonItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the selected colour (a hex value such as #008000ff).
        /// </summary>
        [Parameter] public string Value { get; set; } = "#008000ff";

        /// <summary>
        /// Gets or sets the event callback for Value property change.
        /// </summary>
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Gets or sets the label shown beside the picker in the overflow popup.
        /// </summary>
        [Parameter] public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the CSS class of the picker.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Raised when a colour is chosen.
        /// </summary>
        [Parameter] public EventCallback<ColorPickerSelectedEventArgs> ValueChange { get; set; }

        /// <summary>
        /// Specifies attributes for the picker.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonColorPickerSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            Parent?.UpdateColorPickerSettings(this);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.Parent = null;
            }
        }
    }

    /// <summary>
    /// Combo box settings.
    /// </summary>
    public class RibbonComboBoxSettings : SfOwningComponentBase
    {
        [CascadingParameter]
        [JsonIgnore]
        internal RibbonItem Parent { get; set; }

        /// <summary>
        /// Gets or sets the items of the list.
        /// </summary>
        [Parameter] public IEnumerable<object> DataSource { get; set; }

        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        [Parameter] public string Value { get; set; }

        /// <summary>
        /// Gets or sets the event callback for Value property change.
        /// </summary>
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Gets or sets the item member shown as text; the item itself when empty.
        /// </summary>
        [Parameter] public string TextField { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the item member used as value; the item itself when empty.
        /// </summary>
        [Parameter] public string ValueField { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the text shown while nothing is selected.
        /// </summary>
        [Parameter] public string Placeholder { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the label shown beside the combo box in the overflow popup.
        /// </summary>
        [Parameter] public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the width of the combo box.
        /// </summary>
        [Parameter] public string Width { get; set; } = "150px";

        /// <summary>
        /// Gets or sets the height of the list popup.
        /// </summary>
        [Parameter] public string PopupHeight { get; set; } = "300px";

        /// <summary>
        /// Gets or sets whether typed text filters the list.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; }

        /// <summary>
        /// Gets or sets the CSS class of the combo box.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Raised after the selected value changed.
        /// </summary>
        [Parameter] public EventCallback<ComboBoxChangeEventArgs> ValueChange { get; set; }

        /// <summary>
        /// Raised before an item is selected; Cancel keeps the current value.
        /// </summary>
        [Parameter] public EventCallback<ComboBoxSelectEventArgs> Select { get; set; }

        /// <summary>
        /// Raised when the typed filter text changes.
        /// </summary>
        [Parameter] public EventCallback<ComboBoxFilterEventArgs> Filtering { get; set; }

        /// <summary>
        /// Raised before the list opens; Cancel keeps it closed.
        /// </summary>
        [Parameter] public EventCallback<ComboBoxPopupOpenEventArgs> PopupOpening { get; set; }

        /// <summary>
        /// Raised after the list closed.
        /// </summary>
        [Parameter] public EventCallback<ComboBoxPopupClosedEventArgs> PopupClosed { get; set; }

        /// <summary>
        /// Specifies attributes for the combo box.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonComboBoxSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            Parent?.UpdateComboBoxSettings(this);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.Parent = null;
            }
        }
    }
}

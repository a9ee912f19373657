/*
 * The data exchanged with the combo box's script: KeyActions comes from the script's key handling
 * (KeyActionHandler), ClientProperties goes to it when the input is set up and when the popup is
 * placed or closed.
 */
namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// A key action sent by the script.
    /// </summary>
    public class KeyActions
    {
        /// <summary>
        /// The action name: up, down, home, end, space, open, enter, hide, tab, close or escape.
        /// </summary>
        public string Action { get; set; }
    }

    /// <summary>
    /// The settings the script needs to size, place and enable the popup and the input.
    /// </summary>
    public class ClientProperties
    {
        public bool EnableRtl { get; set; }

        public double ZIndex { get; set; }

        public string PopupHeight { get; set; }

        public string PopupWidth { get; set; }

        public string Width { get; set; }

        public bool Enabled { get; set; }

        public bool AllowFiltering { get; set; }

        /// <summary>
        /// The value as text, or null when there is none.
        /// </summary>
        public string Value { get; set; }
    }
}

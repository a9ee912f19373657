/*
 * The event arguments that SfMultiColumnComboBox raises: item selection (OnValueSelect, also used
 * by the front end's port picker), value change, popup opening and closing, filtering, custom
 * values, and the begin and end of a data action. Cancel flags are read back by the component
 * after the handler returns.
 */
using System.Collections.Generic;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// Arguments of OnValueSelect, raised when a row of the popup is being selected.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class ValueSelectEventArgs<T>
    {
        /// <summary>
        /// The item of the row being selected.
        /// </summary>
        public T ItemData { get; set; }

        /// <summary>
        /// True when the selection comes from the user.
        /// </summary>
        public bool IsInteracted { get; set; }

        /// <summary>
        /// Set to true to stop the selection.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of ValueChange, raised when the committed value has changed.
    /// </summary>
    /// <typeparam name="TValue">The value type.</typeparam>
    /// <typeparam name="TItem">The item type.</typeparam>
    public class ValueChangeEventArgs<TValue, TItem>
    {
        /// <summary>
        /// The new value.
        /// </summary>
        public TValue Value { get; set; }

        /// <summary>
        /// The item of the new value.
        /// </summary>
        public TItem ItemData { get; set; }

        /// <summary>
        /// The item of the previous value.
        /// </summary>
        public TItem PreviousItemData { get; set; }

        /// <summary>
        /// True when the change comes from the user.
        /// </summary>
        public bool IsInteracted { get; set; }
    }

    /// <summary>
    /// Arguments of PopupOpening.
    /// </summary>
    public class PopupOpeningEventArgs
    {
        /// <summary>
        /// Set to true to keep the popup closed.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of PopupClosing; the same instance is passed to PopupClosed.
    /// </summary>
    public class PopupClosingEventArgs
    {
        /// <summary>
        /// Set to true to keep the popup open.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of Filtering, raised when the typed text is about to filter the popup.
    /// </summary>
    public class FilteringEventArgs
    {
        /// <summary>
        /// The typed text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Set to true to stop the built-in filter.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Set to true to skip the built-in filter, for example after calling FilterAsync.
        /// </summary>
        public bool PreventDefaultAction { get; set; }
    }

    /// <summary>
    /// Arguments of CustomValueUpdate, raised when typed text matches no item and custom values
    /// are allowed.
    /// </summary>
    /// <typeparam name="TItem">The item type.</typeparam>
    public class CustomValueUpdateEventArgs<TItem>
    {
        /// <summary>
        /// The typed text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The item to use for the text; when left unset, one is built from the text.
        /// </summary>
        public TItem Item { get; set; }
    }

    /// <summary>
    /// Arguments of OnActionBegin, raised before data is loaded.
    /// </summary>
    public class ActionBeginEventArgs
    {
        /// <summary>
        /// The query that will be run.
        /// </summary>
        public Query Query { get; set; }

        /// <summary>
        /// Set to true to stop the action.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of OnActionComplete, raised after data has been loaded.
    /// </summary>
    /// <typeparam name="TItem">The item type.</typeparam>
    public class ActionCompleteEventArgs<TItem>
    {
        /// <summary>
        /// The loaded items.
        /// </summary>
        public IEnumerable<TItem> Result { get; set; }

        /// <summary>
        /// The query that was run.
        /// </summary>
        public Query Query { get; set; }
    }
}

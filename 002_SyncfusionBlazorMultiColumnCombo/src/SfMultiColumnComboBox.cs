/*
 * Implements a combo box whose popup shows the options as rows of a grid, and keeps the typed
 * text, the selected item, Value and Index in step with each other. OnParametersSetAsync compares
 * the parameters with stored copies and sends value, index, data source and query changes through
 * DynamicValueChange and SetGridDataAsync. Those methods fill two lists: GridData holds the rows
 * shown, and MainData holds the unfiltered list kept while filtering. Typed text flows from key-up
 * through a debounced FilteringAction into a new query, while grid row events and script key
 * actions select rows. Every value commit goes through TriggerValueChangeAsync, which writes
 * Value, raises ValueChanged and ValueChange, and updates Index. Opening the popup takes two
 * steps: ShowPopupAsync sets flags, and the next OnAfterRenderAsync asks the script to place the
 * popup, so a render must happen between them.
 */
#region Namespace
using System;
using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Inputs.Internal;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;
using Microsoft.AspNetCore.Components.Forms;
using System.ComponentModel;
using Microsoft.JSInterop;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Dynamic;
using System.Text.Json;
using System.Threading;
using System.Text.RegularExpressions;
#endregion
namespace Syncfusion.Blazor.MultiColumnComboBox
{
    public partial class SfMultiColumnComboBox<TValue, TItem> : SfDataBoundComponent, IMultiColumnComboBox, IInputBase
    {
        /// <summary>
        /// Specifies the content to be placed inside the MultiColumnComboBox.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Defines the localized strings for the specified locale.
        /// </summary>
        [Inject] protected ISyncfusionStringLocalizer Localizer { get; set; }

        /// <summary>
        /// Returns the RenderFragment based on the condition response
        /// </summary>
        private RenderFragment RenderInputAndGridCombined()
        {
            // The returned fragment emits the component's markup (SfMultiColumnComboBox.Render.cs):
            // the child content with the column definitions, the input with its drop-down icon,
            // and the popup with the grid.
            return builder2 =>
            {
                RenderComboBox(builder2);
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The base render runs first, so ChildContent is appended after whatever the base
            // class writes into the tree.
            base.BuildRenderTree(builder);
            RenderInputAndGridCombined()(builder);
        }

        /// <summary>
        /// Renders the selection, paging and grouping settings and the events of the popup grid.
        /// </summary>
        private RenderFragment RenderGridSettings()
        {
            // Builds the settings children of the popup grid: row selection, paging (only with
            // AllowPaging), grouping (only with a group field), and the event bindings that
            // connect grid activity back to this component.
            return builder =>
            {
                int seq = 0;
                builder.OpenComponent<GridSelectionSettings>(seq++);
                // Row mode makes a click select a whole row, which RowSelectingHandlerAsync then
                // turns into a value for the combo box.
                builder.AddAttribute(seq++, "Mode", Grids.SelectionMode.Row);
                builder.CloseComponent();
                if (AllowPaging)
                {
                    builder.OpenComponent<GridPageSettings>(seq++);
                    builder.AddAttribute(seq++, "PageCount", PageCount);
                    builder.AddAttribute(seq++, "PageSize", PageSize);
                    builder.CloseComponent();
                }
                // Grouping is enabled only for a non-blank GroupByField; a whitespace-only name
                // renders no group settings at all.
                if (!string.IsNullOrWhiteSpace(GroupByField))
                {
                    builder.OpenComponent<GridGroupSettings>(seq++);
                    // The grid groups by the single GroupByField column, and the drop area is
                    // hidden so the user cannot change the grouping by dragging headers.
                    builder.AddAttribute(seq++, "Columns", new string[] { GroupByField });
                    builder.AddAttribute(seq++, "ShowDropArea", false);
                    if (GroupTemplate != null)
                    {
                        // Adapts the grid's caption context into a GroupTemplateContext, so
                        // GroupTemplate receives the count, key, field and header text; a context
                        // of any other type renders an empty caption.
                        builder.AddAttribute(seq++, "CaptionTemplate", (RenderFragment<object>)(captionContext => captionBuilder =>
                        {
                            if (captionContext is CaptionTemplateContext caption)
                            {
                                var groupContext = new GroupTemplateContext() { Count = caption.Count, Key = caption.Key, Field = caption.Field, HeaderText = caption.HeaderText };
                                captionBuilder.AddContent(0, GroupTemplate(groupContext));
                            }
                        }));
                    }
                    builder.CloseComponent();
                }
                // Wires the grid events to this component: data bound and page changes re-select
                // the row of the current value, row selecting and selected turn a choice into
                // Value and return focus, and action begin, complete and failure are forwarded to
                // the component's own callbacks.
                builder.OpenComponent<GridEvents<TItem>>(seq++);
                builder.AddAttribute(seq++, "DataBound", EventCallback.Factory.Create<object>(this, DataBoundHandlerAsync));
                builder.AddAttribute(seq++, "OnActionBegin", EventCallback.Factory.Create<ActionEventArgs<TItem>>(this, GridActionBeginHandler));
                builder.AddAttribute(seq++, "OnActionComplete", EventCallback.Factory.Create<ActionEventArgs<TItem>>(this, GridActionCompleteHandler));
                builder.AddAttribute(seq++, "OnActionFailure", EventCallback.Factory.Create<FailureEventArgs>(this, ActionFailureHandler));
                builder.AddAttribute(seq++, "RowSelecting", EventCallback.Factory.Create<RowSelectingEventArgs<TItem>>(this, RowSelectingHandlerAsync));
                builder.AddAttribute(seq++, "RowSelected", EventCallback.Factory.Create<RowSelectEventArgs<TItem>>(this, RowSelectedHandlerAsync));
                builder.AddAttribute(seq++, "PageChanged", EventCallback.Factory.Create<GridPageChangedEventArgs>(this, PageChangedHandlerAsync));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Specifies the ID for the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public string ID { get; set; }

        /// <summary>
        /// Holds the element identifier used for the script calls.
        /// </summary>
        protected string DataId { get; set; }

        /// <summary>
        /// Specifies the value for the MultiColumnComboBox.
        /// </summary>
        [Parameter] public TValue Value { get; set; }

        /// <summary>
        /// Set by FilterAsync. While true, GetQuery skips adding its own text filter, so the query
        /// passed by the caller is used as given.
        /// </summary>
        private bool IsCustomFilteringAction { get; set; }

        private bool IsActionFailed { get; set; }

        /// <summary>
        /// When true, HidePopupAsync puts focus back on the input after closing. Hide sets it from
        /// its argument for one call and then sets it back to true.
        /// </summary>
        private bool PersistFocus { get; set; }

        /// <summary>
        /// Specifies the componentValue for the MultiColumnComboBox.
        /// </summary>
        private TValue componentValue { get; set; }
        /// <summary>
        /// Contains the boolean value whether the main list has updated or not.
        /// </summary>
        private bool IsMainDataUpdated { get; set; }

        /// <summary>
        /// Gate for FilterKeyUpHandler and FilteringAction. InputHandlerAsync sets it when the text
        /// actually changes, and FilterKeyUpHandler and FilteringAction clear it, so key-ups that
        /// do not edit the text, such as arrow keys, never start a filter.
        /// </summary>
        private bool IsValidFilterAction { get; set; }

        /// <summary>
        /// Set once a filter has just refilled GridData. It tells the following ShowPopupAsync not
        /// to load the data again, and ShowPopupAsync resets it.
        /// </summary>
        private bool IsKeyAction { get; set; }

        /// <summary>
        /// Specifies the index value.
        /// </summary>
        [Parameter] public int? Index { get; set; }

        /// <summary>
        /// Stores the Index value
        /// </summary>
        private int? index { get; set; }

        /// <summary>
        /// Contains entered search typed string value.
        /// </summary>
        private string TypedString { get; set; }

        /// <summary>
        ///  Specifies the data source for the MultiColumnComboBox.
        /// </summary>
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }

        /// <summary>
        /// Stores the Data source
        /// </summary>
        private IEnumerable<TItem> dataSource { get; set; }

        /// <summary>
        /// Specifies a query that select data from the data source.
        /// </summary>
        [Parameter] public Query Query { get; set; }

        /// <summary>
        /// Holds the dynamic property binding field settings.
        /// </summary>
        private FieldSettingsModel Fields{ get; set; }

        /// <summary>
        /// Holds the Query
        /// </summary>
        private Query query { get; set; }

        /// <summary>
        /// Specifies the query applied on load
        /// </summary>
        private Query GetQuery(Query query)
        {
            // The argument query takes precedence over the Query parameter, and an empty query is
            // used when neither exists. This choice is made the same way in both branches below;
            // only the filtering branch adds a where clause.
            Query ComboBoxQuery = new Query();
            try
            {
                // A text filter is added only when filtering is on and the request did not come
                // from FilterAsync.
                if (AllowFiltering && !IsCustomFilteringAction)
                {
                    if(query != null)// override query for avoid duplicate queries execution while lazy load.
                    {
                        ComboBoxQuery = CloneQuery(query);
                    }
                    else if(Query != null)// use custom query if query not exist.
                    {
                        ComboBoxQuery = CloneQuery(Query);
                    }
                    else
                    {
                        ComboBoxQuery = new Query();
                    }
                    // With no typed text the operator falls back to contains. Otherwise it is the
                    // FilterType name in lower case, which is the form the switch in
                    // ExecuteSimpleQuery compares against.
                    string data = string.IsNullOrEmpty(TypedString) ? "contains" : this.FilterType.ToString().ToLower(CultureInfo.CurrentCulture);
                    // isObject is false only for a primitive item type without a data manager. In
                    // that case IsFlat stays empty, so the filter targets the item itself rather
                    // than a named field.
                    var isObject = !DataManager.IsDataManager && IsPrimitiveDataType() ? false : true;
                    var IsFlat = !string.IsNullOrEmpty(Fields?.Text) && isObject ? Fields?.Text : "";
                    // The typed text is applied only once main data has been loaded. Before that
                    // the clause carries an empty value, which ExecuteSimpleQuery treats as no
                    // filter, so the first load of MainData is unfiltered.
                    string search = !string.IsNullOrEmpty(TypedString) && IsMainDataUpdated ? TypedString : "";
                    // A dotted field path such as Address.City is wrapped in a complex
                    // or-predicate with a single child predicate, while a plain field name is
                    // added as a direct where clause.
                    var Field = IsFlat.Split('.').Length > 1;
                    if (Field)
                    {
                        var whereNestedFilter = new List<WhereFilter>() {
                            new WhereFilter {
                                Field = IsFlat,
                                Operator = data,
                                value = search,
                                IgnoreCase = IgnoreCase
                             }
                          };

                        ComboBoxQuery.Where(new WhereFilter
                        {
                            Condition = "or",
                            IsComplex = true,
                            predicates = whereNestedFilter
                        });
                    }
                    else
                    {
                        //To build the core query before ordering the data based on SortOrder
                        ComboBoxQuery.Where(new WhereFilter
                        {
                            Field = IsFlat,
                            Operator = data,
                            value = search,
                            IgnoreCase = IgnoreCase
                        });
                    }
                }
                else
                {
                    //To override query for avoid duplicate queries execution while lazy load.
                    if (query != null)
                    {
                        ComboBoxQuery = CloneQuery(query);
                    }// To add the additional custom query with core query
                    else if (Query != null)
                    {
                        ComboBoxQuery = CloneQuery(Query);
                    }
                    else
                    {
                        ComboBoxQuery = new Query();
                    }
                }
            }
            catch (ArgumentException argEx)
            {
                // Argument errors are logged and the query built so far is returned to the caller.
                Console.WriteLine("Argument error: " + argEx.Message);
            }
            catch (InvalidOperationException invOpEx)
            {
                Console.WriteLine("Invalid operation: " + invOpEx.Message);
            }
            catch (Exception ex)
            {
                // Any exception other than argument and invalid-operation errors is logged and
                // then rethrown to the caller.
                Console.WriteLine("Unexpected error: " + ex.Message);
                throw;
            }
            return ComboBoxQuery;
        }

        /// <summary>
        ///  Specifies whether the list filtering is performed dynamically for the MultiColumnComboBox text change.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; } = false;

        /// <summary>
        ///  Specifies whether to allow new custom value.
        /// </summary>
        [Parameter] public bool AllowCustom { get; set; } = false;

        /// <summary>
        /// Specifies the delay given for filter action to trigger the filter event and search the typed string in list items.
        ///  <para> Based on the DebounceDelay value, the search delay will be adjusted.
        /// </para>
        /// </summary>
        [Parameter] public int DebounceDelay { get; set; } = 300;

        /// <summary>
        /// filter type refers to the behavior of how the data is filtered.
        /// </summary>
        [Parameter] public FilterType FilterType { get; set; }

        /// <summary>
        /// Specifies whether the MultiColumnComboBox component allows sorting by multiple columns.
        /// </summary>
        [Parameter] public bool AllowMultiSorting { get; set; } = false;

        /// <summary>
        /// Specifies the placeholder for the MultiColumnComboBox.
        /// </summary>
        [Parameter] public string Placeholder { get; set; } = string.Empty;

        /// <summary>
        /// Setting a value true for the allowSorting Property allows the user to sort the columns.
        /// <para>By default the property value is set to <b>true</b> than the column can sort by the users. Otherwise its not allowed.</para>
        /// </summary>
        [Parameter] public bool AllowSorting { get; set; } = true;

        /// <summary>
        ///  Specifies whether the columns of the popup grid can be resized.
        /// </summary>
        [Parameter] public bool AllowColumnResizing { get; set; }

        /// <summary>
        ///  Specifies whether paging is enabled in the MultiColumnComboBox popup.
        /// </summary>
        [Parameter] public bool AllowPaging { get; set; } = false;

        /// <summary>
        /// Specifies the width of the MultiColumnComboBox component component. By default, it sets the width of the component to auto, 
        /// and resizes based on the width of its parent container.
        /// </summary>
        [Parameter] public string Width { get; set; } = "100%";

        /// <summary>
        /// Specifies popup width of the MultiColumnComboBox component component. By default, it sets the width of the popup to auto.
        /// </summary>
        [Parameter] public string PopupWidth{ get; set; } = "100%";

        /// <summary>
        /// Specifies popup height of the MultiColumnComboBox component component.
        /// </summary>
        [Parameter] public string PopupHeight { get; set; } = "300px";

        /// <summary>
        /// Shows or hides the clear button. When set to true, the clear icon will be displayed.
        /// </summary>
        [Parameter] public bool ShowClearButton { get; set; } = true;

        /// <summary>
        /// Specifies the float label types. 
        /// </summary>
        [Parameter] public FloatLabelType FloatLabelType { get; set; } = FloatLabelType.Never;

        /// <summary>
        /// Appends single/multiple CSS classes to the root element of the MultiColumnComboBox, enabling custom style for the component.
        /// </summary>
        [Parameter] public string  CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the field of the data item that is used as the value.
        /// </summary>
        [Parameter] public string ValueField { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the field of the data item that is shown as the text.
        /// </summary>
        [Parameter] public string TextField { get; set; } = string.Empty;

        /// <summary>
        /// Defines the group field based on which the options are to be grouped in the popup.
        /// </summary>
        [Parameter] public string GroupByField { get; set; } = string.Empty;

        /// <summary>
        /// Holds the previous value field.
        /// </summary>
        private string valueField { get; set; }

        /// <summary>
        /// Holds the previous text field.
        /// </summary>
        private string textField { get; set; }

        /// <summary>
        /// Holds the previous group field.
        /// </summary>
        private string groupByField { get; set; }

        /// <summary>
        /// Provides option to cuztomize headrer and caption of grouping text.
        /// </summary>
        [Parameter] public RenderFragment<object> GroupTemplate { get; set; }

        /// <summary>
        /// Specifies whether to display the no records message and action failure message.
        /// </summary>
        [Parameter] public RenderFragment NoRecordsTemplate { get; set; }

        /// <summary>
        /// Specifies whether to display the dynamic footer in MultiColumnComboBox popup.
        /// </summary>
        [Parameter] public RenderFragment<FooterTemplateContext> FooterTemplate { get; set; }

        /// <summary>
        /// Specifies the template shown when the data action fails.
        /// </summary>
        [Parameter] public RenderFragment ActionFailureTemplate { get; set; }

        /// <summary>
        ///  Used to add the attribute like category, value type, and etc to customize the component.
        /// </summary>
        [Parameter] public Dictionary<string,object> HtmlAttributes { get; set; }

        /// <summary>
        /// Holds the additional attributes applied to the input element.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> InputAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Specifies the z-index of the popup.
        /// </summary>
        [Parameter] public double ZIndex { get; set; } = 1000;

        /// <summary>
        /// Specifies lines of various style and thickness, uses to decorate the grid.
        /// </summary>
        [Parameter] public GridLine GridLines { get; set; } = GridLine.Default;

        /// <summary>
        /// Specifies whether to display all the records present in the component at a time or not.
        /// </summary>
        [Parameter] public bool EnableVirtualization { get; set; } = false;

        /// <summary>
        /// Specifies the number of records to include within each round of load or scroll action.
        /// </summary>
        [Parameter] public int PageSize { get; set; } = 12;

        /// <summary>
        /// Specifies the initial maximum number of pages to be displayed.
        /// </summary>
        [Parameter] public int PageCount { get; set; } = 8;

        /// <summary>
        /// Specifies the height of row.
        /// </summary>
        [Parameter] public double RowHeight { get; set; }

        /// <summary>
        /// Specifies whether to display the alternative row with different background.
        /// </summary>
        [Parameter] public bool EnableAltRow { get; set; } = false;

        /// <summary>
        /// Specifies whether the text of the grid cells is wrapped.
        /// </summary>
        [Parameter] public bool EnableTextWrap { get; set; }

        /// <summary>
        /// Specifies the part of the grid whose text is wrapped.
        /// </summary>
        [Parameter] public TextWrapElement TextWrapElement { get; set; }

        /// <summary>
        /// Specifies how the overflowing cell text is displayed.
        /// </summary>
        [Parameter] public TextOverflowMode TextOverflowMode { get; set; } = TextOverflowMode.Ellipsis;

        /// <summary>
        /// Specifies the cssClass persists.
        /// </summary>
        private string cssClass { get; set; }

        /// <summary>
        /// Specifies whether the MultiColumnComboBox component is in disable or not.
        /// </summary>
        [Parameter] public bool Disabled { get; set; }

        /// <summary>
        /// Specifies whether the MultiColumnComboBox component is in readOnly or not.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; }

        /// <summary>
        /// Specifies the readOnly persists.
        /// </summary>
        private bool readOnly { get; set; }

        /// <summary>
        /// Specifies whether to persist the MultiColumnComboBox component while posting to server.
        /// </summary>
        [Parameter] public bool EnablePersistence { get; set; } = false;

        /// <summary>
        /// Holds the Popups Container
        /// </summary>
        private string PopupContainer { get; set; } = "e-multicolumn-list e-popup e-lib e-control";

        /// <summary>
        /// Holds the input element aria label
        /// </summary>
        private string PopupAriaLabel { get; set; } = "multicolumncombobox";

        /// <summary>
        /// Holds the popup content
        /// </summary>
        private string PopupContent { get; set; } = "e-popup-content";

        /// <summary>
        /// Enables the MultiColumnComboBox popup dynamically by assigning its ID to this property (HTML or CSS based selector)
        /// </summary>
        [Parameter] public string AppendTo { get; set; }

        /// <summary>
        /// Holds the previous popup target.
        /// </summary>
        private string appendTo { get; set; }

        /// <summary>
        ///Holds the popup element 
        /// </summary>
        private ElementReference PopupHolderElement { get; set; }
        
        /// <summary>
        /// Holds the popup element 
        /// </summary>
        private ElementReference PopupElement { get; set; }

        /// <summary>
        /// Specifies whether the filtering ignores the case of the text.
        /// </summary>
        [Parameter] public bool IgnoreCase { get; set; } = true;
        
        /// <summary>
        /// Specifies whether the right-to-left mode is enabled.
        /// </summary>
        private bool EnableRtl { get; set; }

        /// <summary>
        /// Get the service object using dependency injection.
        /// </summary>
        [Inject] private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Holds the options data
        /// </summary>
        private IEnumerable<TItem> GridData { get; set; }

        /// <summary>
        /// Holds the actual data.
        /// </summary>
        private IEnumerable<TItem> MainData { get; set; }

        /// <summary>
        /// The rows a load takes: with AllowPaging all of them (0), which the grid's pager pages
        /// through; otherwise PageSize, and PageSize more each time the popup is scrolled to its
        /// end (PopupScrollEndAsync).
        /// </summary>
        private int TakeCount => AllowPaging ? 0 : Math.Max(PageSize, LoadedCount);

        /// <summary>
        /// The rows loaded so far plus PageSize, set when the popup is scrolled to its end.
        /// </summary>
        private int LoadedCount { get; set; }

        /// <summary>
        /// The loaded rows followed by the whole bound data source, where a value or text is looked
        /// up, so one beyond the loaded rows is found too.
        /// </summary>
        private IEnumerable<TItem> LookupData => DataSource == null ? GridData : GridData.Concat(DataSource);
        /// <summary>
        /// This method used to triggered when clear button is clicked
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private async Task ClearButtonClickHandler(EventArgs args)
        {
            // Setting ItemData to default makes TriggerValueChangeAsync compute a default value,
            // empty the text and raise the change events, just as if the user had picked nothing.
            StopClearButtonPropagation = false;
            ItemData = default(TItem);
            await TriggerValueChangeAsync().ConfigureAwait(true);
            // When a row is selected and a value exists, the grid's DeleteRecordAsync is called
            // (EditSettings enables deleting). Otherwise the input text is emptied after a 100 ms
            // pause.
            if (GridInstance != null && GridInstance.SelectedRowIndex != -1 && Value != null)
            {
                await GridInstance.DeleteRecordAsync().ConfigureAwait(true);
            }
            else
            {
                await Task.Delay(100).ConfigureAwait(true);
                await SetInputValue(string.Empty).ConfigureAwait(true);
            }

            // With the popup open and filtering on, the clear is replayed as an empty filter so
            // the full list comes back. IsValidFilterAction must be set first, or FilteringAction
            // does nothing; the new KeyboardEventArgs is non-null, which FilteringAction also
            // requires.
            if (AllowFiltering && IsListRendering)
            {
                IsValidFilterAction = true;
                await FilteringAction(new KeyboardEventArgs()).ConfigureAwait(true);
            }
            await FocusAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// This methode used to notify all the parameter changes to the component.
        /// </summary>
        private async Task PropertyParametersSetAsync()
        {
            // Each NotifyPropertyChanges call compares a parameter with its stored copy and
            // returns the copy to keep. OnParametersSetAsync then checks PropertyChanges for these
            // four names to decide what to reload.
            componentValue = NotifyPropertyChanges("Value", Value, componentValue);
            index = NotifyPropertyChanges("Index", Index, index);
            dataSource = NotifyPropertyChanges("DataSource", DataSource, dataSource);
            query = NotifyPropertyChanges("Query", Query, query);
        }

        private async Task HandlePropertyChanges()
        {
            // When CssClass changes, the old class is removed from both the container classes and
            // the popup classes before the new one is added, so classes do not pile up over
            // several changes.
            if (!string.Equals(cssClass, CssClass, StringComparison.Ordinal))
            {
                if (!string.IsNullOrEmpty(ContainerElementClass))
                {
                    ContainerElementClass = ContainerElementClass.RemoveClass(cssClass);
                }

                if (!string.IsNullOrEmpty(PopupContainer))
                {
                    PopupContainer = PopupContainer.RemoveClass(cssClass);
                }
                SetCssClass();
                cssClass = CssClass;
            }

            // Fields is rebuilt only when one of the three field names differs from its last seen
            // copy. The copies are then updated, so the next parameter set compares against these
            // values.
            if (!string.Equals(valueField, ValueField, StringComparison.Ordinal) || 
                !string.Equals(textField, TextField, StringComparison.Ordinal) || 
                !string.Equals(groupByField, GroupByField, StringComparison.Ordinal))
            {
                Fields = new FieldSettingsModel() { Value = ValueField, Text = TextField, GroupBy = GroupByField};
                valueField = ValueField;
                textField = TextField;
                groupByField = GroupByField;
            }

            // The read-only class is toggled only when ReadOnly actually changed since the last
            // parameter set.
            if (readOnly != ReadOnly)
            {
                SetReadOnly();
                readOnly = ReadOnly;
            }
        }

        /// <summary>
        /// Specifies the debounced key action.
        /// </summary>
        private CancellationTokenSource TokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Specifies the filter KeyUp action
        /// </summary>
        private async Task FilterKeyUpHandler(KeyboardEventArgs arguments)
        {
            // Runs on key-up and acts only when the input event has flagged a text change, the
            // component is enabled and editable, and the key is not Ctrl+V.
            if (arguments != null)
            {
                //Eliminate operation goes in another way
                if (!(arguments.CtrlKey && arguments.Code == "KeyV"))
                {
                    if (!Disabled && !ReadOnly && IsValidFilterAction)
                    {
                        // While the grid is shown, its rendering is paused so it does not repaint
                        // for every key. FilteringAction turns rendering back on just before it
                        // loads new data.
                        if (ShowGrid)
                        {
                            GridInstance?.PreventRender(true);
                        }
                        switch (arguments.Code)
                        {
                            //Checking deleted action and Keycode whether it is "Delete" or not
                            case "Delete":
                            //Checking whether the Key Code is backspace
                            case "Backspace":
                                //Update delete key action and Remove text from InputHandler, clear filtering and searching when value is null and unselect the selected item
                                await UpdateDeleteKeyAction(arguments).ConfigureAwait(true);
                                // TypedString still holds the text of the previous filter at this
                                // point. When that text is empty and a row is still selected with
                                // a value, the grid's DeleteRecordAsync is called, as in
                                // ClearButtonClickHandler.
                                if (GridInstance != null && GridInstance.SelectedRowIndex != -1 && Value != null && string.IsNullOrEmpty(TypedString))
                                {
                                    await GridInstance.DeleteRecordAsync().ConfigureAwait(true);
                                }
                                // call filtering action
                                if (AllowFiltering)
                                {
                                    await FilteringAction(arguments).ConfigureAwait(true);
                                }
                                else if (!IsListRendering)
                                {
                                    await ShowPopupAsync().ConfigureAwait(true);
                                }
                                break;
                            default:
                                // call filtering action
                                if (AllowFiltering)
                                {
                                    await FilteringAction(arguments).ConfigureAwait(true);
                                }
                                else if (!IsListRendering)
                                {
                                    await ShowPopupAsync().ConfigureAwait(true);
                                }
                                break;
                        }
                        // A text change serves one key-up, as in FilteringAction, so later key-ups
                        // that edit nothing (arrows, enter) do not open the popup again.
                        IsValidFilterAction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Update delete key action and Remove text from InputHandler, clear filtering and searching when value is null and unselect the selected item
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private async Task UpdateDeleteKeyAction(KeyboardEventArgs arguments)
        {
            // The input is reset to an empty string, which also resets InputText, only when the
            // remaining text is empty or whitespace. Partial deletions are left to the filter.
            if (string.IsNullOrWhiteSpace(InputBaseObject?.InputTextValue))
            {
                await SetInputValue(string.Empty).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the search typed content
        /// </summary>
        /// <returns></returns>
        private async Task FilteringAction(KeyboardEventArgs arguments = null)
        {
            // Requires a non-null argument, so callers with no key event pass a new
            // KeyboardEventArgs. IsValidFilterAction is cleared at the end, except when a newer
            // call supersedes this one during the delay; that call returns early and leaves the
            // flag to the newer call.
            if (arguments != null)
            {
                //Eliminate operation goes in another way.
                if (!(arguments.CtrlKey && arguments.Code == "KeyV"))
                {
                    if (!Disabled && !ReadOnly && IsValidFilterAction)
                    {
                        // To wait for debounce Delay
                        if (DebounceDelay > 0)
                        {
                            // Each call cancels the pending delay of the previous call and starts
                            // its own, so only the last keystroke within DebounceDelay
                            // milliseconds gets through. With the default of 300, typing a, b and
                            // c 100 ms apart filters once, 300 ms after c. In-process runtimes
                            // cancel through Task.Run; the others await CancelAsync.
                            if(JsRuntime is IJSInProcessRuntime)
                            {
                                await Task.Run(() => { TokenSource?.Cancel(); }).ConfigureAwait(true);
                            }
                            else
                            {
                                if(TokenSource != null)
                                {
                                    await TokenSource.CancelAsync().ConfigureAwait(true);
                                }
                            }
                            // The old source is disposed once it has been cancelled. An older call
                            // that is still awaiting its delay sees its token cancelled and
                            // returns.
                            TokenSource?.Dispose();
                            TokenSource = new CancellationTokenSource();
                            var Token = TokenSource.Token; 
                            try
                            {
                                await Task.Delay(DebounceDelay, Token).ConfigureAwait(true); 
                            }
                            catch (TaskCanceledException)
                            {
                                return;
                            }
                        }

                        // The text is read after the delay, so the filter uses what is in the box
                        // now rather than the text at the key press that started this call.
                        var filterEventArguments = new FilteringEventArgs() { Text = InputBaseObject?.InputTextValue };
                        TypedString = InputBaseObject?.InputTextValue;
                        // To update User Filtering EventCallback
                        if (Filtering.HasDelegate)
                        {
                            await Filtering.InvokeAsync(filterEventArguments).ConfigureAwait(true);
                        }

                        // A Filtering handler can stop the built-in filter with Cancel or
                        // PreventDefaultAction. TypedString has already been updated above even in
                        // that case.
                        if (!filterEventArguments.Cancel && !filterEventArguments.PreventDefaultAction)
                        {
                            GridInstance?.PreventRender(false);
                            // On the first filter, UpdateMainListDataAsync loads the unfiltered
                            // MainData while the loaded flag is still false. SetGridDataAsync then
                            // builds a query from TypedString and replaces GridData. IsKeyAction
                            // keeps ShowPopupAsync from loading the data a second time. A new
                            // filter starts again with PageSize matches.
                            LoadedCount = 0;
                            await UpdateMainListDataAsync().ConfigureAwait(true);
                            await SetGridDataAsync().ConfigureAwait(true);
                            IsKeyAction = true;
                            if (!IsListRendering)
                            {
                                await ShowPopupAsync().ConfigureAwait(true);
                            }
                        }
                    }
                }
            }
            IsValidFilterAction = false;
        }

        /// <summary>
        /// Handles the focus event which is triggered when a component gets focused.
        /// </summary>
        private async Task FocusHandlerAsync(FocusEventArgs arguments)
        {
            // Takes the input's root and container classes and reapplies the validation classes
            // before raising Focus with a null argument.
            UpdateParentClass(InputBaseObject?.RootClass, InputBaseObject?.ContainerClass);
            if (Focus.HasDelegate)
            {
                await SfBaseUtils.InvokeEvent<object>(Focus, null).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// It is used to hide the popup when the MultiColumnComboBox component's focus is lose by clicking outside or pressing the tab key.
        /// </summary>
        internal async Task FocusOutHandlerAsync(FocusEventArgs arguments = null)
        {
            UpdateParentClass(InputBaseObject?.RootClass, InputBaseObject?.ContainerClass);
            // If the text differs from what the component last wrote (InputText), it is resolved
            // as an existing item or a custom value. If the text was emptied while a value exists,
            // the value is cleared. Text equal to InputText leaves the value alone.
            if (!string.IsNullOrEmpty(InputBaseObject?.InputTextValue) && InputBaseObject.InputTextValue != InputText)
            {
                await CustomValueCheck().ConfigureAwait(true);
            }
            else if (string.IsNullOrEmpty(InputBaseObject?.InputTextValue) && Value != null)
            {
                ItemData = default;
                await TriggerValueChangeAsync().ConfigureAwait(true);
            }

            if (Blur.HasDelegate)
            {
                await SfBaseUtils.InvokeEvent<object>(Blur, null).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Used to check the custom value or data value based on input and virtualized grid value when focus is out or enter key is pressed.
        /// </summary>
        /// <param name="customValue"></param>
        private async Task CustomValueCheck(string customValue = null)
        {
            //updating custom value
            string inputValue = !string.IsNullOrWhiteSpace(customValue) ? customValue : InputBaseObject?.InputTextValue;
            //update custom value if the value is present in the current grid data
            var item = (TItem)GetValueByText(inputValue)?.ChangeType(typeof(TItem));
            // The text is matched against GridData by the text field, ignoring case. A match is
            // committed through DynamicValueChange, but never during the first render, when
            // TriggerValueChangeAsync is the one calling this method.
            if (item != null && !IsInitialRendering)
            {
                // Calls DynamicValueChanges for dymamic value change
                TValue val = (TValue)GetPropertyValue(item, ValueField);
                // A matching item whose value field is null does not change the value.
                if (val != null)
                {
                    await DynamicValueChange(val).ConfigureAwait(true);
                }
            }
            // allow to set value if the custom value not found in the data
            else if (AllowCustom && item == null)
            {
                // With AllowCustom and no match, the text becomes a new item. The
                // CustomValueUpdate handler may supply one through Item; otherwise SetItemValue
                // builds one from the text. The handler is not raised during the first render.
                var customInputValue = inputValue;
                var customValueEventArguments = new CustomValueUpdateEventArgs<TItem>() { Text = inputValue };
                if (CustomValueUpdate.HasDelegate && !IsInitialRendering)
                {
                    await SfBaseUtils.InvokeEvent(CustomValueUpdate, customValueEventArguments).ConfigureAwait(true);
                }
                if (customValueEventArguments.Item != null)
                {
                    ItemData = customValueEventArguments.Item;
                }
                else
                {
                    // Do type conversion of each item value type
                    ItemData = SetItemValue(customInputValue, typeof(TValue));
                }

                // The custom item is committed only when its value field is not null and never
                // during the first render. In that case TriggerValueChangeAsync reads ItemData
                // itself after this method returns.
                if ((TValue)GetPropertyValue(ItemData, ValueField) != null && !IsInitialRendering)
                {
                    await TriggerValueChangeAsync().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Set item value based on the type conversion.
        /// </summary>
        /// <param name="itemValue">The string value to be converted into data item.</param>
        /// <param name="valueType">The value type to be assigned.</param>
        private TItem SetItemValue(string itemValue, Type valueType = null)
        {
            // Builds a TItem from typed text. A primitive item is the text converted to TItem. A
            // tuple gets the text at the positions named by the fields. ExpandoObject and other
            // DynamicObject items get both fields set. An ordinary class is created through its
            // parameterless constructor and filled by reflection.
            var instanceType = typeof(TItem);
            if (IsPrimitiveDataType())
            {
                return (TItem)itemValue?.ChangeType(instanceType);
            }
            TItem item = IsTuple(instanceType) ? GetTupleData(instanceType, itemValue) : Activator.CreateInstance<TItem>();
            // For ExpandoObject items, the value field and the text field keys both receive the
            // same text, so the new item shows what was typed and also uses it as its value.
            if (item is ExpandoObject)
            {
                ((IDictionary<string, object>)(item as dynamic))[Fields.Value] = itemValue;
                ((IDictionary<string, object>)(item as dynamic))[Fields.Text] = itemValue;
                item = (TItem)(item as dynamic);
            }
            else if (item is DynamicObject)
            {
                item.SetValueToIDynamicMetaObject(Fields.Value, itemValue);
                item.SetValueToIDynamicMetaObject(Fields.Text, itemValue);
            }
            else
            {
                // Here textProp is the property named by the value field, and valueProp is the one
                // named by the text field.
                PropertyInfo textProp = instanceType.GetProperty(Fields?.Value);
                PropertyInfo valueProp = instanceType.GetProperty(Fields?.Text);

                // Set Value Property
                if (textProp != null && textProp.CanWrite && textProp.SetMethod != null)
                {
                    // When a value type is given (CustomValueCheck passes TValue), the text is
                    // converted to it; for example "42" becomes 42 for an int TValue. Without one,
                    // the property type is unwrapped from Nullable and set only when it is string.
                    if (valueType != null)
                    {
                        instanceType.GetProperty(Fields?.Value)?.SetValue(item, itemValue.ChangeType(valueType));
                    }
                    else
                    {
                        var propType = instanceType.GetProperty(Fields?.Value).PropertyType;
                        if (propType.IsGenericType && propType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        {
                            propType = Nullable.GetUnderlyingType(propType);
                        }

                        if (propType == typeof(string))
                        {
                            instanceType.GetProperty(Fields?.Value)?.SetValue(item, itemValue);
                        }
                    }
                }
                // Set Text Property
                if (valueProp != null && valueProp.CanWrite && textProp != null && textProp.SetMethod != null)
                {
                    // The text property always receives the raw typed text, with no conversion.
                    instanceType.GetProperty(Fields?.Text)?.SetValue(item, itemValue);
                }
            }
            return item;
        }

        /// <summary>
        /// Builds constructor arguments for a tuple. A position whose 1-based name ItemN equals the
        /// value or text field gets the text converted to that position's type; every other
        /// position gets null. For Tuple&lt;int,string&gt; with Value "Item1" and Text "Item2", the
        /// text "7" gives (7, "7").
        /// </summary>
        private TItem GetTupleData(Type valueType, string itemValue)
        {
            var instanceType = typeof(TItem);
            int tupleItemCount = instanceType.GenericTypeArguments.Length;
            object[] args = new object[tupleItemCount];
            for (int itemPropIndex = 0; itemPropIndex < tupleItemCount; itemPropIndex++)
            {
                string itmPropName = "Item" + Convert.ToString(itemPropIndex + 1, CultureInfo.InvariantCulture);
                var isIndexProperty = (Fields?.Value == itmPropName || Fields?.Text == itmPropName);
                args[itemPropIndex] = isIndexProperty ? itemValue.ChangeType(instanceType.GetProperty(itmPropName)?.PropertyType) : null;
            }
            return (TItem)Activator.CreateInstance(typeof(TItem), args);
        }

        /// <summary>
        /// The text last written to the input by SetInputValue. FocusOutHandlerAsync compares the
        /// live text with it to tell user edits apart from text the component wrote itself.
        /// </summary>
        private string InputText { get; set; }

        /// <summary>
        /// Set ItemModel Value to show in the component for the current value based on the type conversion.
        /// </summary>
        /// <returns></returns>
        private async Task InputHandlerAsync(ChangeEventArgs arguments = null)
        {
            // Every input event marks the next key-up as a real text change, so filtering may run.
            // OnInput receives the raw change event.
            IsValidFilterAction = true;
            if (OnInput.HasDelegate)
            {
                await SfBaseUtils.InvokeEvent(OnInput, arguments).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the drop-down click action
        /// </summary>
        private async Task DropDownClickHandlerAsync()
        {
            // Toggles the popup. An open popup is hidden and focus is returned. A closed popup
            // first gets focus and is then shown after a 1 ms yield.
            if (!Disabled && !ReadOnly)
            {
                if (IsListRendering)
                {
                    await HidePopupAsync().ConfigureAwait(true);
                    await FocusAsync().ConfigureAwait(true);
                }
                else
                {
                    await FocusAsync().ConfigureAwait(true);
                    await Task.Delay(1).ConfigureAwait(true);
                    await ShowPopupAsync().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds the item data.
        /// </summary>
        private TItem ItemData { get; set; }

        /// <summary>
        /// Holds the previous item data.
        /// </summary>
        private TItem PreviousItemData { get; set; }

        /// <summary>
        /// Holds the previous value.
        /// </summary>
        private TValue PreviousValue { get; set; }

        /// <summary>
        /// This methode used to trigger when the page index in changed.
        /// </summary>
        /// <returns></returns>
        private async Task PageChangedHandlerAsync()
        {
            // After moving to another page, the row of the current value is looked for again, but
            // only when no row is selected.
            if (Value != null)
            {
                if (GridInstance?.SelectedRowIndex == -1)
                {
                    await SelectRowItem();
                }
            }
        }

        /// <summary>
        /// This methode used to trigger when the grid is databound.
        /// </summary>
        /// <returns></returns>
        private async Task DataBoundHandlerAsync()
        {
            // Each grid data bind re-selects the row of the current value until a selection has
            // been made. IsSelected is set by SelectRowItem and cleared by HidePopupAsync and by
            // user selection.
            if (Value != null && !IsSelected)
            {
                await SelectRowItem();
            }
        }

        /// <summary>
        /// Handles the grid row selection on itemdata bound
        /// </summary>
        async Task SelectRowItem()
        {
            // Finds ItemData in the grid's current view with Equals and selects its row. Without
            // grouping, the row index is the item's position in CurrentViewData. With grouping the
            // view holds groups, so the index is the position inside the matching group plus the
            // item counts of all earlier groups.
            try
            {
                if (GridInstance != null)
                {
                    var currentItem = GridInstance?.CurrentViewData?.FirstOrDefault(item => item.Equals(ItemData));
                    int selectedIndex = -1;
                    if (!string.IsNullOrWhiteSpace(GroupByField))
                    {
                        var currentViewData = GridInstance?.CurrentViewData;
                        if (currentViewData != null)
                        {
                            int groupOffset = 0;
                            // Example: with groups of 3 and 4 items and the item at position 1 in
                            // the second group, the search skips the first group (offset 3) and
                            // selects row 1 + 3 = 4.
                            foreach (Group<TItem> group in currentViewData)
                            {
                                if (group != null)
                                {
                                    var groupItems = group.Items as IEnumerable<object>;
                                    if ((currentItem = groupItems?.FirstOrDefault(item => item.Equals(ItemData))) != null)
                                    {
                                        int innerIndex = (int)(groupItems?.IndexOf(currentItem));
                                        selectedIndex = innerIndex + groupOffset;
                                        break;
                                    }
                                    else if (groupItems != null)
                                    {
                                        groupOffset += groupItems.Count();
                                    }
                                }
                            }
                        }
                    }

                    if (currentItem != null)
                    {
                        // IsSelected is set before the delay, so a data bind that happens
                        // meanwhile does not start a second selection from DataBoundHandlerAsync.
                        IsSelected = true;
                        selectedIndex = (!string.IsNullOrWhiteSpace(GroupByField))
                            ? selectedIndex
                            : GridInstance.CurrentViewData.IndexOf(currentItem);
                        // Select Row in gird 
                        //Added delay to render grid with selected item
                        await Task.Delay(5).ConfigureAwait(true);
                        await GridInstance.SelectRowAsync(selectedIndex).ConfigureAwait(true);
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                // A cancelled delay is logged and the selection is skipped.
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Index of the Target.
        /// </summary>
        private int TargetIndex { get; set; } = -1;

        /// <summary>
        /// This methode used to trigger when keboard actions is triggerd in JS invoke.
        /// </summary>
        /// <param name="arguments"></param>
        private async Task KeyboardActionHandlerAsync(KeyActions arguments)
        {
            // Maps the action names sent by the script to behaviour. Arrows, home and end move the
            // grid selection; space and open show the popup; enter commits the selected row; hide,
            // tab, close and escape close an open popup. An unknown name does nothing, and a
            // read-only combo box takes no key action.
            if (ReadOnly)
            {
                return;
            }
            switch (arguments.Action)
            {
                case "down":
                case "up":
                    // The flag is set before moving, so RowSelectingHandlerAsync treats the
                    // script-driven selection as a user choice and writes the row's text into the
                    // input.
                    IsKeyBoardSelection = true;
                    await UpdateUpDownActionAsync(arguments).ConfigureAwait(true);
                    break;
                case "home":
                case "end":
                    IsKeyBoardSelection = true;
                    await UpdateUpDownActionAsync(arguments).ConfigureAwait(true);
                    break;
                // Space shows the popup without checking IsListRendering, unlike the open action
                // below.
                case "space":
                    await ShowPopupAsync().ConfigureAwait(true);
                    break;
                case "open":
                    if(IsListRendering)
                    {
                        break;
                    }
                    await ShowPopupAsync().ConfigureAwait(true);
                    break;
                case "enter":
                    //Added select based on enter key
                    await UpdateEnterActionAsync(arguments).ConfigureAwait(true);
                    // The validation classes are refreshed after enter because the value may just
                    // have changed.
                    UpdateValidateClass();
                    break;
                case "hide":
                case "tab":
                case "close":
                case "escape":
                    if (IsListRendering)
                    {
                        await HidePopupAsync().ConfigureAwait(true);
                    }
                    break;
            }
        }


        /// <summary>
        /// To Perform actions based on enter key action
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private async Task UpdateEnterActionAsync(KeyActions arguments)
        {
            // Enter acts only when the popup is open and shown and a row is selected. It takes the
            // first selected record, commits it as the value and closes the popup, unless
            // IsSelectionCancelled is set.
            if (IsListRendering && ShowGrid)
            {
                if (GridInstance?.SelectedRowIndex != -1)
                {
                    TItem itemData = (TItem)((await GridInstance?.GetSelectedRecordsAsync())).FirstOrDefault();
                    ValueSelectEventArgs<TItem> EventArgs = new ValueSelectEventArgs<TItem>
                    {
                        IsInteracted = true,
                        ItemData = itemData
                    };
                    if (!IsSelectionCancelled)
                    {
                        ItemData = itemData;
                        await TriggerValueChangeAsync().ConfigureAwait(true);
                        await HidePopupAsync().ConfigureAwait(true);
                    }
                }
            }
        }

        /// <summary>
        /// Perform action based on upArrow or downArrow or home or end key press.
        /// <para>This method returns the Task.</para>
        /// </summary>
        /// <param name="arguments"></param>
        private async Task UpdateUpDownActionAsync(KeyActions arguments)
        {
            //To prevent immediate moment pressing arrow keys
            if (IsProcessingKey)
                return;


            // IsProcessingKey drops key actions that arrive while a previous move is still
            // awaiting SelectRowAsync. The finally block clears it on every exit, including the
            // early returns.
            IsProcessingKey = true;

            try
            {
                if (!ShowGrid)
                {
                    return;
                }

                int totalCount = GridInstance?.Rows?.Count ?? 0;
                if (totalCount <= 0)
                {
                    return;
                }

                // TargetIndex is taken from the grid's selection only while it is -1; after that
                // it follows the keyboard position.
                if (TargetIndex == -1)
                {
                    TargetIndex = GridInstance.SelectedRowIndex;
                }

                // With 5 rows: with no selection, up or down gives 0; home gives 0; end gives 4;
                // down from 4 stays 4; down from 2 gives 3; up from 0 stays 0 because no branch
                // matches.
                if ((TargetIndex == -1 && (arguments.Action == "up" || arguments.Action == "down")) || arguments.Action == "home")
                {
                    //firstitem selected if no items are selected 
                    TargetIndex = 0;
                }
                else if ((TargetIndex >= (totalCount - 1) && arguments.Action == "down") || arguments.Action == "end")
                {
                    //Lastitem selected if the targetindex is end contains
                    TargetIndex = totalCount - 1;
                }
                else if (arguments.Action == "down")
                {
                    //To restrict the selection based on the count, updated by down key
                    TargetIndex = Math.Min(TargetIndex + 1, totalCount - 1);
                }
                else if ((arguments.Action == "up") && TargetIndex > 0)
                {
                    //To restrict the selection based on the count, updated by up key
                    TargetIndex = Math.Max(0, TargetIndex - 1);
                }

                // Can select on the basis of Index also by passing parameter as true
                if (TargetIndex >= 0 && TargetIndex < totalCount && GridInstance != null)
                {
                    // Selecting the row raises RowSelecting, where IsKeyBoardSelection puts the
                    // row's text into the input without committing the value.
                    await GridInstance.SelectRowAsync(TargetIndex).ConfigureAwait(true);
                }
            }
            finally
            {
                IsProcessingKey = false;
            }
        }

        /// <summary>
        /// This methode used to triggered when grid row is selected.
        /// </summary>
        /// <param name="args"></param>
        private async Task RowSelectedHandlerAsync(RowSelectEventArgs<TItem> args)
        {
            // After any row selection, focus goes back to the input after a 1 ms yield, so typing
            // and key actions continue there.
            if (InputBaseObject != null)
            {
                await Task.Delay(1).ConfigureAwait(true);
                await FocusAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Set by the arrow, home and end actions and cleared at the end of each
        /// RowSelectingHandlerAsync call, so it covers exactly one selection.
        /// </summary>
        private bool IsKeyBoardSelection { get; set; }

        /// <summary>
        /// This methode used to triggered when grid row is selecting.
        /// </summary>
        /// <param name="args"></param>
        private async Task RowSelectingHandlerAsync(RowSelectingEventArgs<TItem> args)
        {
            // Only user or keyboard selections are processed; programmatic ones from SelectRowItem
            // pass through untouched. OnValueSelect can cancel, which also cancels the grid
            // selection. A click commits the value and closes the popup, while a keyboard move
            // only previews the row's text, leaving the commit to enter. A read-only combo box
            // cancels the user's selection.
            args.Cancel = ReadOnly && (args.IsInteracted || IsKeyBoardSelection);
            if (!args.Cancel && (args.IsInteracted || IsKeyBoardSelection))
            {
                // IsSelected is cleared so that a later data bind may re-select the row of the
                // committed value.
                IsSelected = false;
                ValueSelectEventArgs<TItem> EventArguments = new ValueSelectEventArgs<TItem>
                {
                    IsInteracted = true,
                    ItemData = args.Data
                };
                await TriggerValueSelect(EventArguments).ConfigureAwait(true);
                if (!EventArguments.Cancel)
                {
                    if(args.Event?.Type == "click")
                    {
                        ItemData = args.Data;
                        await TriggerValueChangeAsync().ConfigureAwait(true);
                        // An unchanged value leaves the text alone in TriggerValueChangeAsync, so
                        // typed filter text is replaced by the clicked row's text here.
                        await SetInputValue(GetPropertyValue(ItemData, TextField)?.ToString()).ConfigureAwait(true);
                        await HidePopupAsync().ConfigureAwait(true);
                    }
                    else if (IsKeyBoardSelection)
                    {
                        // The preview reads the TextField parameter of the selected row, and a
                        // null field shows as empty text.
                        var itemText = GetPropertyValue(EventArguments.ItemData, TextField)?.ToString();
                        await SetInputValue(itemText).ConfigureAwait(true);
                    }
                }
                args.Cancel = EventArguments.Cancel;
            }
            // Both flags are reset on every call, including ignored programmatic selections, so
            // neither one carries over to the next selection.
            IsKeyBoardSelection = false;
            IsSelectionCancelled = false;
        }

        /// <summary>
        /// Holds the Cancel result of the last OnValueSelect handler. RowSelectingHandlerAsync
        /// clears it after each selection.
        /// </summary>
        private bool IsSelectionCancelled { get; set; }


        /// <summary>
        /// This methode used to triggered when grid action begin.
        /// </summary>
        /// <param name="arguments"></param>
        private async Task GridActionBeginHandler(ActionEventArgs<TItem> arguments)
        {
            // Forwards a grid action as ActionBeginEventArgs carrying the Query parameter, and
            // copies Cancel back so a handler can stop the grid action.
            var args = new ActionBeginEventArgs()
            {
                Query = Query,
            };
            args = await ActionBeginHandler(args).ConfigureAwait(true);
            arguments.Cancel = args.Cancel;
        }

        /// <summary>
        /// True once SelectRowItem has selected the value's row in the grid. It stops
        /// DataBoundHandlerAsync from selecting again until it is reset.
        /// </summary>
        private bool IsSelected { get; set; }

        /// <summary>
        /// This event triggers when the data binding is begin.
        /// </summary>
        private async Task<ActionBeginEventArgs> ActionBeginHandler(ActionBeginEventArgs arguments,bool isRequestMade=false)
        {
            // isRequestMade is true only when the component loads data itself in SetGridDataAsync.
            // The spinner is then shown here and hidden again in ActionCompleteHandler.
            if (isRequestMade)
            {
                await ShowSpinnerAsync().ConfigureAwait(true);
            }
            if (OnActionBegin.HasDelegate)
            {
                await SfBaseUtils.InvokeEvent<ActionBeginEventArgs>(OnActionBegin, arguments).ConfigureAwait(true);
            }
            return arguments;
        }
        /// <summary>
        /// Grid-side completions go through ActionCompleteHandler with isRequestMade false, so they
        /// only raise OnActionComplete and never replace GridData or MainData.
        /// </summary>
        private async Task GridActionCompleteHandler(ActionEventArgs<TItem> arguments)
        {
            var args = new ActionCompleteEventArgs<TItem>()
            {
                Query = Query,
            };
            args = await ActionCompleteHandler(args).ConfigureAwait(true);
        }

        /// <summary>
        /// This event triggers when all the data bound get completed.
        /// </summary>
        /// <param name="arguments"></param>
        private async Task<ActionCompleteEventArgs<TItem>> ActionCompleteHandler(ActionCompleteEventArgs<TItem> arguments, bool isRequestMade = false)
        {
            // The first load by the component after the loaded flag is reset stores its result as
            // MainData, marks main data as loaded and raises no event. Later loads replace
            // GridData and raise OnActionComplete, while grid-side calls keep GridData as it is.
            if (!IsMainDataUpdated & isRequestMade)
            {
                MainData = arguments?.Result;
                IsMainDataUpdated = true;
                await HideSpinnerAsync().ConfigureAwait(true);
            }
            else
            {
                GridData = isRequestMade ? arguments?.Result : GridData;
                if(isRequestMade)
                {
                    await HideSpinnerAsync().ConfigureAwait(true);
                }
                if (OnActionComplete.HasDelegate)
                {
                    await SfBaseUtils.InvokeEvent<ActionCompleteEventArgs<TItem>>(OnActionComplete, arguments).ConfigureAwait(true);
                }
            }
            return arguments;
        }

        private async Task ActionFailureHandler(FailureEventArgs arguments)
        {
            // Only the exception of the failure reaches OnActionFailure; the rest of the failure
            // arguments are not passed on.
            if (OnActionFailure.HasDelegate)
            {
                    await SfBaseUtils.InvokeEvent<Exception>(OnActionFailure, arguments.Error).ConfigureAwait(true);
            }   
        }

        internal const string ITEM = "Item";
        /// <summary>
        /// Writes the combobox role, the assertive live region and both-style autocomplete hints,
        /// and turns off browser autocorrect, spellcheck, autocapitalize and autocomplete on the
        /// input. It runs at initialization and after every parameter set.
        /// </summary>
        private void UpdateAriaAttributes()
        {
            const string ARIA_LIVE = "aria-live";
            const string ASSERTIVE = "assertive";
            const string ARIA_EXPANDED = "aria-expanded";
            const string FALSE = "false";
            const string COMBO_BOX = "combobox";
            const string ROLE = "role";
            const string AUTO_CORRECT = "autocorrect";
            const string OFF = "off";
            const string SPELL_CHECK = "spellcheck";
            const string AUTO_COMPLETE = "autocomplete";
            const string AUTO_CAPITAL = "autocapitalize";
            const string ARIA_AUTOCOMPLETE = "aria-autocomplete";
            const string BOTH = "both";

            SfBaseUtils.UpdateDictionary(ARIA_LIVE, ASSERTIVE, InputAttributes);
            SfBaseUtils.UpdateDictionary(ARIA_EXPANDED, FALSE, InputAttributes);
            SfBaseUtils.UpdateDictionary(ROLE, COMBO_BOX, InputAttributes);
            SfBaseUtils.UpdateDictionary(AUTO_CORRECT, OFF, InputAttributes);
            SfBaseUtils.UpdateDictionary(SPELL_CHECK, FALSE, InputAttributes);
            SfBaseUtils.UpdateDictionary(AUTO_CAPITAL, OFF, InputAttributes);
            SfBaseUtils.UpdateDictionary(AUTO_COMPLETE, OFF, InputAttributes);
            SfBaseUtils.UpdateDictionary(ARIA_AUTOCOMPLETE, BOTH, InputAttributes);
        }

        const string TRUE = "true";
        const string FALSE = "false";

        /// <summary>
        /// Gets the clone query from options. 
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        static Query CloneQuery(Query query)
        {
            // A null query gives a fresh empty Query, so callers always receive an instance they
            // can add clauses to.
            return query == null ? new Query() : query.Clone();
        }

        protected async Task UpdateMainListDataAsync(IEnumerable<TItem> dataSource = null,Query query = null)
        {
            // Loads MainData only when filtering is on, nothing has been loaded yet and the flag
            // is false. Otherwise it just marks main data as loaded.
            if ((!IsMainDataUpdated && AllowFiltering) && MainData == null)
            {
                await SetGridDataAsync(dataSource).ConfigureAwait(true);
            }
            // The flag is set after the load on purpose: during the load it is still false, so
            // ActionCompleteHandler stores the result as MainData and GetQuery leaves out the
            // typed text. After this point GetQuery applies TypedString.
            IsMainDataUpdated = true;
        }

        /// <summary>
        /// Runs a query and passes the result to ActionCompleteHandler, which stores it as MainData
        /// or GridData. With a data manager adaptor the query goes through DataManager; otherwise
        /// the list is filtered in memory by ExecuteSimpleQuery. The spinner is shown on entry.
        /// </summary>
        private async Task SetGridDataAsync(IEnumerable<TItem> dataSource = null,Query query = null)
        {
            await ShowSpinnerAsync().ConfigureAwait(true);
            if (DataManager != null && DataManager.Adaptor != null)
            {
                //DataSource processing in Sync
                if (DataManager.IsOfflineData.HasDelegate)
                {
                    await (DataManager.IsOfflineData.InvokeAsync(DataManager)).ConfigureAwait(true);
                }
                var clonedQuery = GetQuery(query);
                // Each adaptor load takes TakeCount items (see there).
                clonedQuery.TakeValue = TakeCount;
                DataManager.Json = (IEnumerable<object>)dataSource;
                var result = await DataManager.ExecuteQuery<TItem>(clonedQuery).ConfigureAwait(true);
                dataSource = (IEnumerable<TItem>)result;
                await ActionCompleteHandler(new ActionCompleteEventArgs<TItem>(){Result = dataSource}, isRequestMade: true);
            }
            else
            {
                if (dataSource == null && this.query == null)
                {
                    var clonedQuery = GetQuery(null);
                    clonedQuery.TakeValue = TakeCount;
                    var result = await DataManager.ExecuteQuery<TItem>(clonedQuery).ConfigureAwait(false);
                    dataSource = (IEnumerable<TItem>)result;
                    await ActionCompleteHandler(new ActionCompleteEventArgs<TItem>() { Result = dataSource, Query = clonedQuery }, true).ConfigureAwait(true);
                }
                else
                {
                    // Raises OnActionBegin with the explicit query, or the Query parameter when
                    // there is none, and lets the handler replace it. An explicit query argument
                    // still wins over the handler's query.
                    var actionArgs = new ActionBeginEventArgs()
                    {
                        Query = query ?? Query,
                    };
                    actionArgs = await ActionBeginHandler(actionArgs, true).ConfigureAwait(true);
                    var queryPaging = query ?? actionArgs?.Query ?? GetQuery(query);
                    if (dataSource == null)
                    {
                        dataSource = DataSource;
                    }
                    // count is 1 when there is no source; otherwise it is the number of items in
                    // it.
                    var count = dataSource == null ? 1 : dataSource.Count();
                    // For an explicit query that differs from the Query parameter, as passed by
                    // FilterAsync, a zero take becomes the item count and a skip beyond the count
                    // falls back to PageSize. For example, 40 items with take 0 and skip 50 give
                    // take 40 and skip 12.
                    if (query != null && query != Query)
                    {
                        queryPaging.TakeValue = query.TakeValue != 0 ? query.TakeValue : count;
                        queryPaging.SkipValue = query.SkipValue > count ? PageSize : query.SkipValue;
                    }
                    // ExecuteSimpleQuery applies only the first where clause and Queries.Take from
                    // this query.
                    dataSource = ExecuteSimpleQuery(dataSource, queryPaging);
                    var actionArguments = new ActionCompleteEventArgs<TItem>()
                    {
                        Result = dataSource,
                        Query = query,
                    };
                    await ActionCompleteHandler(actionArguments, true).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Specifies the variable for Dynamic value change event.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isIndexChange"></param>
        private async Task DynamicValueChange(TValue value, bool isIndexChange = false)
        {          
            // Resolves a value set from outside, or an Index, to an item. It makes sure data is
            // loaded, finds the item, then commits with isDynamicValue, so the text and events are
            // refreshed even when the value itself did not change.
            await UpdateMainListDataAsync().ConfigureAwait(true);
            if (GridData == null || !GridData.Any())
            {
                await SetGridDataAsync().ConfigureAwait(true);
            }

            if (GridData != null)
            {
                // For an index change, the value is read from GridData at Index, and an index
                // outside 0 to count-1, or null, gives default. With 10 rows, Index 3 takes the
                // fourth row's value and Index 10 gives default.
                value = !isIndexChange ? value : (Index >= 0 && Index < GridData.Count() ? (TValue)GetPropertyValue(GridData.ElementAt((int)Index), ValueField) : default(TValue));
                // When the value type is the item type, items are matched by comparing their JSON
                // with fields included, so an equal copy made elsewhere still finds its row.
                // Otherwise the value field is compared with Equals.
                if (typeof(TValue) == typeof(TItem))
                {
                    JsonSerializerOptions options = new JsonSerializerOptions
                    {
                        IncludeFields = true
                    };
                    string multiValue = JsonSerializer.Serialize(value, options);
                    ItemData = LookupData.FirstOrDefault(item => string.Equals(JsonSerializer.Serialize(item, options), multiValue, StringComparison.Ordinal));
                }
                else
                {
                    ItemData = LookupData.FirstOrDefault(item => GetPropertyValue(item, ValueField).Equals(value)) ?? default(TItem);
                }
                await TriggerValueChangeAsync(true).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Update the input box based on item selection
        /// </summary>
        /// <returns></returns>
        private async Task SetInputValue(string value)
        {
            // InputText is updated even before the input component exists, so FocusOutHandlerAsync
            // always compares against the latest text the component wrote.
            InputText = value;
            if (InputBaseObject != null)
            {
                await InputBaseObject.SetValue(InputText, FloatLabelType, ShowClearButton).ConfigureAwait(true);
            }
        }

        private async Task TriggerValueSelect(ValueSelectEventArgs<TItem> arguments)
        {
            // IsSelectionCancelled changes only when a handler exists; without one it keeps its
            // previous value.
            if (OnValueSelect.HasDelegate)
            {
                await SfBaseUtils.InvokeEvent<ValueSelectEventArgs<TItem>>(OnValueSelect, arguments).ConfigureAwait(true);
                IsSelectionCancelled = arguments.Cancel;
            }
        }

        /// <summary>
        /// Updates value change to the value property and triggers the value change event
        /// </summary>
        /// <param name="isDynamicValue"></param>
        /// <returns></returns>
        private async Task TriggerValueChangeAsync(bool isDynamicValue = false, bool isDynamicIndex = false)
        {
            // The central commit. It derives the value from ItemData, writes it to Value, passes
            // it on through ValueChanged and the edit context, updates Index, and raises
            // ValueChange when it differs from the last reported value. isDynamicValue forces the
            // update even when the value is unchanged, and isDynamicIndex is passed on to
            // UpdateDynamicIndex.
            try
            {
                TValue multiColumnValue = default;
                // When TValue and TItem are the same type, the whole item is the value. Otherwise
                // the value is read from ItemData's value field and converted to TValue; a missing
                // item or a null field gives default.
                bool isObjectValueBinding = typeof(TValue) == typeof(TItem);

                // Updates the ItemData to componentValue.
                if (isObjectValueBinding)
                {
                    multiColumnValue = (TItem)ItemData == null ? default : (TValue)ItemData.ChangeType(typeof(TValue));
                }
                else
                {
                    if (ItemData != null)
                    {
                        multiColumnValue = GetPropertyValue(ItemData, ValueField) == null ? default : (TValue)GetPropertyValue(ItemData, ValueField).ChangeType(typeof(TValue));
                    }
                }

                // During the first render, a bound value that could not be resolved is tried as
                // custom text. With AllowCustom, a Value of "Lisbon" that is not in the data
                // creates an item from that text, and the bound value is kept as it is.
                if (AllowCustom && IsInitialRendering && multiColumnValue == null && Value != null)
                {
                    await CustomValueCheck(Value.ToString()).ConfigureAwait(true);
                    multiColumnValue = ItemData != null ? Value : multiColumnValue;
                }

                // Proceeds when the value changed (compared as JSON for object values), on the
                // first render with a non-null value, or when a dynamic update is forced.
                if (((isObjectValueBinding ? !CompareObjectValues(componentValue, multiColumnValue) : !SfBaseUtils.Equals(componentValue, multiColumnValue)) ||
                (IsInitialRendering && multiColumnValue != null)) ||
                isDynamicValue)
                {
                    // Get the text value based on item value.
                    string itemText = GetPropertyValue(ItemData, TextField)?.ToString();
                    // The input text comes from the TextField parameter of ItemData, so a null
                    // ItemData empties the text.
                    await SetInputValue(itemText).ConfigureAwait(true);
                    // Update componentValue to null when the user sets the text as null externally.
                    TValue oldValue = componentValue;
                    // Value is set locally first. UpdateProperty then notifies ValueChanged and
                    // the edit context, and its result is stored again in both places.
                    componentValue = Value = multiColumnValue;
                    componentValue = Value = await SfBaseUtils.UpdateProperty(multiColumnValue, oldValue, ValueChanged, MultiColumnEditContext, ValueExpression).ConfigureAwait(true);
                    
                    // Update Index value for updating highlight and selection when select the item from items and while binding.
                    await UpdateDynamicIndex(isDynamicIndex).ConfigureAwait(true);

                    // Triggering change event manually. To trigger when value has been changed for both user and programmatic changes.
                    if (((isObjectValueBinding) ? !(CompareObjectValues(PreviousValue, Value)) : !SfBaseUtils.Equals(PreviousValue, Value)) && !IsInitialRendering)
                    {
                        // ValueChange fires only when Value differs from the last reported value
                        // and never during the first render. PreviousItemData is updated after the
                        // event, so the handler still sees the old item in PreviousItemData.
                        PreviousValue = Value;
                        var args = new ValueChangeEventArgs<TValue,TItem>() { IsInteracted = true, ItemData = ItemData,PreviousItemData = PreviousItemData,Value = Value };
                        if (ValueChange.HasDelegate)
                        {
                            await SfBaseUtils.InvokeEvent(ValueChange, args).ConfigureAwait(true);
                        }
                        PreviousItemData = ItemData;
                    }
                    else if (IsInitialRendering)
                    {
                        // During the first render, the initial item and value are only recorded as
                        // the baseline for later change events.
                        PreviousItemData = ItemData;
                        PreviousValue = Value;
                    }
                    // The validation classes are refreshed after every commit, so the error or
                    // success styling follows the new value.
                    UpdateValidateClass();
                }
            }
            catch (InvalidCastException ex)
            {
                // Conversion, null-reference and other errors are logged and then rethrown to the
                // caller.
                Console.WriteLine("Type conversion error: " + ex.Message);
                throw;
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected error: " + ex.Message);
                throw;
            }
        }

        private static bool CompareObjectValues(TValue oldValue, TValue newValue)
        {
            // Two nulls count as equal and a single null does not. Otherwise both values are
            // serialized to JSON with fields included and the strings are compared ordinally, so
            // equality depends on member values and their order, not on references.
            if (oldValue == null && newValue == null)
            {
                return true;
            }

            if (oldValue == null || newValue == null)
            {
                return false;
            }

            JsonSerializerOptions options = new JsonSerializerOptions
            {
                IncludeFields = true
            };
            string newValueJson = JsonSerializer.Serialize(newValue, options);
            string oldValueJson = JsonSerializer.Serialize(oldValue, options);
            return string.Equals(oldValueJson, newValueJson, StringComparison.Ordinal);
        }

        private IEnumerable<TItem> ExecuteSimpleQuery(IEnumerable<TItem> data, Query query)
        {
            // In-memory filter used when there is no data adaptor. It matches against the where
            // clause's field of each item, or the item's ToString() when the clause names no field
            // (primitive items). The first where clause supplies the operator, value
            // and case rule; an empty value, or an operator outside the switch, returns the data
            // unfiltered.
            IEnumerable<TItem> list = data;
            string filterCondition = FilterType.ToString().ToLower(CultureInfo.CurrentCulture);
            StringComparison ignoreCase = StringComparison.OrdinalIgnoreCase;
            string filterValue = string.Empty;
            string filterField = string.Empty;
            //Filter query procession has been done
            if (query?.Queries?.Where?.Count > 0)
            {
                var where = query.Queries.Where[0];
                filterCondition = where.Operator;
                filterValue = where.value?.ToString();
                filterField = where.Field;
                ignoreCase = where.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            }
            //Query processing logic has been changed and simplified
            if (!string.IsNullOrEmpty(filterValue))
            {
                Func<TItem, string> itemText = i => string.IsNullOrEmpty(filterField) ? i.ToString() : GetPropertyValue(i, filterField)?.ToString() ?? string.Empty;
                switch (filterCondition)
                {
                    case "startswith":
                        list = list.Where(i => itemText(i).StartsWith(filterValue, ignoreCase)).ToList();
                        break;
                    case "endswith":
                        list = list.Where(i => itemText(i).EndsWith(filterValue, ignoreCase)).ToList();
                        break;
                    case "contains":
                        // With contains and ignore-case, "ar" matches items whose text is "Mark"
                        // or "ARIA".
                        list = list.Where(i => itemText(i).Contains(filterValue, ignoreCase)).ToList();
                        break;
                    case "equals":
                        list = list.Where(i => itemText(i).Equals(filterValue, ignoreCase)).ToList();
                        break;
                }
            }

            // increasing the performance for data slicing for grid
            if (query?.Queries?.Take > 0)
            {
                // Take limits the filtered list, so 50 matches with Take 12 keep only the first
                // 12.
                list = list.Take(query?.Queries?.Take ?? 10);
            }

            return list;
        }

        private async Task UpdateDynamicIndex(bool isDynamic = false)
        {
            // Keeps Index in step with the committed value and notifies IndexChanged. For an
            // index-driven change the bound Index is kept or cleared; otherwise it is recomputed
            // from the position of Value in GridData.
            int? prevIndex = index;
            bool isValidIndex;
            if (AllowPaging)
            {
                if (isDynamic)
                {
                    isValidIndex = Index != null || (Index <= GridData?.Count() && Index <= PageSize);
                    index = Index = isValidIndex ? Index : null;
                    Index = isValidIndex ? await SfBaseUtils.UpdateProperty(Index, prevIndex, IndexChanged) : null;
                    index = Index;
                }
                else
                {
                    var pageIndex = GridData?.ToList().FindIndex(item => GetPropertyValue(item, ValueField).Equals(Value)) ?? null;
                    // Calculate the index of current item based by checking the page and selected item in that page
                    var currentIndex = (pageIndex < PageSize)
                        ? (pageIndex == null) ? null : pageIndex - 1
                        : pageIndex / PageSize;
                    index = Index = currentIndex;
                    Index = index = await SfBaseUtils.UpdateProperty(Index, prevIndex, IndexChanged);
                }
            }
            else
            {
                if (isDynamic)
                {
                    isValidIndex = (Index == null || Index > GridData?.Count());
                    index = isValidIndex ? null : Index;
                    Index = isValidIndex ? null : Index;
                    Index = isValidIndex ? null : await SfBaseUtils.UpdateProperty(Index, prevIndex, IndexChanged);
                    index = Index;
                }
                else
                {
                    // Check whether the Index is valid for the currently rendered itemdata.
                    var pageIndex = GridData?.ToList().FindIndex(item => GetPropertyValue(item, ValueField).Equals(Value)) ?? null;
                    // FindIndex gives -1 when Value is not in GridData, which becomes a null
                    // Index, and a null GridData also gives null. A value found in the third row
                    // gives Index 2.
                    Index = index = (pageIndex != -1) ? pageIndex : null;
                    Index = index = await SfBaseUtils.UpdateProperty(Index, prevIndex, IndexChanged);
                }
            }
        }

        private static bool IsPrimitiveDataType()
        {
            // Nullable value types, string, int, long, double, decimal and bool count as
            // primitive, and such items are their own value and text. Other types, including
            // DateTime and non-nullable enums, are handled as objects with fields.
            var type = typeof(TItem);
            return Nullable.GetUnderlyingType(type) != null || type == typeof(string) || type == typeof(Int64) || type == typeof(Int32) ||
            type == typeof(long) || type == typeof(double) || type == typeof(decimal) || type == typeof(bool);
        }

        /// <summary>
        /// Gets the value from the specified property.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private object GetPropertyValue(object dataObject, string propertyName)
        {
            // Tuple, dictionary, key-value-pair and struct items are read through
            // DataUtil.GetObject; all other types go through the reflection helper.
            return ((IsTuple(typeof(TItem)) || IsDictionaryOrKeyValuePairType()) || IsStructType()) ? DataUtil.GetObject(propertyName, dataObject) : ReflectionHelper.GetValue(dataObject, propertyName);
        }

        /// <summary>
        /// Helper to check whether type is Tuple type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static bool IsTuple(Type type) => type != null && type.IsGenericType && TupleTypes.Contains(type.GetGenericTypeDefinition());

        /// <summary>
        /// It holds all the Tuple types
        /// </summary>
        private static readonly HashSet<Type> TupleTypes = new HashSet<Type>
        {
            typeof(Tuple<>),
            typeof(Tuple<,>),
            typeof(Tuple<,,>),
            typeof(Tuple<,,,>),
            typeof(Tuple<,,,,>),
            typeof(Tuple<,,,,,>),
            typeof(Tuple<,,,,,,>),
            typeof(Tuple<,,,,,,,>),
            typeof(ValueTuple<>),
            typeof(ValueTuple<,>),
            typeof(ValueTuple<,,>),
            typeof(ValueTuple<,,,>),
            typeof(ValueTuple<,,,,>),
            typeof(ValueTuple<,,,,,>),
            typeof(ValueTuple<,,,,,,>),
            typeof(ValueTuple<,,,,,,,>)
        };

        /// <summary>
        /// Helper to check whether type is Dictionary/KeyValuePair.
        /// </summary>
        /// <returns></returns>
        private static bool IsDictionaryOrKeyValuePairType()
        {
            // KeyValuePair is matched through its generic definition. IDictionary<,> matches only
            // when TItem is that interface itself; a concrete Dictionary<,> is already caught by
            // the non-generic IDictionary check.
            Type itemType = typeof(TItem);
            return typeof(System.Collections.IDictionary).IsAssignableFrom(itemType) ||
            (itemType.IsGenericType && (itemType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>) ||
            itemType.GetGenericTypeDefinition() == typeof(IDictionary<,>)));
        }

        /// <summary>
        /// Helper to check whether type is Struct().
        /// </summary>
        /// <returns></returns>
        private static bool IsStructType()
        {
            // A user-defined struct counts here, and so do KeyValuePair and ValueTuple items;
            // primitives and enums do not.
            Type itemType = typeof(TItem);
            return itemType.IsValueType && !itemType.IsPrimitive && !itemType.IsEnum;
        }

        /// <summary>
        /// It is used to set the content for combobox popup
        /// </summary>
        private async Task ClientPopupRenderAsync()
        {
            // The second step of opening the popup, run after each render. It acts only when
            // ShowPopupAsync has set ShowGrid and IsListRendered and both popup elements exist.
            // Clearing IsListRendered limits this to once per opening, and IsListRendering marks
            // the popup as open. A cancelled task or a disposed renderer is logged, not thrown.
            try
            {
                if (ShowGrid && IsListRendered && !IsDestroyed)
                {
                    if (PopupElement.Context != null)
                    {
                        if (PopupHolderElement.Context != null)
                        {
                            IsListRendered = false;
                            IsListRendering = true;
                            ClientProperties property = GetProperty();
                            await InvokeMethod("sfBlazor.MultiColumnComboBox.renderPopup", DataId, PopupElement, PopupHolderElement, property, AppendTo).ConfigureAwait(true);
                            if (PopupOpened.HasDelegate == true)
                            {
                                await this.PopupOpened.InvokeAsync(null).ConfigureAwait(true);
                            }
                        }
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Renderer disposed during popup render: " + ex.Message);
            }
        }

        #region - getting value while initial render based on item and text.

        /// <summary>
        /// Get the item data based on text value.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private object GetValueByText(string text)
        {
            // Looks the text up in the loaded rows and then the whole data source (LookupData).
            // Primitive items use an equals clause with ignore-case; object items compare the text
            // field case-insensitively and need a non-null value field. For example, "paris"
            // matches an item whose text is "Paris".
            object item = null;
            if (GridData != null)
            {
                var fields = Fields;
                item = IsPrimitiveDataType() ?
                    // For primitive data
                    ExecuteSimpleQuery(LookupData, new Query().Where(string.Empty, "equals", text, true)).FirstOrDefault() :
                    // For object data
                    LookupData.FirstOrDefault(item => GetPropertyValue(item, fields.Value) != null && GetPropertyValue(item, fields.Text)?.ToString().Equals(text, StringComparison.OrdinalIgnoreCase) == true
                );
            }
            return item;
        }
        #endregion
        /// <summary>
        /// Get the form validation state
        /// </summary>
        protected void UpdateValidateClass()
        {
            const string INVALID = "invalid";
            const string ERROR_CLASS = "e-error";
            const string SUCCESS_CLASS = "e-success";
            const string MODIFIED_VALID = "modified valid";
            const string MODIFIED_INVALID = "modified invalid";
            // Acts only inside an edit context with a bound ValueExpression. The previous
            // validation class is removed together with a space on either side, the edit context's
            // class for the field is added, and runs of whitespace are collapsed.
            if (ValueExpression != null && MultiColumnEditContext != null)
            {
                FieldIdentifier identifier = FieldIdentifier.Create(ValueExpression);
                //Clearing the Validation classes from root element.
                ContainerElementClass = !string.IsNullOrEmpty(ValidClass) ? ContainerElementClass.RemoveClass(" " + ValidClass) : ContainerElementClass;
                ContainerElementClass = !string.IsNullOrEmpty(ValidClass) ? ContainerElementClass.RemoveClass(ValidClass + " ") : ContainerElementClass;

                // Set up and invalid CSS class depending on whether EditContext considers the field to be valid
                ValidClass = MultiColumnEditContext.FieldCssClass(identifier);

                // Updating the Validation classes to root element
                ContainerElementClass = !string.IsNullOrEmpty(ValidClass) ? ContainerElementClass.AddClass(ValidClass) : ContainerElementClass;
                // For example, "a  b   c" becomes "a b c".
                ContainerElementClass = Regex.Replace(ContainerElementClass, @"\s+", " ");

                //Updating based on the validation classes
                if (ValidClass == INVALID || ValidClass == MODIFIED_INVALID)
                {
                    // Invalid states get e-error instead of e-success, modified valid gets
                    // e-success, and plain valid gets neither class.
                    ContainerElementClass = ContainerElementClass.RemoveClass(SUCCESS_CLASS);
                    ContainerElementClass = ContainerElementClass.AddClass(ERROR_CLASS);
                }
                else if (ValidClass == MODIFIED_VALID)
                {
                    ContainerElementClass = ContainerElementClass.RemoveClass(ERROR_CLASS);
                    ContainerElementClass = ContainerElementClass.AddClass(SUCCESS_CLASS);
                }
                else if (ValidClass == "valid")
                {
                    ContainerElementClass = ContainerElementClass.RemoveClass(ERROR_CLASS);
                    ContainerElementClass = ContainerElementClass.RemoveClass(SUCCESS_CLASS);
                }
            }
        }
        /// <summary>
        /// Specifies the ValueChanged for the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }

        /// <summary>
        /// Specifies the IndexChange for the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public EventCallback<int?> IndexChanged { get; set; }

        /// <summary>
        /// Sets the expression to indicate a component validation state. 
        /// </summary>
        /// <value></value>
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }

        /// <summary>
        /// Specifies the EditContext for the MultiColumnComboBox component.
        /// </summary>
        [CascadingParameter] protected EditContext MultiColumnEditContext { get; set; }

        /// <summary>
        /// Closes the list popup of the MultiColumnComboBox component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public async Task ClosePopupActionAsync()
        {
            // Called from the script once the popup has closed. It hides the grid, stops the icon
            // animation, restores the unfiltered MainData as GridData when filtering is on, and
            // forgets the typed filter text.
            ShowGrid = false;
            ContainerElementClass = ContainerElementClass.RemoveClass(ICON_ANIMATION);
            GridData = AllowFiltering ? MainData : GridData;
            TypedString = string.Empty;
        }

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // A generated ID is used when none is given, and DataId mirrors it for every script
            // call.
            if (string.IsNullOrEmpty(ID))
            {
                ID = SfBaseUtils.GenerateID("multicolumncombobox");
            }
            DataId = ID;
            // Without filtering there is no separate main list, so main data counts as loaded from
            // the start; with filtering, the first load fills MainData.
            IsMainDataUpdated = !AllowFiltering;
            // SetDefaultValue runs before the class setters because it fills the stored copies
            // that HandlePropertyChanges later compares against.
            SetDefaultValue();
            UpdateAriaAttributes();
            SetRTL();
            SetCssClass();
            SetReadOnly();
        }
        /// <summary>
        /// True until the first OnAfterRenderAsync has resolved the initial Value or Index. While
        /// it is true, ValueChange and CustomValueUpdate are not raised and custom values are not
        /// committed.
        /// </summary>
        private bool IsInitialRendering { get; set; } = true;

        /// <summary>
        /// Holds the custom value container's class.
        /// </summary>
        private string ContainerElementClass { get; set; } = "e-multicolumn-container e-lib";

        /// <summary>
        /// Holds the root element's class.
        /// </summary>
        private string RootElementClass { get; set; } = "e-control e-multicolumn-input e-lib";

        /// <summary>
        /// Holds the dropdown icon's class.
        /// </summary>
        private List<string> DropdownIcon { get; set; } = new List<string>() { "e-multicolumn-list-icon" };

        /// <summary>
        /// Holds the reflection helper used to read the item values.
        /// </summary>
        private ReflectionHelper ReflectionHelper { get; set; } = new ReflectionHelper();

        /// <summary>
        /// Filled by UpdateChildProperties from the column definitions given by child content.
        /// </summary>
        private List<GridColumn> Columns { get; set; } = new List<GridColumn>();

        #region - Setting up default values for the component
        private void SetRTL()
        {
            // Reads the global RTL option, and the popup gets or loses e-rtl to match.
            EnableRtl = SyncfusionService.options.EnableRtl;
            PopupContainer = EnableRtl ? PopupContainer.AddClass(RTL) : PopupContainer.RemoveClass(RTL);
        }

        private void SetCssClass()
        {
            // The class is added only if the popup class string does not already contain it as a
            // substring, so repeated calls do not add it twice.
            if (!string.IsNullOrEmpty(CssClass) && PopupContainer != null &&!PopupContainer.Contains(CssClass, StringComparison.Ordinal))
            {
                PopupContainer = PopupContainer.AddClass(CssClass);
            }
        }

        private void SetReadOnly()
        {
            // Adds or removes e-readonly on the container, trimming any leftover spaces at the
            // ends.
            ContainerElementClass = ReadOnly ? ContainerElementClass.AddClass(READ_ONLY).Trim() : ContainerElementClass.RemoveClass(READ_ONLY).Trim();
        }

        private void SetDefaultValue()
        {
            query = Query;
            componentValue = Value;
            dataSource = DataSource;
            // TextField and ValueField each fall back to the other when blank, so giving only
            // ValueField "Id" uses "Id" for both. When both are blank, both stay blank.
            TextField = textField = string.IsNullOrWhiteSpace(TextField) ? ValueField : TextField;
            ValueField = valueField = string.IsNullOrWhiteSpace(ValueField) ? TextField : ValueField;
            groupByField = GroupByField;
            cssClass = CssClass;
            index = Index;
            readOnly = ReadOnly;
            Fields = new FieldSettingsModel() { Value = ValueField, Text = TextField, GroupBy = GroupByField};
            // Deleting is enabled on the grid because clearing the value calls DeleteRecordAsync.
            EditSettings = new GridEditSettings() { AllowDeleting = true };
            GroupSettings = new GridGroupSettings
            {
                Columns = new[] { GroupByField },
                ShowDropArea = false
            };
            // Paging starts from the PageSize and PageCount parameters, which are 12 and 8 by
            // default.
            PageSettings = new GridPageSettings()
            {
                PageSize = PageSize,
                PageCount = PageCount
            };
            GridTextWrapSettings = new GridTextWrapSettings()
            {
                WrapMode = this.TextWrapElement
            };
        }

        private const string READ_ONLY = "e-readonly";
        private const string RTL = "e-rtl";
        const string ICON_ANIMATION = "e-icon-anim";
        private const string INVALID = "invalid";
        private const string ERROR_CLASS = "e-error";
        private const string SUCCESS_CLASS = "e-success";
        private const string MODIFIED_VALID = "modified valid";
        private const string MODIFIED_INVALID = "modified invalid";

        /// <summary>
        /// Specifies the grid instance 
        /// </summary>
        private SfGrid<TItem> GridInstance { get; set; }
        private GridGroupSettings GroupSettings { get; set; }

        private GridTextWrapSettings GridTextWrapSettings { get; set; }

        /// <summary>
        /// Holds the Edit settings
        /// </summary>
        private GridEditSettings EditSettings { get; set; }

        /// <summary>
        /// Holds the Page settings
        /// </summary>
        private GridPageSettings PageSettings { get; set; }

        /// <summary>
        /// Specifies the Input Textbox component
        /// </summary>
        private SfInputBase InputBaseObject { get; set; }

        /// <summary>
        /// Holds the disable state of the MultiColumnComboBox component.
        /// </summary>
        private bool IsDestroyed { get; set; }

        /// <summary>
        /// Holds the disabled class of the dropdown icon.
        /// </summary>
        const string DISABLE_ICON = "e-ddl-disable-icon";

        /// <summary>
        /// Specifies whether the MultiColumnComboBox component is rendered in device mode.
        /// </summary>
        private bool IsDevice { get; set; }

        private bool StopClearButtonPropagation { get; set; }
        #endregion

        #region - ARIA Attributes
        /// <summary>
        /// Sets the hidden value to the element aria attribute.
        /// </summary>
        const string ARIA_LIVE = "aria-live";
        const string ASSERTIVE = "assertive";
        const string COMBO_BOX = "combobox";
        const string ROLE = "role";

        /// <summary>
        /// Sets the expand value to the element aria attribute.
        /// </summary>
        const string ARIA_EXPANDED = "aria-expanded";
        #endregion

        #region - Handling filtering action

        const string NO_RECORD_LOCALE_KEY = "ComboBox_NoRecordsTemplate";
        const string NO_RECORD_LOCALE_VALUE = "No records found";
        const string ACTION_FAILURE_LOCALE_KEY = "ComboBox_ActionFailureTemplate";
        const string ACTION_FAILURE_LOCALE_VALUE = "The action failure";

        #endregion

        #region - Popup Related

        /// <summary>
        /// Gets or sets a value indicating whether the component has been rendered successfully.
        /// </summary>
        private bool IsListRendered { get; set; }

        private const string ARIA_CONTROLS = "aria-controls";
        const string ARIA_AUTOCOMPLETE = "aria-autocomplete";
        const string BOTH = "both";
        const string AUTO_CORRECT = "autocorrect";
        const string OFF = "off";
        const string SPELL_CHECK = "spellcheck";
        const string AUTO_COMPLETE = "autocomplete";
        const string AUTO_CAPITAL = "autocapitalize";

        /// <summary>
        /// Specifies whether the popup is need to render or not.
        /// </summary>
        private bool IsListRendering { get; set; }

        /// <summary>
        /// Specifies whether the popup grid is shown.
        /// </summary>
        private bool ShowGrid { get; set; }
        #endregion - Popup Related
        #region - Public API implementation

        /// <summary>
        /// Focus the MultiColumnComboBox component if it is not in focus state.
        /// </summary>
        /// <returns></returns>
        public async Task FocusAsync()
        {
            try
            {
                // A cancelled script call is logged instead of thrown to the caller.
                await InvokeMethod("sfBlazor.MultiColumnComboBox.focusIn", DataId).ConfigureAwait(true);
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Focus out the component if the component is in focused state.
        /// </summary>
        /// <returns></returns>
        public async Task FocusOutAsync()
        {
            await InvokeMethod("sfBlazor.MultiColumnComboBox.focusOut", DataId).ConfigureAwait(true);
        }

        /// <summary>
        /// This method used to updateParentClass
        /// </summary>
        /// <param name="rootClass"></param>
        /// <param name="containerClass"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateParentClass(string rootClass, string containerClass)
        {
            // A null argument keeps the current class. The validation classes are reapplied
            // afterwards because the new container class may not include them.
            if (rootClass != null)
            {
                RootElementClass = rootClass;
            }

            if (containerClass != null)
            {
                ContainerElementClass = containerClass;
            }
            UpdateValidateClass();
        }

        /// <summary>
        /// Shows the popup if the popup is in hidden state.
        /// </summary>
        /// <returns></returns>
        public async Task ShowPopupAsync()
        {
            // The first step of opening the popup. It raises PopupOpening, loads data when none is
            // shown, and sets the flags and ARIA attributes; the script shows the popup later, in
            // ClientPopupRenderAsync after the next render. A cancelled PopupOpening leaves
            // everything unchanged.
            var EventArguments = new PopupOpeningEventArgs();
            if (PopupOpening.HasDelegate)
            {
                await PopupOpening.InvokeAsync(EventArguments).ConfigureAwait(true);
            }
            if (!EventArguments.Cancel)
            {
                // Data is loaded only when GridData is empty and the call does not follow a
                // filter. IsKeyAction is then reset for the next opening.
                if (!IsKeyAction && (GridData == null || !GridData.Any()))
                {
                    await UpdateMainListDataAsync().ConfigureAwait(true);
                    await SetGridDataAsync().ConfigureAwait(true);
                }
                IsKeyAction = false;
                IsListRendered = true;
                ShowGrid = true;
                SfBaseUtils.UpdateDictionary(ARIA_EXPANDED, TRUE, InputAttributes);
                // aria-controls is set to ID followed by _grid_content_table, for example
                // city_grid_content_table for the ID city.
                SfBaseUtils.UpdateDictionary(ARIA_CONTROLS, ID + "_grid_content_table", InputAttributes);
                ContainerElementClass = ContainerElementClass.AddClass(ICON_ANIMATION);
            }
        }

        /// <summary>
        /// Hides the popup if the popup is in visible state.
        /// </summary>
        /// <returns></returns>
        public async Task HidePopupAsync()
        {
            // A cancelled PopupClosing keeps the popup open, but the focus restore and the
            // IsSelected reset below still run.
            var eventArguments = new PopupClosingEventArgs();
            if (PopupClosing.HasDelegate)
            {
                await this.PopupClosing.InvokeAsync(eventArguments).ConfigureAwait(true);
            }
            if (!eventArguments.Cancel)
            {
                // IsListRendering is cleared before the script call, so key actions that arrive
                // meanwhile treat the popup as closed.
                IsListRendering = false;
                ClientProperties ClientElement = GetProperty();
                await InvokeMethod("sfBlazor.MultiColumnComboBox.closePopup", DataId, eventArguments, ClientElement).ConfigureAwait(true);
                SfBaseUtils.UpdateDictionary(ARIA_EXPANDED, FALSE, InputAttributes);
                InputAttributes.Remove(ARIA_CONTROLS);

                if (PopupClosed.HasDelegate)
                {
                    await PopupClosed.InvokeAsync(eventArguments).ConfigureAwait(true);
                }
            }
            // PersistFocus is false until Hide is first called, so earlier direct calls to
            // HidePopupAsync do not move focus back.
            if (PersistFocus)
            {
                await this.FocusAsync().ConfigureAwait(true);
            }
            // IsSelected is cleared so that the next opening re-selects the value's row when the
            // grid binds its data.
            IsSelected = false;
        }

        /// <summary>
        /// Filter the list items without initiating change event. This method triggers when easy binding is performed.
        /// </summary>
        /// <param name="dataSource">The data source to be shown in the popup.</param>
        /// <param name="query">The query to be applied on the data source.</param>
        public async Task FilterAsync(IEnumerable<TItem> dataSource, Query query = null)
        {
            // Lets a caller supply its own list. IsCustomFilteringAction stops GetQuery from
            // adding a text filter, and the list becomes the data manager's Json. It is loaded as
            // MainData first if nothing is loaded yet, then as GridData with the optional query.
            IsCustomFilteringAction = true;
            DataManager.Json = (IEnumerable<object>)dataSource;
            await UpdateMainListDataAsync(dataSource).ConfigureAwait(true);
            await SetGridDataAsync(dataSource, query).ConfigureAwait(true);
            if (!IsListRendering)
            {
                await ShowPopupAsync().ConfigureAwait(true);
            }
        }

        public async Task AddItemAsync(IEnumerable<TItem> items, int? itemIndex = null)
        {
            // When the components filter the data source.
            if (DataSource?.Count() != items.Count())
            {
                if (GridData == null || !GridData.Any())
                {
                    await SetGridDataAsync(DataSource, Query).ConfigureAwait(true);
                }
            }
            GridData = GridData ?? new List<TItem>();
            var dataIndex = GridData.Count();
            int index;
            // An itemIndex from 0 to count-1 inserts at that position; anything else appends. With
            // 5 rows, index 2 inserts before the third row, while index 5 or null appends.
            if (itemIndex != null && itemIndex >= 0 && itemIndex <= dataIndex - 1)
            {
                index = (int)itemIndex;
            }
            else
            {
                index = dataIndex;
            }

            // Update data source item items.
            var gridData = new List<TItem>(GridData);
            gridData.InsertRange(index, items);
            GridData = gridData;
            // With filtering on, the items also go into MainData, so they survive
            // ClosePopupActionAsync restoring it. A null itemIndex appends at the end of MainData;
            // otherwise the GridData position is reused.
            if (AllowFiltering)
            {
                var actionData = new List<TItem>(MainData);
                index = (itemIndex == null && MainData != null) ? MainData.Count() : index;
                actionData.InsertRange(index, items);
                MainData = actionData;
            }
        }

        /// <summary>
        /// To Get all the rendered itemdatas
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<TItem>> GetItemsAsync()
        {
            // Execute query to get data based on previous query if no data is available
            if (GridData == null || !GridData.Any())
            {
                // Marking main data as loaded first sends the loaded result to GridData rather
                // than MainData.
                IsMainDataUpdated = true;
                await SetGridDataAsync(DataSource, Query).ConfigureAwait(true);
            }
            return GridData;
        }

        /// <summary>
        /// Gets the Itemdata object based on the given external value.
        /// </summary>
        /// <param name="multiColumnComboBoxValue">specifies the external value.</param>
        public TItem GetDataByValue(TValue multiColumnComboBoxValue)
        {
            // Looks the value up in GridData only and returns default when the data is not loaded
            // or the value is not found. A nullable TValue is unwrapped first.
            if (GridData != null)
            {
                var propertyType = typeof(TValue);
                if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                {
                    propertyType = Nullable.GetUnderlyingType(propertyType);
                }

                string fields;
                if (IsPrimitiveDataType())
                {
                    // For primitive data
                    if (propertyType != null && propertyType.IsEnum)
                    {
                        // For primitive items with an enum value type, each item's text is parsed
                        // to the enum before it is compared.
                        return GridData.Where(item => SfBaseUtils.Equals((TValue)Enum.Parse(propertyType, item.ToString()), multiColumnComboBoxValue)).FirstOrDefault();
                    }
                    else
                    {
                        return GridData.Where(item => object.Equals(item, multiColumnComboBoxValue)).FirstOrDefault();
                    }
                }
                else
                {
                    // For object data
                    if (propertyType == typeof(TItem))
                    {
                        // When TValue is the item type, items are matched by comparing their JSON
                        // with fields included, as in DynamicValueChange.
                        JsonSerializerOptions options = new JsonSerializerOptions
                        {
                            IncludeFields = true
                        };
                        string ddlStringValue = JsonSerializer.Serialize(multiColumnComboBoxValue, options);
                        return GridData.Where(item => string.Equals(JsonSerializer.Serialize(item, options), ddlStringValue, StringComparison.Ordinal)).FirstOrDefault();
                    }
                    else
                    {
                        // For object items the value field is read, or "value" when none is set,
                        // then converted to the value type and compared. An enum value is first
                        // re-parsed from its name.
                        fields = !string.IsNullOrEmpty(Fields?.Value) ? Fields.Value : "value";
                        multiColumnComboBoxValue = propertyType != null && propertyType.IsEnum && multiColumnComboBoxValue != null ? (TValue)Enum.Parse(propertyType, multiColumnComboBoxValue.ToString()) : multiColumnComboBoxValue;
                        return GridData.Where(item => SfBaseUtils.Equals((TValue)GetPropertyValue(item, fields).ChangeType(propertyType), multiColumnComboBoxValue)).FirstOrDefault();
                    }
                }
            }
            return default(TItem);
        }

        /// <summary>
        /// Hide the spinner.
        /// </summary>
        private async Task HideSpinnerAsync()
        {
            if (InputBaseObject != null && InputBaseObject.SpinnerObj != null)
            {
                // The dropdown icon's disabled class is removed when a load ends, whether or not
                // it had been added.
                DropdownIcon[0] = DropdownIcon[0].RemoveClass(DISABLE_ICON);
                await InputBaseObject.SpinnerObj.HideAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Show the spinner.
        /// </summary>
        private async Task ShowSpinnerAsync()
        {
            if (InputBaseObject != null && InputBaseObject.SpinnerObj != null)
            {
                await InputBaseObject.SpinnerObj.ShowAsync().ConfigureAwait(true);
            }
        }
        #endregion -  public API implementation

        /// <summary>
        /// An event triggered when the component is created successfully. 
        /// </summary>
        [Parameter] public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Event triggered when the component gets destroyed successfully.
        /// </summary>
        [Parameter] public EventCallback<object> Destroyed { get; set; }

        /// <summary>
        /// An onActionBegin a function executes when the data query initiate to the grid.
        /// </summary>
        [Parameter] public EventCallback<ActionBeginEventArgs> OnActionBegin { get; set; }

        /// <summary>
        /// A failure function executes when a data fetch request fails to the grid.
        /// </summary>
        [Parameter] public EventCallback<Exception> OnActionFailure { get; set; }

        /// <summary>
        /// An onActionComplete function executes when the data associated with the grid has been loaded.
        /// </summary>
        [Parameter] public EventCallback<ActionCompleteEventArgs<TItem>> OnActionComplete { get; set; }

        /// <summary>
        /// Triggers while the option (item) is selecting in the MultiColumnComboBox.
        /// </summary>
        [Parameter] public EventCallback<ValueSelectEventArgs<TItem>> OnValueSelect { get; set; }

        /// <summary>
        /// An event triggered when the value and Index changed. 
        /// </summary>
        [Parameter] public EventCallback<ValueChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        /// <summary>
        /// An event triggers when the searched text has been changed.
        /// The event argument contains the Cancel value, which helps to prevent the default filtering action. 
        /// </summary>
        [Parameter] public EventCallback<FilteringEventArgs> Filtering { get; set; }

        /// <summary>
        /// Triggers when a component gets focused.
        /// </summary>
        [Parameter] public EventCallback<object> Focus { get; set; }

        /// <summary>
        /// Triggers when a component lose its focus state.
        /// </summary>
        [Parameter] public EventCallback<object> Blur { get; set; }

        /// <summary>
        /// An event triggers while opening the popup in the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public EventCallback<PopupOpeningEventArgs> PopupOpening { get; set; }

        /// <summary>
        /// An event triggers while closeing the popup in the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public EventCallback<PopupClosingEventArgs> PopupClosing { get; set; }

        /// <summary>
        /// An event triggers when a custom value is entered in the MultiColumnComboBox component.
        /// </summary>
        [Parameter] public EventCallback<CustomValueUpdateEventArgs<TItem>> CustomValueUpdate { get; set; }

        /// <summary>
        /// An event triggers when the popup has opened.
        /// </summary>
        [Parameter] public EventCallback<object> PopupOpened { get; set; }

        /// <summary>
        /// An event triggers when the popup has closed.
        /// </summary>
        [Parameter] public EventCallback<object> PopupClosed { get; set; }

        /// <summary>
        /// Event triggers when the value has been changed in the input.
        /// </summary>
        [Parameter] public EventCallback<ChangeEventArgs> OnInput { get; set; }

        #region - Keyboard actions handler

        /// <summary>
        /// Triggers on every Key Up.
        /// </summary>
        /// <param name="args"></param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task KeyActionHandler(KeyActions args)
        {
            // Entry point for the script's key handling; a null argument is ignored. A call from
            // the script is no UI event, so the component renders itself afterwards (an opened
            // popup is placed in the render that follows).
            if (args != null)
            {
                await KeyboardActionHandlerAsync(args).ConfigureAwait(true);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Hides the popup.
        /// </summary>
        /// <param name="persistFocus">Hide popup and focus in MultiColumnComboBox component based on the parameter value.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task Hide(bool persistFocus = true)
        {
            // The focus choice applies to this one call and is then set back to true, which direct
            // HidePopupAsync calls see from then on.
            PersistFocus = persistFocus;
            await HidePopupAsync().ConfigureAwait(true);
            PersistFocus = true;
        }

        /// <summary>
        /// Loads the next PageSize rows (of the filter's matches while filtering) when the popup
        /// without a pager is scrolled to its end.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task PopupScrollEndAsync()
        {
            if (!AllowPaging && GridData != null)
            {
                LoadedCount = GridData.Count() + PageSize;
                await SetGridDataAsync().ConfigureAwait(true);
                StateHasChanged();
            }
        }

        #endregion

        #region - Properties change handler

        private string ValidClass { get; set; }

        /// <summary>
        /// Specifies the index of the selection.
        /// </summary>
        private bool IsIndexChanged { get; set; }

        #endregion

        #region - Overriden methods

        /// <summary>
        /// This method is used to update the component model while changing the parameter value.
        /// </summary>
        protected async override Task OnParametersSetAsync()
        {
            // Order matters: the data manager is set for the current DataSource first, then the
            // four tracked parameters are compared, and value, index and data changes are handled
            // before the class and field changes, the ARIA attributes and the validation classes.
            await base.OnParametersSetAsync();
            SetDataManager<TItem>(DataSource);
            await PropertyParametersSetAsync();
            if (PropertyChanges.Count > 0)
            {
                var parameters = new Dictionary<string, object>(PropertyChanges);
                if (PropertyChanges.ContainsKey("Value"))
                {
                    object previousValue;
                    // PreviousValue takes the value from before this change when one was tracked,
                    // so a later ValueChange compares against what the parent had bound before.
                    PreviousValue = PrevChanges != null && PrevChanges.Count != 0 && PrevChanges.TryGetValue("Value", out previousValue) ? (TValue)previousValue : PreviousValue;

                    PropertyChanges.Remove("Value");
                    await DynamicValueChange(Value).ConfigureAwait(true);
                    await TriggerValueChangeAsync().ConfigureAwait(true);
                }
                if (PropertyChanges.ContainsKey("Index"))
                {
                    IsIndexChanged = true;
                    // An Index change resolves the value at that row, which overrides the Value
                    // parameter.
                    await DynamicValueChange(Value, true).ConfigureAwait(true);
                    PropertyChanges.Remove("Index");
                }

                if (PropertyChanges.ContainsKey("DataSource") || PropertyChanges.ContainsKey("Query"))
                {
                    // A new DataSource or Query resets the loaded flag so the next load refills
                    // MainData, then GridData is reloaded from the new source.
                    IsMainDataUpdated = false;
                    await UpdateMainListDataAsync().ConfigureAwait(true);
                    await SetGridDataAsync().ConfigureAwait(true);
                    PropertyChanges.Remove("DataSource");
                    // After a data reload, the current value becomes the baseline, so it does not
                    // later count as a change.
                    if (!SfBaseUtils.Equals(PreviousValue, Value))
                    {
                        PreviousValue = Value;
                    }
                }
            }
            await HandlePropertyChanges().ConfigureAwait(true);
            UpdateAriaAttributes();
            UpdateValidateClass();
        }

        /// <summary>
        /// Set while an arrow, home or end move is being applied; see UpdateUpDownActionAsync.
        /// </summary>
        private bool IsProcessingKey { get; set; }

        /// <summary>
        /// This method is used after the component has been rendered.
        /// </summary>
        /// <param name="firstRender">
        /// If the <paramref name="firstRender"/> is true, then after the component is successfully rendered.
        /// </param>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // On the first render, a bound Value or Index is resolved to its item and text,
                // and Index takes precedence when both are set. IsInitialRendering is cleared only
                // afterwards, so this initial commit raises no ValueChange.
                if (Value != null || Index != null)
                {
                    await DynamicValueChange(Value, Index != null).ConfigureAwait(true);
                }
                IsInitialRendering = false;
                if (Created.HasDelegate)
                {
                    await Created.InvokeAsync(null).ConfigureAwait(true);
                }
            }
            // Runs after every render to finish any popup opening requested by ShowPopupAsync.
            await ClientPopupRenderAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Called after the component is rendered successfully and the JavaScript needs to be initiated.
        /// </summary>
        internal async override Task OnAfterScriptRendered()
        {
            try
            {
                // The script is initialized with the input's container and input elements and the
                // .NET reference through which the JSInvokable methods can be called. Without the
                // input component nothing is set up.
                if (InputBaseObject != null)
                {
                    var property = GetProperty();
                    IsDevice = SyncfusionService.IsDeviceMode;
                    await InvokeMethod("sfBlazor.MultiColumnComboBox.initialize", DataId, InputBaseObject.ContainerElement, InputBaseObject.InputElement, DotnetObjectReference
                     , property).ConfigureAwait(true);
                }
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// To notify the component that the property has been changed or component has been destroyed and to remove the events.
        /// </summary>
        internal async override void ComponentDispose()
        {
            try
            {
                // Runs only once, and only for a rendered component. It raises Destroyed, drops
                // references, then tells the script to destroy itself. The method is async void,
                // so the listed interop and state exceptions are caught and logged here.
                if (!IsDestroyed && IsRendered)
                {
                    base.ComponentDispose();
                    // Trigger the destroyed event.
                    if (Destroyed.HasDelegate)
                    {
                        await Destroyed.InvokeAsync().ConfigureAwait(true);
                    }
                    // IsDestroyed also stops ClientPopupRenderAsync from opening the popup after
                    // disposal.
                    IsDestroyed = true;

                    // To remove the data manager instance.
                    DataManager = null;

                    //Clearing memory
                    ChildContent = null;
                    GridInstance = null;
                    InputBaseObject = null;
                    ActionFailureTemplate = null;
                    NoRecordsTemplate = null;
                    GroupTemplate = null;
                    FooterTemplate = null;
                    Fields = null;
                    // Calls the dispose method in MultiColumnComboBoxInteropAdaptor.js file.
                    await InvokeMethod("sfBlazor.MultiColumnComboBox.destroy", DataId).ConfigureAwait(true);
                    await this.WindowInstanceDispose(ID).ConfigureAwait(true);
                }
            }
            catch (OperationCanceledException ex)
            {
                Console.WriteLine("Operation canceled during dispose: " + ex.Message);
            }
            catch (JSDisconnectedException ex)
            {
                Console.WriteLine("JS interop disconnected during dispose: " + ex.Message);
            }
            catch (JSException ex)
            {
                Console.WriteLine("JS interop error during dispose: " + ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("Object disposed during dispose: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference during dispose: " + ex.Message);
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine("Argument error during dispose: " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation during dispose: " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Holds the value, text and group field names of the data items.
        /// </summary>
        private sealed class FieldSettingsModel
        {
            /// <summary>
            /// Name of the field to group by, copied from GroupByField whenever Fields is rebuilt.
            /// </summary>
            public string GroupBy { get; set; }

            public string Text { get; set; }

            public string Value { get; set; }
        }
    }
}

// Stand-in: Syncfusion.Blazor.Grids.SfGrid (replaces the vendor's data grid). Renders the data as
// an HTML table with the given (or generated) columns, cell templates, sorting by header click,
// text wrap, row selection (click or SelectRowAsync, raising RowSelecting/RowSelected), paging and
// grouping; it raises DataBound, OnActionBegin/Complete/Failure and PageChanged.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Grids
{
    public partial class SfGrid<TValue> : SfDataBoundComponent, IGridOwner
    {
        private readonly List<GridColumn> tagColumns = new List<GridColumn>();
        private GridTextWrapSettings textWrap;
        private GridSelectionSettings selection;
        private GridPageSettings paging;
        private GridGroupSettings grouping;
        private GridEditSettings editing;
        private GridEvents<TValue> events;
        private string sortField;
        private bool sortDescending;
        private int currentPage = 1;
        private bool preventRender;
        private bool dataBoundPending = true;
        private object lastData;
        private List<TValue> pageRows = new List<TValue>();
        private List<object> viewData = new List<object>();

        [Parameter]
        public IEnumerable<TValue> DataSource { get; set; }

        [Parameter]
        public Query Query { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Height { get; set; } = "auto";

        [Parameter]
        public string Width { get; set; } = "auto";

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool AllowPaging { get; set; }

        [Parameter]
        public bool AllowSorting { get; set; }

        [Parameter]
        public bool AllowTextWrap { get; set; }

        [Parameter]
        public bool AllowSelection { get; set; } = true;

        [Parameter]
        public bool AllowGrouping { get; set; }

        [Parameter]
        public GridLine GridLines { get; set; } = GridLine.Default;

        [Parameter]
        public double RowHeight { get; set; }

        /// <summary>Columns given as objects (instead of, or besides, GridColumn tags).</summary>
        [Parameter]
        public List<GridColumn> Columns { get; set; }

        [Parameter]
        public RenderFragment EmptyRecordTemplate { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        /// <summary>Index of the selected row in the current view, or -1.</summary>
        public int SelectedRowIndex { get; private set; } = -1;

        /// <summary>The records (or groups) shown now, after sorting, paging and grouping.</summary>
        public IEnumerable<object> CurrentViewData => viewData;

        /// <summary>The records of the rendered rows.</summary>
        public List<TValue> Rows => pageRows;

        void IGridOwner.Refresh() => InvokeAsync(StateHasChanged);

        void IGridOwner.AddColumn(GridColumn column)
        {
            if (!tagColumns.Contains(column))
            {
                tagColumns.Add(column);
            }
        }

        void IGridOwner.RemoveColumn(GridColumn column)
        {
            if (tagColumns.Remove(column))
            {
                InvokeAsync(StateHasChanged);
            }
        }

        void IGridOwner.SetSettings(object settings)
        {
            switch (settings)
            {
                case GridTextWrapSettings wrap:
                    textWrap = wrap;
                    break;
                case GridSelectionSettings select:
                    selection = select;
                    break;
                case GridPageSettings page:
                    if (paging == null)
                    {
                        currentPage = Math.Max(1, page.CurrentPage);
                    }
                    paging = page;
                    break;
                case GridGroupSettings group:
                    grouping = group;
                    break;
                case GridEditSettings edit:
                    editing = edit;
                    break;
                case GridEvents<TValue> gridEvents:
                    events = gridEvents;
                    break;
            }
        }

        /// <summary>Stops (true) or resumes (false) rendering, for batches of changes.</summary>
        public void PreventRender(bool preventRender = true)
        {
            this.preventRender = preventRender;
        }

        protected override bool ShouldRender() => !preventRender;

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            SetDataManager<TValue>(DataSource);
            if (!ReferenceEquals(lastData, DataSource))
            {
                lastData = DataSource;
                dataBoundPending = true;
                SelectedRowIndex = -1;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (dataBoundPending)
            {
                dataBoundPending = false;
                if (events != null)
                {
                    await SfBaseUtils.InvokeEvent<object>(events.DataBound, null).ConfigureAwait(true);
                }
            }
        }

        /// <summary>Selects the row at <paramref name="index"/> of the current view (raising RowSelecting and RowSelected).</summary>
        public Task SelectRowAsync(int index, bool isToggle = false)
        {
            // The isToggle argument is ignored here, so selecting a row that is already selected
            // keeps it selected. In Syncfusion, SelectRowAsync with isToggle true deselects a row
            // that is already selected.
            return SelectAsync(index, null);
        }

        /// <summary>The selected records.</summary>
        public Task<List<TValue>> GetSelectedRecordsAsync()
        {
            // This stub keeps a single selected index, so the list holds at most one record.
            // Syncfusion's grid returns every selected row when multiple selection is on.
            var selected = new List<TValue>();
            if (SelectedRowIndex >= 0 && SelectedRowIndex < pageRows.Count)
            {
                selected.Add(pageRows[SelectedRowIndex]);
            }
            return Task.FromResult(selected);
        }

        /// <summary>Removes the selected record (with AllowDeleting and a list data source) and clears the selection.</summary>
        public Task DeleteRecordAsync()
        {
            // This stub raises no OnActionBegin or OnActionComplete for a delete. It only removes
            // the record from a data source that is a writable, resizable IList. Syncfusion's grid
            // raises those action events with a Delete request type.
            if (SelectedRowIndex >= 0 && SelectedRowIndex < pageRows.Count && editing?.AllowDeleting == true && DataSource is IList list && !list.IsReadOnly && !list.IsFixedSize)
            {
                list.Remove(pageRows[SelectedRowIndex]);
            }
            SelectedRowIndex = -1;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>Redraws the grid from its data source.</summary>
        public Task Refresh()
        {
            dataBoundPending = true;
            return InvokeAsync(StateHasChanged);
        }

        private async Task SelectAsync(int index, MouseEventArgs mouse)
        {
            if (!AllowSelection || index < 0 || index >= pageRows.Count)
            {
                return;
            }
            TValue data = pageRows[index];
            if (events != null)
            {
                var selecting = new RowSelectingEventArgs<TValue> { Data = data, RowIndex = index, IsInteracted = mouse != null, Event = mouse, IsCtrlPressed = mouse?.CtrlKey ?? false, IsShiftPressed = mouse?.ShiftKey ?? false };
                await SfBaseUtils.InvokeEvent(events.RowSelecting, selecting).ConfigureAwait(true);
                if (selecting.Cancel)
                {
                    return;
                }
            }
            SelectedRowIndex = index;
            if (events != null)
            {
                await SfBaseUtils.InvokeEvent(events.RowSelected, new RowSelectEventArgs<TValue> { Data = data, RowIndex = index, IsInteracted = mouse != null }).ConfigureAwait(true);
            }
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        private async Task<bool> BeginAction(ActionEventArgs<TValue> args)
        {
            if (events == null)
            {
                return true;
            }
            await SfBaseUtils.InvokeEvent(events.OnActionBegin, args).ConfigureAwait(true);
            return !args.Cancel;
        }

        private async Task CompleteAction(ActionEventArgs<TValue> args)
        {
            dataBoundPending = true;
            if (events != null)
            {
                await SfBaseUtils.InvokeEvent(events.OnActionComplete, args).ConfigureAwait(true);
            }
        }

        private async Task Sort(GridColumn column)
        {
            if (!AllowSorting || !column.AllowSorting || string.IsNullOrEmpty(column.Field))
            {
                return;
            }
            // Sorting here is by one column only: a click on another column replaces the sort.
            // Syncfusion's grid can also sort by several columns at once when multi-sorting is
            // allowed.
            bool descending = sortField == column.Field && !sortDescending;
            var args = new ActionEventArgs<TValue> { RequestType = "Sorting", ColumnName = column.Field, Direction = descending ? "Descending" : "Ascending" };
            if (!await BeginAction(args).ConfigureAwait(true))
            {
                return;
            }
            sortField = column.Field;
            sortDescending = descending;
            SelectedRowIndex = -1;
            await CompleteAction(args).ConfigureAwait(true);
        }

        private async Task ChangePage(int page)
        {
            int previous = currentPage;
            if (page == previous || page < 1)
            {
                return;
            }
            var args = new ActionEventArgs<TValue> { RequestType = "Paging", CurrentPage = page, PreviousPage = previous };
            if (!await BeginAction(args).ConfigureAwait(true))
            {
                return;
            }
            currentPage = page;
            SelectedRowIndex = -1;
            await CompleteAction(args).ConfigureAwait(true);
            if (events != null)
            {
                await SfBaseUtils.InvokeEvent(events.PageChanged, new GridPageChangedEventArgs { CurrentPage = page, PreviousPage = previous, CurrentPageSize = paging?.PageSize ?? 12 }).ConfigureAwait(true);
            }
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        private List<GridColumn> VisibleColumns()
        {
            var columns = new List<GridColumn>();
            if (Columns != null)
            {
                columns.AddRange(Columns);
            }
            columns.AddRange(tagColumns);
            if (columns.Count == 0)
            {
                // No columns given: one per public property of the record type.
                Type type = typeof(TValue);
                if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
                {
                    columns.Add(new GridColumn { HeaderText = type.Name });
                }
                else
                {
                    foreach (var property in type.GetProperties().Where(property => property.GetIndexParameters().Length == 0))
                    {
                        columns.Add(new GridColumn { Field = property.Name, HeaderText = property.Name });
                    }
                }
            }
            return columns.Where(column => column.Visible).ToList();
        }

        private List<TValue> Records()
        {
            IEnumerable<TValue> records = DataSource ?? Enumerable.Empty<TValue>();
            if (Query != null)
            {
                records = ((DataManager.ExecuteLocal(Query, records) as IEnumerable) ?? records).Cast<TValue>();
            }
            if (!string.IsNullOrEmpty(sortField))
            {
                Func<TValue, object> key = item => DataUtil.GetObject(sortField, item);
                records = sortDescending ? records.OrderByDescending(key, Comparer<object>.Create(DataUtil.CompareValues)) : records.OrderBy(key, Comparer<object>.Create(DataUtil.CompareValues));
            }
            return records.ToList();
        }

        private static string CellText(GridColumn column, object item)
        {
            object value = string.IsNullOrEmpty(column.Field) ? item : DataUtil.GetObject(column.Field, item);
            if (value == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(column.Format) && value is IFormattable formattable)
            {
                try
                {
                    return formattable.ToString(column.Format, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IGridOwner>>(0);
            builder.AddComponentParameter(1, "Value", (IGridOwner)this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();

            List<GridColumn> columns = VisibleColumns();
            List<TValue> records = Records();
            int pageSize = paging?.PageSize > 0 ? paging.PageSize : 12;
            int pageCount = AllowPaging ? Math.Max(1, (int)Math.Ceiling(records.Count / (double)pageSize)) : 1;
            currentPage = Math.Clamp(currentPage, 1, pageCount);
            pageRows = AllowPaging ? records.Skip((currentPage - 1) * pageSize).Take(pageSize).ToList() : records;
            // Only the first named group column is used here, so there is one level of grouping.
            // Syncfusion's grid nests a group level for every column listed in its group settings.
            string groupField = grouping?.Columns?.FirstOrDefault(name => !string.IsNullOrWhiteSpace(name));
            List<IGrouping<object, TValue>> groups = null;
            if (!string.IsNullOrEmpty(groupField))
            {
                groups = pageRows.GroupBy(item => DataUtil.GetObject(groupField, item)).ToList();
                pageRows = groups.SelectMany(group => group).ToList();
                viewData = groups.Select(group => (object)new Group<TValue> { Key = group.Key, Field = groupField, CountItems = group.Count(), Items = group.Cast<object>().ToList() }).ToList();
            }
            else
            {
                viewData = pageRows.Cast<object>().ToList();
            }
            bool wrapContent = AllowTextWrap && (textWrap == null || textWrap.WrapMode != WrapMode.Header);
            bool wrapHeader = AllowTextWrap && (textWrap == null || textWrap.WrapMode != WrapMode.Content);
            // GridLines only tells None apart from every other value, and all other values draw
            // horizontal row borders only. Syncfusion's grid also draws vertical lines for the
            // Vertical and Both settings.
            string border = GridLines == GridLine.None ? "none" : "1px solid #e0e0e0";

            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-grid e-lib", AllowTextWrap ? "e-wrap" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "style", "width:" + (WidgetHelpers.Length(Width) ?? "auto"));
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "e-gridcontent");
            builder.AddAttribute(11, "style", "overflow:auto;height:" + (WidgetHelpers.Length(Height) ?? "auto"));
            builder.OpenElement(12, "table");
            builder.AddAttribute(13, "class", "e-table");
            builder.AddAttribute(14, "role", "grid");
            builder.AddAttribute(15, "style", "width:100%;border-collapse:collapse;table-layout:fixed");
            builder.OpenElement(16, "colgroup");
            foreach (GridColumn column in columns)
            {
                builder.OpenElement(17, "col");
                builder.AddAttribute(18, "style", string.IsNullOrEmpty(column.Width) ? null : "width:" + WidgetHelpers.Length(column.Width));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(19, "thead");
            builder.OpenElement(20, "tr");
            builder.AddAttribute(21, "class", "e-columnheader");
            foreach (GridColumn column in columns)
            {
                bool sorted = sortField != null && sortField == column.Field;
                builder.OpenElement(22, "th");
                builder.AddAttribute(23, "class", WidgetHelpers.Classes("e-headercell", sorted ? "e-sorted" : null));
                builder.AddAttribute(24, "style", "position:sticky;top:0;background:#fafafa;z-index:1;padding:6px 8px;font-weight:600;border-bottom:" + border + ";text-align:" + column.TextAlign.ToString().ToLowerInvariant() +
                    (wrapHeader ? ";white-space:normal" : ";white-space:nowrap;overflow:hidden;text-overflow:ellipsis") + (AllowSorting ? ";cursor:pointer" : string.Empty));
                builder.AddAttribute(25, "aria-sort", sorted ? (sortDescending ? "descending" : "ascending") : null);
                if (AllowSorting)
                {
                    builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Sort(column)));
                }
                if (column.HeaderTemplate != null)
                {
                    builder.AddContent(27, column.HeaderTemplate(column));
                }
                else
                {
                    builder.AddContent(28, column.HeaderText ?? column.Field);
                }
                if (sorted)
                {
                    builder.AddContent(29, sortDescending ? " \u25BC" : " \u25B2");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(30, "tbody");
            if (pageRows.Count == 0)
            {
                builder.OpenElement(31, "tr");
                builder.AddAttribute(32, "class", "e-emptyrow");
                builder.OpenElement(33, "td");
                builder.AddAttribute(34, "colspan", Math.Max(1, columns.Count));
                builder.AddAttribute(35, "style", "padding:6px 8px");
                if (EmptyRecordTemplate != null)
                {
                    builder.AddContent(36, EmptyRecordTemplate);
                }
                else
                {
                    builder.AddContent(37, "No records to display");
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            int rowIndex = 0;
            foreach (var group in groups ?? new List<IGrouping<object, TValue>> { null })
            {
                if (group != null)
                {
                    builder.OpenElement(38, "tr");
                    builder.AddAttribute(39, "class", "e-groupcaptionrow");
                    builder.OpenElement(40, "td");
                    builder.AddAttribute(41, "class", "e-groupcaption");
                    builder.AddAttribute(42, "colspan", Math.Max(1, columns.Count));
                    builder.AddAttribute(43, "style", "padding:6px 8px;font-weight:600;background:#f3f3f3");
                    GridColumn groupColumn = columns.FirstOrDefault(column => column.Field == groupField);
                    var caption = new CaptionTemplateContext { Count = group.Count(), Key = group.Key, Field = groupField, HeaderText = groupColumn?.HeaderText ?? groupField };
                    if (grouping.CaptionTemplate != null)
                    {
                        builder.AddContent(44, grouping.CaptionTemplate(caption));
                    }
                    else
                    {
                        builder.AddContent(45, caption.HeaderText + ": " + caption.Key + " - " + caption.Count + " item" + (caption.Count == 1 ? string.Empty : "s"));
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                foreach (TValue item in group ?? (IEnumerable<TValue>)pageRows)
                {
                    int index = rowIndex++;
                    bool isSelected = index == SelectedRowIndex;
                    builder.OpenElement(46, "tr");
                    builder.AddAttribute(47, "class", WidgetHelpers.Classes("e-row", isSelected ? "e-active" : null, index % 2 == 1 ? "e-altrow" : null));
                    builder.AddAttribute(48, "role", "row");
                    builder.AddAttribute(49, "aria-selected", isSelected ? "true" : null);
                    builder.AddAttribute(50, "style", (isSelected ? "background:#e7f1ff;" : string.Empty) + (AllowSelection ? "cursor:pointer;" : string.Empty) + (RowHeight > 0 ? "height:" + RowHeight.ToString(CultureInfo.InvariantCulture) + "px" : string.Empty));
                    builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectAsync(index, args)));
                    foreach (GridColumn column in columns)
                    {
                        builder.OpenElement(52, "td");
                        if (column.CustomAttributes != null)
                        {
                            builder.AddMultipleAttributes(53, column.CustomAttributes.Where(pair => !string.Equals(pair.Key, "class", StringComparison.OrdinalIgnoreCase)));
                        }
                        builder.AddAttribute(54, "class", WidgetHelpers.Classes("e-rowcell", column.CustomAttributes != null && column.CustomAttributes.TryGetValue("class", out object cellClass) ? cellClass?.ToString() : null));
                        bool wrap = wrapContent || column.ClipMode == TextOverflowMode.Wrap;
                        builder.AddAttribute(55, "style", "padding:6px 8px;border-bottom:" + border + ";text-align:" + column.TextAlign.ToString().ToLowerInvariant() +
                            (wrap ? ";white-space:normal;overflow-wrap:anywhere" : ";white-space:nowrap;overflow:hidden;text-overflow:" + (column.ClipMode == TextOverflowMode.Clip ? "clip" : "ellipsis")));
                        string text = column.Template == null && !column.DisplayAsCheckBox ? CellText(column, item) : null;
                        if (column.ClipMode == TextOverflowMode.EllipsisWithTooltip && text != null)
                        {
                            builder.AddAttribute(56, "title", text);
                        }
                        if (column.Template != null)
                        {
                            builder.AddContent(57, column.Template(item));
                        }
                        else if (column.DisplayAsCheckBox)
                        {
                            builder.OpenElement(58, "input");
                            builder.AddAttribute(59, "type", "checkbox");
                            builder.AddAttribute(60, "disabled", true);
                            builder.AddAttribute(61, "checked", DataUtil.GetObject(column.Field, item) is bool on && on);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddContent(62, text);
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            if (AllowPaging && pageCount > 1)
            {
                int shown = paging?.PageCount > 0 ? paging.PageCount : 8;
                int first = Math.Max(1, Math.Min(currentPage - (shown / 2), pageCount - shown + 1));
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "e-gridpager e-pager");
                builder.AddAttribute(65, "style", "display:flex;gap:4px;align-items:center;padding:4px 8px");
                for (int page = first; page < first + shown && page <= pageCount; page++)
                {
                    int target = page;
                    builder.OpenElement(66, "button");
                    builder.AddAttribute(67, "type", "button");
                    builder.AddAttribute(68, "class", WidgetHelpers.Classes("e-link e-numericitem", target == currentPage ? "e-currentitem e-active" : null));
                    builder.AddAttribute(69, "aria-current", target == currentPage ? "page" : null);
                    builder.AddAttribute(70, "style", "border:none;background:" + (target == currentPage ? "#e7f1ff" : "transparent") + ";cursor:pointer;padding:2px 6px");
                    builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangePage(target)));
                    builder.AddContent(72, target);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}

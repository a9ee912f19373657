// Stand-in: enums, event args and settings tags of Syncfusion.Blazor.Grids (replace the vendor's
// grid types): columns, text wrap, selection, paging, grouping, editing and the grid events.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Grids
{
    public enum TextAlign
    {
        Left,
        Right,
        Center,
        Justify,
    }

    /// <summary>How a cell's overflowing text is shown (a column's ClipMode).</summary>
    public enum TextOverflowMode
    {
        Ellipsis,
        Clip,
        EllipsisWithTooltip,
        Wrap,
    }

    public enum WrapMode
    {
        Both,
        Header,
        Content,
    }

    public enum SelectionMode
    {
        Row,
        Cell,
        Both,
    }

    public enum SelectionType
    {
        Single,
        Multiple,
    }

    public enum GridLine
    {
        Default,
        Both,
        None,
        Horizontal,
        Vertical,
    }

    /// <summary>Raised before and after a grid action (sorting, paging, refresh); Cancel at the start stops it.</summary>
    public class ActionEventArgs<T>
    {
        public bool Cancel { get; set; }

        /// <summary>
        /// RequestType is a plain string in this stub, unlike Syncfusion's grid, where it is the
        /// Grids.Action enum (for example Action.Paging or Action.Sorting).
        /// </summary>
        public string RequestType { get; set; }

        public string ColumnName { get; set; }

        public string Direction { get; set; }

        public int CurrentPage { get; set; }

        public int PreviousPage { get; set; }

        public T Data { get; set; }
    }

    public class FailureEventArgs
    {
        public Exception Error { get; set; }
    }

    /// <summary>Raised before a row is selected; Cancel keeps the current selection.</summary>
    public class RowSelectingEventArgs<T>
    {
        public bool Cancel { get; set; }

        public T Data { get; set; }

        public int RowIndex { get; set; }

        public bool IsInteracted { get; set; }

        public bool IsCtrlPressed { get; set; }

        public bool IsShiftPressed { get; set; }

        /// <summary>The mouse event of a click (Type "click"), or null for a selection made in code.</summary>
        public MouseEventArgs Event { get; set; }
    }

    public class RowSelectEventArgs<T>
    {
        public T Data { get; set; }

        public int RowIndex { get; set; }

        public bool IsInteracted { get; set; }
    }

    public class GridPageChangedEventArgs
    {
        public int CurrentPage { get; set; }

        public int PreviousPage { get; set; }

        public int CurrentPageSize { get; set; }
    }

    /// <summary>What a group caption template receives.</summary>
    public class CaptionTemplateContext
    {
        public int Count { get; set; }

        public object Key { get; set; }

        public string Field { get; set; }

        public string HeaderText { get; set; }
    }

    /// <summary>A settings tag of the grid: hands itself to the grid, which redraws when a value changed.</summary>
    public abstract class GridSettingsBase : ComponentBase
    {
        private string lastSignature;

        [CascadingParameter]
        internal IGridOwner Grid { get; set; }

        internal abstract void Register();

        protected override void OnParametersSet()
        {
            Register();
            string signature = Charts.ChartSettingsBase.Signature(this);
            if (signature != lastSignature)
            {
                lastSignature = signature;
                Grid?.Refresh();
            }
        }
    }

    /// <summary>What the settings tags see of the grid.</summary>
    internal interface IGridOwner
    {
        void Refresh();

        void AddColumn(GridColumn column);

        void RemoveColumn(GridColumn column);

        void SetSettings(object settings);
    }

    /// <summary>Holds the column tags.</summary>
    public partial class GridColumns : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    /// <summary>A column: a tag inside GridColumns, or an object in the grid's Columns list.</summary>
    public partial class GridColumn : GridSettingsBase, IDisposable
    {
        [Parameter]
        public string Field { get; set; }

        [Parameter]
        public string HeaderText { get; set; }

        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public IDictionary<string, object> CustomAttributes { get; set; }

        [Parameter]
        public bool DisplayAsCheckBox { get; set; }

        [Parameter]
        public TextAlign TextAlign { get; set; }

        [Parameter]
        public RenderFragment<object> Template { get; set; }

        [Parameter]
        public RenderFragment<object> HeaderTemplate { get; set; }

        [Parameter]
        public TextOverflowMode ClipMode { get; set; } = TextOverflowMode.Ellipsis;

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public bool AllowSorting { get; set; } = true;

        internal override void Register()
        {
            Grid?.AddColumn(this);
        }

        public void Dispose()
        {
            Grid?.RemoveColumn(this);
        }
    }

    public partial class GridTextWrapSettings : GridSettingsBase
    {
        [Parameter]
        public WrapMode WrapMode { get; set; }

        internal override void Register() => Grid?.SetSettings(this);
    }

    public partial class GridSelectionSettings : GridSettingsBase
    {
        [Parameter]
        public SelectionMode Mode { get; set; }

        [Parameter]
        public SelectionType Type { get; set; }

        internal override void Register() => Grid?.SetSettings(this);
    }

    public partial class GridPageSettings : GridSettingsBase
    {
        [Parameter]
        public int PageSize { get; set; } = 12;

        [Parameter]
        public int PageCount { get; set; } = 8;

        [Parameter]
        public int CurrentPage { get; set; } = 1;

        internal override void Register() => Grid?.SetSettings(this);
    }

    public partial class GridGroupSettings : GridSettingsBase
    {
        [Parameter]
        public string[] Columns { get; set; }

        [Parameter]
        public bool ShowDropArea { get; set; } = true;

        [Parameter]
        public RenderFragment<object> CaptionTemplate { get; set; }

        internal override void Register() => Grid?.SetSettings(this);
    }

    public partial class GridEditSettings : GridSettingsBase
    {
        [Parameter]
        public bool AllowDeleting { get; set; }

        internal override void Register() => Grid?.SetSettings(this);
    }

    /// <summary>The grid's events.</summary>
    public partial class GridEvents<TValue> : GridSettingsBase
    {
        [Parameter]
        public EventCallback<object> DataBound { get; set; }

        [Parameter]
        public EventCallback<ActionEventArgs<TValue>> OnActionBegin { get; set; }

        [Parameter]
        public EventCallback<ActionEventArgs<TValue>> OnActionComplete { get; set; }

        [Parameter]
        public EventCallback<FailureEventArgs> OnActionFailure { get; set; }

        [Parameter]
        public EventCallback<RowSelectingEventArgs<TValue>> RowSelecting { get; set; }

        [Parameter]
        public EventCallback<RowSelectEventArgs<TValue>> RowSelected { get; set; }

        [Parameter]
        public EventCallback<GridPageChangedEventArgs> PageChanged { get; set; }

        internal override void Register() => Grid?.SetSettings(this);
    }
}

/*
 * Shared base for the history commands. It holds the spreadsheet control, the target range and
 * cell address, and the sheet index, selection, active cell and scroll offsets that each command
 * puts back after it runs. Subclasses implement Execute, which builds an inverse from the live
 * state, pushes it onto the opposite history stack and then applies its own stored state. They
 * also supply a short Description label. The base constructor sets nothing, so every subclass
 * constructor must assign SfSpreadsheet itself before Execute or Refresh can be used.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Base class for undo/redo history commands.
	/// </summary>
	///<exclude/>
    internal abstract class HistoryCommandBase
    {
        #region Abstract Methods
        /// <summary>
        /// Execute this command with the given <see cref="CommandMode"/>: push the inverse onto the
        /// opposite history stack, apply the captured "before" value, refresh, and persist the
        /// selection / scroll state.
        /// </summary>
        public abstract void Execute(CommandMode mode);
        #endregion

        #region Properties
        /// <summary>
        /// Gets the range affected by this command.
        /// </summary>
        public Syncfusion.XlsIO.IRange Range { get; internal set; }

        /// <summary>
        /// Gets the SfSpreadsheet control instance.
        /// </summary>
        public SfSpreadsheet SfSpreadsheet { get; internal set; }

        /// <summary>
        /// <strong>Selection-restore</strong> field: the selected range at the time the history entry was
        /// captured. Restored on undo/redo so the user's selection lands back where it was.
        /// </summary>
        internal string SelectedRange { get; set; }
        
        /// <summary>
        /// The address of the target cell of the command.
        /// </summary>
        internal string CurrentCellAddress { get; set; }
        
        /// <summary>
        /// <strong>Sheet restore</strong> field: captured worksheet index. Restored on undo/redo
        /// so the command is applied to the right worksheet.
        /// </summary>
        internal int SheetIndex { get; set; }

        /// <summary>
        /// <strong>Viewport restore</strong> field: vertical scroll offset (in pixels). Persisted alongside
        /// the history entry so undo/redo restores the user's viewport; without
        /// these the user would land on a different scroll position after an undo.
        /// </summary>
        internal double ScrollTop { get; set; }

        /// <summary>
        /// <strong>Viewport restore</strong> field: horizontal scroll offset (in pixels). Same role as
        /// <see cref="ScrollTop"/>.
        /// </summary>
        internal double ScrollLeft { get; set; }

        /// <summary>
        /// <strong>Active cell restore</strong> field: the active cell address. Distinct from
        /// <see cref="SelectedRange"/> (which is the multi-cell rectangle of the selection);
        /// the active cell is the cell with the focus border inside that rectangle.
        /// </summary>
        internal string ActiveCell { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryCommandBase"/> class.
        /// </summary>
        protected HistoryCommandBase()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Notifies the UI to refresh the spreadsheet content.
        /// </summary>
        public void Refresh()
        {
            // Raises ContentRendering, a different event from the ContentRefresh and
            // ContentStateChange notifications the commands send at the end of Execute; it relies
            // on SfSpreadsheet having been set.
            this.SfSpreadsheet.EventAggregator.Notify("ContentRendering");
        }

        #endregion
        
        #region Abstract Properties
        /// <summary>
        /// Gets a short human-readable description of the command.
        /// </summary>
        public abstract string Description { get; }

        #endregion
    }
}

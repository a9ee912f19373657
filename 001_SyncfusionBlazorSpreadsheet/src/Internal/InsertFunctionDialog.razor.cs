/*
 * Shows a modal picker of worksheet functions, loads their names from the active worksheet's
 * calculation engine, and writes the chosen one into the active cell's editor as the start of a
 * formula. On the first render, LoadFormulas builds AllFormulas. Each name gets a category from
 * DetermineCategory and a localized text from GetFormulaDescription, and the list is sorted with
 * underscore-prefixed names last. The category drop-down narrows FilteredFormulas, and clicks or
 * arrow keys move SelectedFormula and Description. OK or Enter calls InsertSelectedFormula, while
 * Cancel, Escape and the close icon reset state through CloseDialog. The dialog opens only through
 * the event aggregator's "InsertFunctionDialog" message, and only when sheet protection allows it.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.DropDowns;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the Insert function dialog for selecting and inserting Excel functions into a spreadsheet.
    /// </summary>
    /// <remarks>InsertFunctionDialog provides a user interface for browsing functions by category. The selected
    /// function is placed in the active cell.</remarks>
    public class InsertFunctionDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Copied from the parent spreadsheet in OnInitialized. Every header, button and
        /// description text is read through it, so it must be set before the first render or before
        /// any description lookup.
        /// </summary>
        private ISyncfusionStringLocalizer Localizer;
        /// <summary>
        /// Captured by the render tree when the SfDialog is built. It is only disposed and cleared
        /// in Dispose.
        /// </summary>
        private SfDialog InsertDialogInstance;
        /// <summary>
        /// Reference to the rendered function list, captured in BuildDialogBody. It is set to null
        /// on dispose.
        /// </summary>
        private SfListView<FormulaInfo> List;
        /// <summary>
        /// Keyboard position in FilteredFormulas. A value of -1 means no item has been reached by
        /// keys yet, so Enter does nothing until an arrow, Home, End or a click sets it.
        /// CloseDialog puts it back to -1.
        /// </summary>
        private int CurrentIndex { get; set; } = -1;
        /// <summary>
        /// Master list of every function the calculation engine reports, sorted with plain names
        /// first and underscore-prefixed ones last. Every category view and every reset is derived
        /// from it.
        /// </summary>
        private List<FormulaInfo> AllFormulas = new List<FormulaInfo>();
        /// <summary>
        /// The list actually bound to the ListView. It is replaced with a new List on every filter
        /// or reset, not edited in place, so the component sees a new DataSource reference.
        /// </summary>
        private List<FormulaInfo> FilteredFormulas = new List<FormulaInfo>();
        /// <summary>
        /// Category names shown in the drop-down. Each name other than "All" must match, character
        /// for character, both a branch in OnValueChange and a return value of DetermineCategory.
        /// Otherwise picking it leaves the list unchanged.
        /// </summary>
        private List<Categories> CategoryList = new List<Categories>
        {
            new Categories { Name = "All" },
            new Categories { Name = "Math & Trig" },
            new Categories { Name = "Statistical" },
            new Categories { Name = "Date" },
            new Categories { Name = "Logical" },
            new Categories { Name = "Lookup & Reference" },
            new Categories { Name = "Text" },
            new Categories { Name = "Financial" },
            new Categories { Name = "Engineering" },
            new Categories { Name = "Information" }
        };
        /// <summary>
        /// The function that InsertSelectedFormula writes into the cell. A null value makes OK and
        /// Enter do nothing, and CloseDialog clears it.
        /// </summary>
        private FormulaInfo SelectedFormula;
        /// <summary>
        /// Two-way bound value of the category drop-down. CloseDialog sets it back to "All" so a
        /// reopened dialog starts unfiltered.
        /// </summary>
        private string DropVal = "All";
        /// <summary>
        /// Text shown under the "Description" heading. Blur empties it, and selection changes and
        /// resets refill it from the chosen FormulaInfo.
        /// </summary>
        private string Description = "";
        /// <summary>
        /// Set by OnValueChange so that the next OnAfterRender runs the selection interop call
        /// after the new list has rendered. It is then cleared, so the call runs once per category
        /// change.
        /// </summary>
        private bool shouldSelectFirstItem = false;

        /// <summary>
        /// The enclosing spreadsheet, supplied as a cascading value. It provides the workbook,
        /// localizer, event aggregator, protection and edit controllers, and JavaScript interop, so
        /// nearly every method depends on it being non-null.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Gates the whole render tree. When false, BuildRenderTree emits nothing, so closing the
        /// dialog removes it from the DOM rather than hiding it.
        /// </summary>
        private bool showDialog { get; set; }

        /// <summary>
        /// Kept in step with SelectedFormula by every selection path. InvokeStateChange points it
        /// at the first entry each time the dialog opens.
        /// </summary>
        private FormulaInfo SelectedItem { get; set; }

        /// <summary>
        /// Renders the dialog with the category picker, the function list, the description and the footer buttons.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With the dialog closed, the component renders nothing at all. Later opens therefore
            // rebuild the SfDialog and its children from scratch.
            if (!showDialog)
            {
                return;
            }
            // The fixed sequence numbers in these builders let Blazor's diff match elements
            // between renders. They must stay constant and unique within each builder when lines
            // are added or moved.
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "333px");
            // Anchors the dialog inside the spreadsheet's own element, found by the parent's ID,
            // so positioning and the modal overlay are scoped to that element.
            builder.AddComponentParameter(2, "Target", "#" + Parent.ID);
            builder.AddComponentParameter(3, "Height", "485px");
            // Escape is handled by the dialog itself here and also by keyDownHandler while the
            // list has focus. Both routes end in CloseDialog.
            builder.AddComponentParameter(4, "CloseOnEscape", true);
            builder.AddComponentParameter(5, "ShowCloseIcon", true);
            builder.AddComponentParameter(6, "AllowDragging", true);
            builder.AddComponentParameter(7, "IsModal", true);
            builder.AddComponentParameter(8, "CssClass", "e-spreadsheet-function-dlg");
            // The dialog's events, header, body and footer are all supplied through this one child
            // fragment.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildDialogContent);
            // Sequence 74 sits after the footer's numbers, so the capture does not collide with
            // any sequence used inside the child fragments.
            builder.AddComponentReferenceCapture(74, reference => InsertDialogInstance = (SfDialog)reference);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wires the dialog's close event and its three templates (header, body and footer) into
        /// the SfDialog.
        /// </summary>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogEvents>(10);
            // Catches every close that the dialog initiates itself, such as the close icon or
            // Escape. This routes it through the component's own reset logic.
            builder.AddComponentParameter(11, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, async (BeforeCloseEventArgs args) =>
            {
                // The built-in close is cancelled. Instead, CloseDialog clears showDialog, and the
                // re-render that follows this callback removes the dialog together with its reset
                // state.
                args.Cancel = true;
                await CloseDialog();
            }));
            builder.CloseComponent();
            // Each template has its own builder method so that its content is rebuilt on every
            // render from the current field values.
            builder.OpenComponent<DialogTemplates>(13);
            builder.AddAttribute(14, "Header", (RenderFragment)BuildDialogHeader);
            builder.AddAttribute(20, "Content", (RenderFragment)BuildDialogBody);
            builder.AddAttribute(64, "FooterTemplate", (RenderFragment)BuildDialogFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the title bar; the same localized text serves as both the tooltip and the visible
        /// caption.
        /// </summary>
        private void BuildDialogHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "id", "template");
            builder.AddAttribute(17, "title", Localizer.GetText(SpreadsheetLocaleKeys.InsertFunction));
            builder.AddAttribute(18, "class", "e-icon-settings");
            builder.AddContent(19, Localizer.GetText(SpreadsheetLocaleKeys.InsertFunction));
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the dialog body from top to bottom: the category label, the category drop-down,
        /// the function list, the description heading and the description text, all in one wrapping
        /// div.
        /// </summary>
        private void BuildDialogBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(21, "div");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "e-category-content");
            builder.AddAttribute(24, "id", "spreadsheet_category_content");
            builder.AddContent(25, Localizer.GetText(SpreadsheetLocaleKeys.PickCategory));
            builder.CloseElement();

            // The drop-down holds string values taken from Categories items, and its source is the
            // fixed CategoryList.
            builder.OpenComponent<SfDropDownList<string, Categories>>(27);
            builder.AddComponentParameter(28, "DataSource", CategoryList);
            builder.AddComponentParameter(29, "CssClass", "e-formula-list");
            builder.AddComponentParameter(30, "PopupHeight", "205px");
            // Value, ValueChanged and ValueExpression together make the usual two-way binding to
            // DropVal. The ValueChange event below then does the filtering.
            builder.AddComponentParameter(31, "Value", DropVal);
            builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DropVal = value));
            builder.AddComponentParameter(33, "ValueExpression", (Expression<Func<string>>)(() => DropVal));
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(dropDownBuilder =>
            {
                dropDownBuilder.OpenComponent<DropDownListFieldSettings>(35);
                // Uses each Categories item's Name both as the value and, by default, as the shown
                // text. OnValueChange therefore receives the plain category name.
                dropDownBuilder.AddComponentParameter(36, "Value", "Name");
                dropDownBuilder.CloseComponent();
                dropDownBuilder.OpenComponent<DropDownListEvents<string, Categories>>(38);
                // Every category change goes through OnValueChange, which replaces
                // FilteredFormulas and selects its first entry.
                dropDownBuilder.AddComponentParameter(39, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, Categories>>(this, OnValueChange));
                dropDownBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The function list is bound to FilteredFormulas and shows each FormulaInfo's Text,
            // keyed by its Id.
            builder.OpenComponent<SfListView<FormulaInfo>>(41);
            // Keyboard input on the list drives navigation, insertion and closing through
            // keyDownHandler.
            builder.AddAttribute(42, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, keyDownHandler));
            // Losing focus on the list clears the description text through HandleBlur.
            builder.AddAttribute(43, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleBlur));
            builder.AddComponentParameter(44, "CssClass", "listview e-formula-list");
            // Rebuilt on each render, so replacing FilteredFormulas followed by a re-render is
            // enough to show a new category.
            builder.AddComponentParameter(45, "DataSource", FilteredFormulas);
            builder.AddComponentParameter(46, "Height", "200px");
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(listBuilder =>
            {
                listBuilder.OpenComponent<ListViewFieldSettings<FormulaInfo>>(48);
                // Id is the sequential string set in LoadFormulas, and Text is the function name
                // as the calculation engine reports it.
                listBuilder.AddComponentParameter(49, "Id", "Id");
                listBuilder.AddComponentParameter(50, "Text", "Text");
                listBuilder.CloseComponent();
                listBuilder.OpenComponent<ListViewEvents<FormulaInfo>>(52);
                // A mouse click selects an item and syncs CurrentIndex, so arrow keys continue
                // from the clicked row.
                listBuilder.AddComponentParameter(53, "Clicked", EventCallback.Factory.Create<ClickEventArgs<FormulaInfo>>(this, OnClicked));
                // Once the list exists, ListViewCreated makes the first entry the current
                // selection.
                listBuilder.AddComponentParameter(54, "Created", EventCallback.Factory.Create<object>(this, ListViewCreated));
                listBuilder.CloseComponent();
            }));
            // Keeps a handle to the rendered ListView. Dispose sets it back to null.
            builder.AddComponentReferenceCapture(55, reference => List = (SfListView<FormulaInfo>)reference);
            builder.CloseComponent();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "e-description-content");
            builder.AddContent(59, Localizer.GetText(SpreadsheetLocaleKeys.Description));
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "e-formula-description");
            // Shows whichever description the last selection, blur or reset left in the field.
            builder.AddContent(63, Description);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Adds the OK and Cancel buttons; their click handlers are passed as component parameters.
        /// </summary>
        private void BuildDialogFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(65);
            builder.AddComponentParameter(66, "CssClass", "e-control e-btn e-lib e-flat e-primary");
            builder.AddComponentParameter(67, "Content", Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
            // OK inserts SelectedFormula. If nothing is selected the click has no effect, and the
            // dialog stays open.
            builder.AddComponentParameter(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InsertSelectedFormula));
            builder.CloseComponent();
            builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(70);
            builder.AddComponentParameter(71, "CssClass", "e-control e-btn e-lib e-flat");
            builder.AddComponentParameter(72, "Content", Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
            // Cancel takes the same reset path as the close icon and Escape.
            builder.AddComponentParameter(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.CloseComponent();
        }

        /// <summary>
        /// Called after the component has been initialized. Sets up event handling and localization support for the
        /// insert function dialog.
        /// </summary>
        protected override void OnInitialized()
        {
            // The dialog is opened only by this aggregator message. The same handler is removed in
            // Dispose, so the key string must match in both places.
            Parent.EventAggregator.Add("InsertFunctionDialog", InvokeStateChange);
            // Taken from the parent here, so any later change to the parent's localizer is not
            // picked up by this instance.
            Localizer = Parent.Localizer;
        }

        /// <summary>
        /// Called after each render of the component, allowing additional actions to be performed after rendering
        /// completes.
        /// </summary>
        /// <param name="firstRender">true to indicate that this is the first time the component has been rendered; otherwise, false.</param>
        protected override async void OnAfterRender(bool firstRender)
        {
            // Runs after every render, not just the first, and uses the active worksheet of that
            // moment.
            Parent?.ExcelLibrary?.GetActiveWorksheet().EnableSheetCalculations();
            // The function list is built once, on the first render, and only when the active
            // worksheet has a calculation engine. Later sheet switches do not reload it.
            if (firstRender && Parent != null && Parent.ExcelLibrary != null && Parent.ExcelLibrary.GetActiveWorksheet().CalcEngine != null)
            {
                LoadFormulas();
            }
            // Set by OnValueChange, so the interop call below runs only after the re-render that
            // shows the newly filtered list.
            if (shouldSelectFirstItem)
            {
                // Cleared before the await, so a render that arrives while the interop call is
                // still running does not repeat it.
                shouldSelectFirstItem = false;
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.insertFunctionSelection", true);
            }
        }

        /// <summary>
        /// Handles actions to perform after the ListView component has been created.
        /// </summary>
        private async void ListViewCreated()
        {
            // Runs the same client-side selection routine as OnAfterRender, but with false. The
            // flag separates the first list creation from a category change.
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.insertFunctionSelection", false);
            // Expects FilteredFormulas to have at least one entry; index 0 becomes both the
            // selection and the shown description.
            FormulaInfo formula = FilteredFormulas[0];
            SelectedFormula = formula;
            SelectedItem = formula;
            Description = formula.Description;
        }

        private void OnValueChange(ChangeEventArgs<string, Categories> args)
        {
            // Each branch keeps only the functions whose Category equals the picked name exactly.
            // Where keeps AllFormulas' sorted order, so a filtered view such as "Logical" still
            // lists plain names alphabetically. A value with no branch leaves FilteredFormulas
            // unchanged.
            if (args.Value == "Math & Trig")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Math & Trig").ToList());
            }
            else if (args.Value == "Statistical")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Statistical").ToList());
            }
            else if (args.Value == "Date")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Date").ToList());
            }

            else if (args.Value == "Logical")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Logical").ToList());
            }
            else if (args.Value == "Lookup & Reference")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Lookup & Reference").ToList());
            }
            else if (args.Value == "Text")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Text").ToList());
            }
            else if (args.Value == "Financial")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Financial").ToList());
            }
            else if (args.Value == "Engineering")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Engineering").ToList());
            }
            else if (args.Value == "Information")
            {
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.Where(f => f.Category == "Information").ToList());
            }
            else if (args.Value == "All")
            {
                // "All" applies no filter, so functions that DetermineCategory left as "All"
                // appear only here. The list is re-sorted the same way as LoadFormulas, with plain
                // names first and underscore-prefixed ones last.
                FilteredFormulas = new List<FormulaInfo>(AllFormulas.OrderBy(f => f.Text.StartsWith("_") ? 1 : 0).ThenBy(f => f.Text).ToList());
            }
            // A category change always selects the new list's first entry and shows its
            // description. OK then inserts that entry even if the user picks nothing else.
            FormulaInfo formula = FilteredFormulas[0];
            SelectedFormula = formula;
            SelectedItem = formula;
            Description = formula.Description;
            // Asks OnAfterRender to run the selection interop call once the filtered list has
            // rendered.
            shouldSelectFirstItem = true;
        }

        /// <summary>
        /// Maps list key presses onto CurrentIndex and then onto the selection. Keys other than the
        /// six handled here fall through and do nothing.
        /// </summary>
        private async void keyDownHandler(KeyboardEventArgs e)
        {
            // An empty or cleared list ignores every key, including Escape, because the guard
            // comes before the switch.
            if (FilteredFormulas == null || FilteredFormulas.Count == 0) return;

            switch (e.Key)
            {
                case "ArrowDown":
                    // Clamps at the last entry. With 5 items and CurrentIndex 4, Min(5, 4) keeps
                    // 4. From the initial -1 the first press gives 0.
                    CurrentIndex = Math.Min(CurrentIndex + 1, FilteredFormulas.Count - 1);
                    await UpdateCurrentSelection();
                    break;
                case "ArrowUp":
                    // Clamps at 0. From the initial -1, Max(-2, 0) also gives 0, so the first Up
                    // press selects the top entry.
                    CurrentIndex = Math.Max(CurrentIndex - 1, 0);
                    await UpdateCurrentSelection();
                    break;
                case "Enter":
                    // Inserts only when a key or click has set a valid index. With CurrentIndex
                    // still -1, Enter is ignored even though a first entry may already be shown as
                    // selected.
                    if (CurrentIndex >= 0 && CurrentIndex < FilteredFormulas.Count)
                    {
                        FormulaInfo formula = FilteredFormulas[CurrentIndex];
                        SelectedFormula = formula;
                        SelectedItem = formula;
                        Description = formula.Description;
                        await InsertSelectedFormula();
                    }
                    break;
                case "Escape":
                    // Closes the dialog with the same reset as Cancel.
                    await CloseDialog();
                    break;
                case "Home":
                    // Jumps to the first entry.
                    CurrentIndex = 0;
                    await UpdateCurrentSelection();
                    break;
                case "End":
                    // Jumps to the last entry; with 5 items that is index 4.
                    CurrentIndex = FilteredFormulas.Count - 1;
                    await UpdateCurrentSelection();
                    break;
            }
        }

        /// <summary>
        /// Copies the entry at CurrentIndex into SelectedItem, Description and SelectedFormula. It
        /// finishes without awaiting anything.
        /// </summary>
        private async Task UpdateCurrentSelection()
        {
            // An out-of-range or negative index leaves the selection and description unchanged.
            if (FilteredFormulas != null && CurrentIndex >= 0 && CurrentIndex < FilteredFormulas.Count)
            {
                FormulaInfo formula = FilteredFormulas[CurrentIndex];
                SelectedItem = formula;
                Description = formula.Description;
                SelectedFormula = formula;
            }
        }

        /// <summary>
        /// Applies a clicked item as the selection and moves the keyboard position to it.
        /// </summary>
        private void OnClicked(ClickEventArgs<FormulaInfo> args)
        {
            Description = args.ItemData.Description;
            SelectedFormula = args.ItemData;
            SelectedItem = args.ItemData;
            // IndexOf gives -1 when the clicked item is not found in the current list. A following
            // Down press then starts from 0.
            CurrentIndex = FilteredFormulas.IndexOf(args.ItemData);
        }

        /// <summary>
        /// Rebuilds AllFormulas from the active worksheet's calculation engine and resets
        /// FilteredFormulas to the full sorted list.
        /// </summary>
        private void LoadFormulas()
        {
            // Cleared first, so a repeated call replaces the list instead of appending duplicates.
            AllFormulas.Clear();
            // If the workbook, calculation engine or function dictionary is missing, AllFormulas
            // stays empty and FilteredFormulas keeps its previous contents.
            if (Parent.ExcelLibrary != null && Parent.ExcelLibrary.GetActiveWorksheet().CalcEngine != null && Parent.ExcelLibrary.GetActiveWorksheet().CalcEngine.LibraryFunctions != null)
            {
                Dictionary<object, object> LibraryFunctions = Parent.ExcelLibrary.GetActiveWorksheet().CalcEngine.LibraryFunctions;
                // Ids run 1, 2, 3 and so on in the dictionary's enumeration order. They are
                // assigned before sorting, so they do not follow the order shown in the list.
                int Id = 1;
                foreach (KeyValuePair<object, object> entry in LibraryFunctions)
                {
                    // The dictionary key's string form is used as the name, the category lookup
                    // key, the description lookup key and later the inserted text.
                    string formulaName = entry.Key.ToString();
                    // DetermineCategory and GetFormulaDescription both match the name
                    // case-sensitively, so a lower-case key falls into "All" and gets the generic
                    // description.
                    string formulaCategory = DetermineCategory(entry.Key.ToString());
                    AllFormulas.Add(new FormulaInfo
                    {
                        Text = formulaName,
                        Id = Id.ToString(),
                        Category = formulaCategory,
                        Description = GetFormulaDescription(entry.Key.ToString())
                    });
                    Id = Id + 1;
                }
                // Sort key 0 for plain names and 1 for names starting with "_", then by name. For
                // example, "_XLFN.MUNIT", "SUM" and "ABS" become ABS, SUM, _XLFN.MUNIT.
                AllFormulas = AllFormulas.OrderBy(f => f.Text.StartsWith("_") ? 1 : 0).ThenBy(f => f.Text).ToList();
                // A separate copy, so later filtering of FilteredFormulas never changes
                // AllFormulas.
                FilteredFormulas = new List<FormulaInfo>(AllFormulas);
                // Shows the first sorted function's description, matching the entry that starts
                // out selected.
                Description = FilteredFormulas[0].Description;
            }
        }
        /// <summary>
        /// Returns the first category whose name table holds the exact function name, or "All" when
        /// none does. Each table is rebuilt on every call.
        /// </summary>
        private string DetermineCategory(string formulaName)
        {
            // These names must match the engine's keys exactly, including dots and prefixes such
            // as "_XLFN.", because Contains compares strings ordinally and case-sensitively.
            string[] mathTrigFunctions = { "ABS", "ACOS", "ACOSH", "ACOT", "ACOTH", "ARABIC", "ASECH", "ASIN", "ASINH", "ATAN", "ATAN2", "ATANH", "CEILING", "CEILING.MATH", "CEILING.PRECISE", "COS", "COSH", "COT", "COTH", "CSC", "CSCH", "DECIMAL", "DEGREES", "DIVREM", "EVEN", "EXP", "FACT", "FACTDOUBLE", "FLOOR", "FLOOR.MATH", "FLOOR.PRECISE", "GCD", "INT", "ISO.CEILING", "LCM", "LN", "LOG", "LOG10", "MDETERM", "MINVERSE", "MMULT", "MOD", "MROUND", "MULTINOMIAL", "MUNIT", "_XLFN.MUNIT", "ODD", "PI", "POW", "POWER", "PRODUCT", "QUOTIENT", "RADIANS", "RAND", "RANDBETWEEN", "ROMAN", "ROUND", "ROUNDDOWN", "ROUNDUP", "SEC", "SECH", "SIGN", "SIN", "SINH", "SQRT", "SQRTPI", "SUBTOTAL", "SUM", "SUMIF", "SUMIFS", "SUMPRODUCT", "SUMSQ", "SUMX2MY2", "SUMX2PY2", "SUMXMY2", "TAN", "TANH", "TRUNC", "TRUNCATE" };
            string[] statisticalFunctions = { "AVEDEV", "AVERAGE", "AVERAGEA", "AVERAGEIF", "AVERAGEIFS", "AVG", "BETA.DIST", "BETADIST", "BINOM.DIST", "BINOM.DIST.RANGE", "BINOM.INV", "BINOMDIST", "CHIDIST", "CHIINV", "CHISQ.DIST", "CHISQ.DIST.RT", "CHISQ.INV", "CHISQ.INV.RT", "CHISQ.TEST", "CHITEST", "CONFIDENCE", "CONFIDENCE.NORM", "CONFIDENCE.T", "CORREL", "COUNT", "COUNTA", "COUNTBLANK", "COUNTIF", "COUNTIFS", "COVAR", "COVARIANCE.P", "COVARIANCE.S", "CRITBINOM", "DEVSQ", "EXPON.DIST", "EXPONDIST", "F.DIST", "F.DIST.RT", "F.INV", "F.INV.RT", "F.TEST", "FDIST", "FINV", "FISHER", "FISHERINV", "FORECAST", "FORECAST.LINEAR", "FREQUENCY", "FTEST", "GAMMA", "GAMMA.DIST", "GAMMA.INV", "GAMMADIST", "GAMMAINV", "GAMMALN", "GAMMALN.PRECISE", "GAUSS", "GEOMEAN", "GROWTH", "HARMEAN", "HYPGEOM.DIST", "HYPGEOMDIST", "IHDIST", "INTERCEPT", "KURT", "LARGE", "LINEST", "LOGEST", "LOGESTB", "LOGINV", "LOGNORM.DIST", "LOGNORM.INV", "LOGNORMDIST", "MAX", "MAXA", "MAXIFS", "MEDIAN", "MIN", "MINA", "MINIFS", "MODE", "MODE.MULT", "MODE.SNGL", "NEGBINOM.DIST", "NEGBINOMDIST", "NORM.DIST", "NORM.INV", "NORM.S.DIST", "NORM.S.INV", "NORMDIST", "NORMINV", "NORMSDIST", "NORMSINV", "PEARSON", "PERCENTILE", "PERCENTILE.EXC", "PERCENTILE.INC", "PERCENTRANK", "PERCENTRANK.EXC", "PERCENTRANK.INC", "PERMUT", "PERMUTATIONA", "PHI", "POISSON", "POISSON.DIST", "PROB", "QUARTILE", "QUARTILE.EXC", "QUARTILE.INC", "RANK", "RANK.AVG", "RANK.EQ", "RSQ", "SKEW", "SKEW.P", "SLOPE", "SMALL", "STANDARDIZE", "STDEV", "STDEV.P", "STDEV.S", "STDEVA", "STDEVP", "STDEVPA", "STEYX", "TDIST", "T.DIST", "T.DIST.2T", "T.DIST.RT", "T.INV", "T.INV.2T", "T.TEST", "TINV", "TREND", "TRIMMEAN", "UNIDIST", "VAR", "VAR.S", "VARA", "VARP", "VARPA", "WEIBULL", "WEIBULL.DIST", "Z.TEST", "ZTEST" };
            string[] dateFunctions = { "DATE", "DATEDIF", "DATEVALUE", "DAY", "DAYS", "DAYS360", "EDATE", "EOMONTH", "HOUR", "ISOWEEKNUM", "MINUTE", "MONTH", "NETWORKDAYS", "NETWORKDAYS.INTL", "NOW", "SECOND", "TIME", "TIMEVALUE", "TODAY", "WEEKDAY", "WEEKNUM", "WORKDAY", "WORKDAY.INTL", "YEAR", "YEARFRAC" };
            string[] logicalFunctions = { "AND", "FALSE", "IF", "IFERROR", "IFNA", "IFS", "NOT", "OR", "SWITCH", "TRUE", "XOR" };
            string[] lookupReferenceFunctions = { "ADDRESS", "AREAS", "CHOOSE", "CHOOSECOLS", "CHOOSEROWS", "COLUMN", "COLUMNS", "DROP", "FILTER", "HLOOKUP", "HYPERLINK", "INDEX", "INDIRECT", "LOOKUP", "MATCH", "OFFSET", "ROW", "ROWS", "SEQUENCE", "SHEET", "SHEETS", "_XLFN.SHEET", "_XLFN.SHEETS", "SORT", "SORTBY", "TAKE", "TOCOL", "TOROW", "TRANSPOSE", "UNIQUE", "VLOOKUP", "VSTACK", "HSTACK", "WRAPCOLS", "WRAPROWS", "XLOOKUP", "XMATCH" };
            string[] textFunctions = { "ARRAYTOTEXT", "ASC", "BAHTTEXT", "CHAR", "CLEAN", "CODE", "CONCAT", "CONCATENATE", "DOLLAR", "ENCODEURL", "EXACT", "FILTERXML", "FIND", "FINDB", "FIXED", "JIS", "LEFT", "LEFTB", "LEN", "LENB", "LOWER", "MID", "MIDB", "NUMBERVALUE", "PROPER", "REPLACE", "REPLACEB", "REPT", "RIGHT", "RIGHTB", "SEARCH", "SEARCHB", "SUBSTITUTE", "T", "TEXT", "TEXTAFTER", "TEXTBEFORE", "TEXTJOIN", "TEXTSPLIT", "TRIM", "UNICHAR", "UNICODE", "UPPER", "VALUE", "VALUETOTEXT" };
            string[] financialFunctions = { "ACCRINT", "ACCRINTM", "AMORDEGRC", "AMORLINC", "COUPDAYBS", "COUPDAYS", "COUPDAYSNC", "COUPNCD", "COUPNUM", "COUPPCD", "CUMIPMT", "CUMPRINC", "DB", "DDB", "DISC", "DOLLARDE", "DOLLARFR", "DURATION", "EFFECT", "FV", "FVSCHEDULE", "INTRATE", "IPMT", "IRR", "ISPMT", "MDURATION", "MIRR", "NOMINAL", "NPER", "NPV", "ODDFPRICE", "ODDFYIELD", "ODDLPRICE", "ODDLYIELD", "PDURATION", "PMT", "PPMT", "PRICE", "PRICEDISC", "PRICEMAT", "PV", "RATE", "SLN", "SYD", "TBILLEQ", "TBILLPRICE", "TBILLYIELD", "VDB", "XIRR", "XNPV", "YIELD", "YIELDDISC", "YIELDMAT" };
            string[] engineeringFunctions = { "BASE", "BESSELI", "BESSELJ", "BESSELK", "BESSELY", "BIN2DEC", "BIN2HEX", "BIN2OCT", "BITAND", "BITLSHIFT", "BITOR", "BITRSHIFT", "BITXOR", "COMPLEX", "CONVERT", "DEC2BIN", "DEC2HEX", "DEC2OCT", "DELTA", "ERF", "ERF.PRECISE", "ERFC", "ERFC.PRECISE", "GESTEP", "HEX2BIN", "HEX2DEC", "HEX2OCT", "IMABS", "IMAGINARY", "IMAGINARYDIFFERENCE", "IMARGUMENT", "IMCONJUGATE", "IMCOS", "IMCOSH", "IMCOT", "IMCOTH", "IMCSC", "IMCSCH", "IMDIV", "IMEXP", "IMLN", "IMLOG10", "IMLOG2", "IMPOWER", "IMPRODUCT", "IMREAL", "IMSEC", "IMSECH", "IMSIN", "IMSINH", "IMSQRT", "IMSUB", "IMSUM", "IMTAN", "IMTANH", "OCT2BIN", "OCT2DEC", "OCT2HEX" };
            string[] informationFunctions = { "CELL", "ERROR.TYPE", "INFO", "ISBLANK", "ISERR", "ISERROR", "ISEVEN", "ISFORMULA", "ISLOGICAL", "ISNA", "ISNONTEXT", "ISNUMBER", "ISODD", "ISREF", "ISTEXT", "N", "NA", "TYPE" };
            // Checks run in a fixed order and the first hit wins. A name listed in two tables is
            // filed under the earlier one.
            if (mathTrigFunctions.Contains(formulaName))
                return "Math & Trig";

            if (statisticalFunctions.Contains(formulaName))
                return "Statistical";

            if (dateFunctions.Contains(formulaName))
                return "Date";

            if (logicalFunctions.Contains(formulaName))
                return "Logical";

            if (lookupReferenceFunctions.Contains(formulaName))
                return "Lookup & Reference";

            if (textFunctions.Contains(formulaName))
                return "Text";

            if (financialFunctions.Contains(formulaName))
                return "Financial";
            if (engineeringFunctions.Contains(formulaName))
                return "Engineering";
            if (informationFunctions.Contains(formulaName))
                return "Information";
            // Unmatched names, for example one present in no table, get "All". That value matches
            // no category filter, so such functions are listed only under All.
            return "All";
        }
        /// <summary>
        /// Inserts the currently selected formula into the active cell of the spreadsheet.
        /// </summary>
        /// <remarks>This method appends an opening parenthesis to the formula before inserting it. It
        /// updates the editor, triggers value change event notifications, and closes the dialog after insertion.
        /// Asynchronous operations are used to ensure the spreadsheet reflects all changes.</remarks>
        private async Task InsertSelectedFormula()
        {
            // With no selection, nothing is written and the dialog stays open.
            if (SelectedFormula != null)
            {
                // Builds the start of a formula from the function name. For SUM this gives
                // "=SUM(", which leaves the arguments and closing bracket for the user to type.
                string formulaText = "=" + SelectedFormula.Text + "(";
                var activeSheet = Parent.GetActiveSheet();
                var activeCell = activeSheet.ActiveCell;
                // Runs before the editor refresh, passing false for the parent's DataId.
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.isFormulaNotComplete", Parent.DataId, false);
                // Passes the active cell and the new formula text to the client-side editor
                // refresh for the "spreadsheet_edit" element.
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.refreshEditor", Parent.DataId, "spreadsheet_edit", null, false, activeCell, true, formulaText, true);
                // Notifies "CellValueChanged" listeners with the same text that was put into the
                // editor.
                Parent.EventAggregator.Notify("CellValueChanged", formulaText);
                // Calls the edit controller's ribbon and footer state change with false once the
                // editor holds the new text.
                Parent.EditController.RibbonAndFooterStatechange(false);
                // Closing comes last, because CloseDialog clears SelectedFormula, which the steps
                // above still read.
                await CloseDialog();
            }
        }

        /// <summary>
        /// Handles the blur events of the ListView component.
        /// </summary>
        private async Task HandleBlur()
        {
            // Clears the description when the list loses focus. The selection itself is kept, so
            // OK still inserts the last chosen function.
            Description = "";
        }

        /// <summary>
        /// Aggregator handler for "InsertFunctionDialog". A non-null argument requests opening,
        /// while null only triggers a re-render of the current state.
        /// </summary>
        internal virtual void InvokeStateChange(object args)
        {
            // A null argument skips the protection check and leaves showDialog as it is.
            if (args != null)
            {
                // Checks the active sheet's selected range against sheet protection. When the
                // sheet forbids the operation, the method returns before any state change or
                // re-render, so the dialog stays closed.
                bool result = Parent.ProtectionController.IsOperationAllowedOnProtectedsheet(Parent.GetActiveSheet().SelectedRange, true, null);
                // Return if the operation is not allowed on the protected sheet
                if (!result)
                {
                    return;
                }

                // Opening makes the next render build the whole dialog tree again.
                showDialog = true;
                if (FilteredFormulas != null && FilteredFormulas.Count > 0)
                {
                    // Points SelectedItem at the top entry of whatever list the last reset or
                    // filter left in FilteredFormulas.
                    SelectedItem = FilteredFormulas[0];
                }
            }
            // The aggregator may call this from outside the renderer's context, so the re-render
            // is dispatched through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Closes the dialog and resets any user input fields to their default values.
        /// </summary>
        /// <remarks>After closing, the category is reset to all functions, and the formula list is ordered
        /// alphabetically with underscore-prefixed formulas placed last. This method should be called when dismissing the
        /// dialog to ensure the UI is ready for a fresh user interaction.</remarks>
        private async Task CloseDialog()
        {
            // Returns every piece of dialog state to its first-open form. It does not re-render
            // itself; callers are EventCallbacks created with this component as receiver, so
            // Blazor re-renders after they finish.
            DropVal = "All";
            Description = "";
            // Restores the full list in the same order as LoadFormulas. This undoes any category
            // filter the user applied.
            FilteredFormulas = new List<FormulaInfo>(AllFormulas.OrderBy(f => f.Text.StartsWith("_") ? 1 : 0).ThenBy(f => f.Text).ToList());
            // The description ends up as the first entry's text, so the earlier empty assignment
            // does not survive the call. This step expects AllFormulas to be non-empty.
            Description = FilteredFormulas[0].Description;
            // Hiding is done by dropping the dialog from the render tree on the next render, not
            // by calling the dialog instance.
            showDialog = false;
            // Keyboard navigation restarts from "nothing reached", so Enter is ignored until a key
            // or click picks an entry.
            CurrentIndex = -1;
            // OK does nothing after a close until a new selection is made.
            SelectedFormula = null;
        }

        /// <summary>
        /// Releases all resources used by the current instance of the class and removes its event handler from the
        /// event aggregator.
        /// </summary>
        public void Dispose()
        {
            // Runs the shared cleanup with disposing set to true.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the object.
        /// </summary>
        /// <remarks>This method is called by the public Dispose() method.
        /// When disposing is true, the event handler is removed and any managed objects referenced by this instance are
        /// disposed or set to null to assist with garbage collection. Override this method in a derived class to release
        /// additional resources owned by that class.</remarks>
        /// <param name="disposing">true to release managed resources; otherwise, false.</param>
        protected virtual void Dispose(bool disposing)
        {
            // All cleanup happens only on the disposing path.
            if (disposing)
            {
                // Must run before Parent is set to null below, because the aggregator is reached
                // through Parent. The key and handler must match the pair registered in
                // OnInitialized.
                Parent.EventAggregator.Remove("InsertFunctionDialog", InvokeStateChange);
                List = null;
                SelectedFormula = null;
                FilteredFormulas = null;
                AllFormulas = null;
                SelectedItem = null;
                Description = null;
                DropVal = null;
                // Disposes the captured dialog if one was rendered; the null-conditional call
                // skips it when the dialog was never shown.
                InsertDialogInstance?.Dispose();
                CategoryList.Clear();
                InsertDialogInstance = null;
                // Cleared last, after every step that still needs the parent.
                Parent = null;
            }
        }
        /// <summary>
        /// Retrieves the localized description for the specified formula name.
        /// </summary>
        /// <param name="formulaName">The name of the formula for which to get the description. Cannot be null.</param>
        /// <returns>A localized string that describes the specified formula. If the formula name is not recognized, a generic
        /// fallback description is returned.</returns>
        private string GetFormulaDescription(string formulaName)
        {
            // Maps each function name to its localized description. The dictionary is built afresh
            // on each call, so every lookup reads all entries through the current Localizer. Keys
            // must be unique, because the collection initializer calls Add, which throws on a
            // repeated key.
            var descriptions = new Dictionary<string, string>
            {
                {"ABS", Localizer.GetText(SpreadsheetLocaleKeys.ABS) },
                {"ACOS", Localizer.GetText(SpreadsheetLocaleKeys.ACOS) },
                {"ACOSH", Localizer.GetText(SpreadsheetLocaleKeys.ACOSH) },
                {"ADDRESS", Localizer.GetText(SpreadsheetLocaleKeys.ADDRESS) },
                {"AND", Localizer.GetText(SpreadsheetLocaleKeys.ANDFormula) },
                {"AREAS", Localizer.GetText(SpreadsheetLocaleKeys.AREAS) },
                {"ARRAYTOTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ARRAYTOTEXT) },
                {"ASC", Localizer.GetText(SpreadsheetLocaleKeys.ASC) },
                {"ASIN", Localizer.GetText(SpreadsheetLocaleKeys.ASIN) },
                {"ASINH", Localizer.GetText(SpreadsheetLocaleKeys.ASINH) },
                {"ATAN", Localizer.GetText(SpreadsheetLocaleKeys.ATAN) },
                {"ATAN2", Localizer.GetText(SpreadsheetLocaleKeys.ATAN2) },
                {"ATANH", Localizer.GetText(SpreadsheetLocaleKeys.ATANH) },
                {"AVEDEV", Localizer.GetText(SpreadsheetLocaleKeys.AVEDEV) },
                {"AVERAGE", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGE) },
                {"AVERAGEA", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEA) },
                {"AVERAGEIF", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEIF) },
                {"AVERAGEIFS", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEIFS) },
                {"BESSELI", Localizer.GetText(SpreadsheetLocaleKeys.BESSELI) },
                {"BESSELJ", Localizer.GetText(SpreadsheetLocaleKeys.BESSELJ) },
                {"BESSELK", Localizer.GetText(SpreadsheetLocaleKeys.BESSELK) },
                {"BESSELY", Localizer.GetText(SpreadsheetLocaleKeys.BESSELY) },
                {"BIN2DEC", Localizer.GetText(SpreadsheetLocaleKeys.BIN2DEC) },
                {"BIN2HEX", Localizer.GetText(SpreadsheetLocaleKeys.BIN2HEX) },
                {"BIN2OCT", Localizer.GetText(SpreadsheetLocaleKeys.BIN2OCT) },
                {"BINOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.BINOMDIST) },
                {"BYCOL", Localizer.GetText(SpreadsheetLocaleKeys.BYCOL) },
                {"BYROW", Localizer.GetText(SpreadsheetLocaleKeys.BYROW) },
                {"CEILING", Localizer.GetText(SpreadsheetLocaleKeys.CEILING) },
                {"CELL", Localizer.GetText(SpreadsheetLocaleKeys.CELL) },
                {"CHAR", Localizer.GetText(SpreadsheetLocaleKeys.CHAR) },
                {"CHIDIST", Localizer.GetText(SpreadsheetLocaleKeys.CHIDIST) },
                {"CHIINV", Localizer.GetText(SpreadsheetLocaleKeys.CHIINV) },
                {"CHITEST", Localizer.GetText(SpreadsheetLocaleKeys.CHITEST) },
                {"CHOOSE", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSE) },
                {"CHOOSECOLS", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSECOLS) },
                {"CHOOSEROWS", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSEROWS) },
                {"CLEAN", Localizer.GetText(SpreadsheetLocaleKeys.CLEAN) },
                {"CODE", Localizer.GetText(SpreadsheetLocaleKeys.CODE) },
                {"COLUMN", Localizer.GetText(SpreadsheetLocaleKeys.COLUMN) },
                {"COLUMNS", Localizer.GetText(SpreadsheetLocaleKeys.COLUMNS) },
                {"COMBIN", Localizer.GetText(SpreadsheetLocaleKeys.COMBIN) },
                {"COMPLEX", Localizer.GetText(SpreadsheetLocaleKeys.COMPLEX) },
                {"CONCAT", Localizer.GetText(SpreadsheetLocaleKeys.CONCAT) },
                {"CONCATENATE", Localizer.GetText(SpreadsheetLocaleKeys.CONCATENATE) },
                {"CONFIDENCE", Localizer.GetText(SpreadsheetLocaleKeys.CONFIDENCE) },
                {"CONVERT", Localizer.GetText(SpreadsheetLocaleKeys.CONVERT) },
                {"CORREL", Localizer.GetText(SpreadsheetLocaleKeys.CORREL) },
                {"COS", Localizer.GetText(SpreadsheetLocaleKeys.COS) },
                {"COSH", Localizer.GetText(SpreadsheetLocaleKeys.COSH) },
                {"COUNT", Localizer.GetText(SpreadsheetLocaleKeys.COUNT) },
                {"COUNTA", Localizer.GetText(SpreadsheetLocaleKeys.COUNTA) },
                {"COUNTBLANK", Localizer.GetText(SpreadsheetLocaleKeys.COUNTBLANK) },
                {"COUNTIF", Localizer.GetText(SpreadsheetLocaleKeys.COUNTIF) },
                {"COVAR", Localizer.GetText(SpreadsheetLocaleKeys.COVAR) },
                {"CRITBINOM", Localizer.GetText(SpreadsheetLocaleKeys.CRITBINOM) },
                {"CUMIPMT", Localizer.GetText(SpreadsheetLocaleKeys.CUMIPMT) },
                {"CUMPRINC", Localizer.GetText(SpreadsheetLocaleKeys.CUMPRINC) },
                {"DATE", Localizer.GetText(SpreadsheetLocaleKeys.DATE) },
                {"DATEVALUE", Localizer.GetText(SpreadsheetLocaleKeys.DATEVALUE) },
                {"DAY", Localizer.GetText(SpreadsheetLocaleKeys.DAY) },
                {"DAYS360", Localizer.GetText(SpreadsheetLocaleKeys.DAYS360) },
                {"DB", Localizer.GetText(SpreadsheetLocaleKeys.DB) },
                {"DDB", Localizer.GetText(SpreadsheetLocaleKeys.DDB) },
                {"DEC2BIN", Localizer.GetText(SpreadsheetLocaleKeys.DEC2BIN) },
                {"DEC2HEX", Localizer.GetText(SpreadsheetLocaleKeys.DECHEX) },
                {"DEC2OCT", Localizer.GetText(SpreadsheetLocaleKeys.DEC2OCT) },
                {"DEGREES", Localizer.GetText(SpreadsheetLocaleKeys.DEGREES) },
                {"DELTA", Localizer.GetText(SpreadsheetLocaleKeys.DELTA) },
                {"DEVSQ", Localizer.GetText(SpreadsheetLocaleKeys.DEVSQ) },
                {"DISC", Localizer.GetText(SpreadsheetLocaleKeys.DISC) },
                {"DOLLAR", Localizer.GetText(SpreadsheetLocaleKeys.DOLLAR) },
                {"DOLLARDE", Localizer.GetText(SpreadsheetLocaleKeys.DOLLARDE) },
                {"DOLLARFR", Localizer.GetText(SpreadsheetLocaleKeys.DOLLARFR) },
                {"DURATION", Localizer.GetText(SpreadsheetLocaleKeys.DURATION) },
                {"EDATE", Localizer.GetText(SpreadsheetLocaleKeys.EDATE) },
                {"EFFECT", Localizer.GetText(SpreadsheetLocaleKeys.EFFECT) },
                {"EOMONTH", Localizer.GetText(SpreadsheetLocaleKeys.EOMONTH) },
                {"ERF", Localizer.GetText(SpreadsheetLocaleKeys.ERF) },
                {"ERFC", Localizer.GetText(SpreadsheetLocaleKeys.ERFC) },
                {"ERROR.TYPE", Localizer.GetText(SpreadsheetLocaleKeys.ERRORTYPE) },
                {"EVEN", Localizer.GetText(SpreadsheetLocaleKeys.EVEN) },
                {"EXACT", Localizer.GetText(SpreadsheetLocaleKeys.EXACT) },
                {"EXP", Localizer.GetText(SpreadsheetLocaleKeys.EXP) },
                {"EXPONDIST", Localizer.GetText(SpreadsheetLocaleKeys.EXPONDIST) },
                {"FACT", Localizer.GetText(SpreadsheetLocaleKeys.FACT) },
                {"FACTDOUBLE", Localizer.GetText(SpreadsheetLocaleKeys.FACTDOUBLE) },
                {"FDIST", Localizer.GetText(SpreadsheetLocaleKeys.FDIST) },
                {"FIND", Localizer.GetText(SpreadsheetLocaleKeys.FIND) },
                {"FINDB", Localizer.GetText(SpreadsheetLocaleKeys.FINDB) },
                {"FINV", Localizer.GetText(SpreadsheetLocaleKeys.FINV) },
                {"FISHER", Localizer.GetText(SpreadsheetLocaleKeys.FISHER) },
                {"FISHERINV", Localizer.GetText(SpreadsheetLocaleKeys.FISHERINV) },
                {"FIXED", Localizer.GetText(SpreadsheetLocaleKeys.FIXED) },
                {"FLOOR", Localizer.GetText(SpreadsheetLocaleKeys.FLOOR) },
                {"FORECAST", Localizer.GetText(SpreadsheetLocaleKeys.FORECAST) },
                {"FV", Localizer.GetText(SpreadsheetLocaleKeys.FV) },
                {"FVSCHEDULE", Localizer.GetText(SpreadsheetLocaleKeys.FVSCHEDULE) },
                {"GAMMADIST", Localizer.GetText(SpreadsheetLocaleKeys.GAMMADIST) },
                {"GAMMAINV", Localizer.GetText(SpreadsheetLocaleKeys.GAMMAINV) },
                {"GAMMALN", Localizer.GetText(SpreadsheetLocaleKeys.GAMMALN) },
                {"GCD", Localizer.GetText(SpreadsheetLocaleKeys.GCD) },
                {"GEOMEAN", Localizer.GetText(SpreadsheetLocaleKeys.GEOMEAN) },
                {"GESTEP", Localizer.GetText(SpreadsheetLocaleKeys.GESTEP) },
                {"GROWTH", Localizer.GetText(SpreadsheetLocaleKeys.GROWTH) },
                {"HARMEAN", Localizer.GetText(SpreadsheetLocaleKeys.HARMEAN) },
                {"HEX2BIN", Localizer.GetText(SpreadsheetLocaleKeys.HEX2BIN) },
                {"HEX2DEC", Localizer.GetText(SpreadsheetLocaleKeys.HEX2DEC) },
                {"HEX2OCT", Localizer.GetText(SpreadsheetLocaleKeys.HEX2OCT) },
                {"HLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.HLOOKUP) },
                {"HOUR", Localizer.GetText(SpreadsheetLocaleKeys.HOUR) },
                {"HYPERLINK", Localizer.GetText(SpreadsheetLocaleKeys.HYPERLINKFormula) },
                {"HYPGEOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.HYPGEOMDIST) },
                {"IF", Localizer.GetText(SpreadsheetLocaleKeys.IF) },
                {"IFERROR", Localizer.GetText(SpreadsheetLocaleKeys.IFERROR) },
                {"IFS", Localizer.GetText(SpreadsheetLocaleKeys.IFS) },
                {"IMABS", Localizer.GetText(SpreadsheetLocaleKeys.IMABS) },
                {"IMAGINARY", Localizer.GetText(SpreadsheetLocaleKeys.IMAGINARY) },
                {"IMARGUMENT", Localizer.GetText(SpreadsheetLocaleKeys.IMARGUMENT) },
                {"IMCONJUGATE", Localizer.GetText(SpreadsheetLocaleKeys.IMCONJUGATE) },
                {"IMCOS", Localizer.GetText(SpreadsheetLocaleKeys.IMCOS) },
                {"IMDIV", Localizer.GetText(SpreadsheetLocaleKeys.IMDIV) },
                {"IMEXP", Localizer.GetText(SpreadsheetLocaleKeys.IMEXP) },
                {"IMLN", Localizer.GetText(SpreadsheetLocaleKeys.IMLN) },
                {"IMLOG10", Localizer.GetText(SpreadsheetLocaleKeys.IMLOG10) },
                {"IMLOG2", Localizer.GetText(SpreadsheetLocaleKeys.IMLOG2) },
                {"IMPOWER", Localizer.GetText(SpreadsheetLocaleKeys.IMPOWER) },
                {"IMPRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.IMPRODUCT) },
                {"IMREAL", Localizer.GetText(SpreadsheetLocaleKeys.IMREAL) },
                {"IMSIN", Localizer.GetText(SpreadsheetLocaleKeys.IMSIN) },
                {"IMSQRT", Localizer.GetText(SpreadsheetLocaleKeys.IMSQRT) },
                {"IMSUB", Localizer.GetText(SpreadsheetLocaleKeys.IMSUB) },
                {"IMSUM", Localizer.GetText(SpreadsheetLocaleKeys.IMSUM) },
                {"INDEX", Localizer.GetText(SpreadsheetLocaleKeys.INDEX) },
                {"INDIRECT", Localizer.GetText(SpreadsheetLocaleKeys.INDIRECT) },
                {"INFO", Localizer.GetText(SpreadsheetLocaleKeys.INFO) },
                {"INT", Localizer.GetText(SpreadsheetLocaleKeys.INT) },
                {"INTERCEPT", Localizer.GetText(SpreadsheetLocaleKeys.INTERCEPT) },
                {"INTRATE", Localizer.GetText(SpreadsheetLocaleKeys.INTRATE) },
                {"IPMT", Localizer.GetText(SpreadsheetLocaleKeys.IPMT) },
                {"IRR", Localizer.GetText(SpreadsheetLocaleKeys.IRR) },
                {"ISBLANK", Localizer.GetText(SpreadsheetLocaleKeys.ISBLANK) },
                {"ISERR", Localizer.GetText(SpreadsheetLocaleKeys.ISERR) },
                {"ISERROR", Localizer.GetText(SpreadsheetLocaleKeys.ISERROR) },
                {"ISEVEN", Localizer.GetText(SpreadsheetLocaleKeys.ISEVEN) },
                {"ISLOGICAL", Localizer.GetText(SpreadsheetLocaleKeys.ISLOGICAL) },
                {"ISNA", Localizer.GetText(SpreadsheetLocaleKeys.ISNA) },
                {"ISNONTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ISNONTEXT) },
                {"ISNUMBER", Localizer.GetText(SpreadsheetLocaleKeys.ISNUMBER) },
                {"ISODD", Localizer.GetText(SpreadsheetLocaleKeys.ISODD) },
                {"ISPMT", Localizer.GetText(SpreadsheetLocaleKeys.ISPMT) },
                {"ISREF", Localizer.GetText(SpreadsheetLocaleKeys.ISREF) },
                {"ISTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ISTEXT) },
                {"KURT", Localizer.GetText(SpreadsheetLocaleKeys.KURT) },
                {"LAMBDA", Localizer.GetText(SpreadsheetLocaleKeys.LAMBDA) },
                {"LARGE", Localizer.GetText(SpreadsheetLocaleKeys.LARGE) },
                {"LCM", Localizer.GetText(SpreadsheetLocaleKeys.LCM) },
                {"LEFT", Localizer.GetText(SpreadsheetLocaleKeys.LEFT) },
                {"LEFTB", Localizer.GetText(SpreadsheetLocaleKeys.LEFTB) },
                {"LEN", Localizer.GetText(SpreadsheetLocaleKeys.LEN) },
                {"LENB", Localizer.GetText(SpreadsheetLocaleKeys.LENB) },
                {"LET", Localizer.GetText(SpreadsheetLocaleKeys.LET) },
                {"LN", Localizer.GetText(SpreadsheetLocaleKeys.LN) },
                {"LOG", Localizer.GetText(SpreadsheetLocaleKeys.LOG) },
                {"LOG10", Localizer.GetText(SpreadsheetLocaleKeys.LOG10) },
                {"LOGEST", Localizer.GetText(SpreadsheetLocaleKeys.LOGEST) },
                {"LOGINV", Localizer.GetText(SpreadsheetLocaleKeys.LOGINV) },
                {"LOGNORMDIST", Localizer.GetText(SpreadsheetLocaleKeys.LOGNORMDIST) },
                {"LOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.LOOKUP) },
                {"LOWER", Localizer.GetText(SpreadsheetLocaleKeys.LOWER) },
                {"MATCH", Localizer.GetText(SpreadsheetLocaleKeys.MATCH) },
                {"MAX", Localizer.GetText(SpreadsheetLocaleKeys.MAX) },
                {"MAXA", Localizer.GetText(SpreadsheetLocaleKeys.MAXA) },
                {"MAXIFS", Localizer.GetText(SpreadsheetLocaleKeys.MAXIFS) },
                {"MDETERM", Localizer.GetText(SpreadsheetLocaleKeys.MDETERM) },
                {"MEDIAN", Localizer.GetText(SpreadsheetLocaleKeys.MEDIAN) },
                {"MID", Localizer.GetText(SpreadsheetLocaleKeys.MID) },
                {"MIDB", Localizer.GetText(SpreadsheetLocaleKeys.MIDB) },
                {"MIN", Localizer.GetText(SpreadsheetLocaleKeys.MIN) },
                {"MINA", Localizer.GetText(SpreadsheetLocaleKeys.MINA) },
                {"MINIFS", Localizer.GetText(SpreadsheetLocaleKeys.MINIFS) },
                {"MINUTE", Localizer.GetText(SpreadsheetLocaleKeys.MINUTE) },
                {"MINVERSE", Localizer.GetText(SpreadsheetLocaleKeys.MINVERSE) },
                {"MIRR", Localizer.GetText(SpreadsheetLocaleKeys.MIRR) },
                {"MMULT", Localizer.GetText(SpreadsheetLocaleKeys.MMULT) },
                {"MOD", Localizer.GetText(SpreadsheetLocaleKeys.MOD) },
                {"MODE", Localizer.GetText(SpreadsheetLocaleKeys.MODE) },
                {"MONTH", Localizer.GetText(SpreadsheetLocaleKeys.MONTH) },
                {"MROUND", Localizer.GetText(SpreadsheetLocaleKeys.MROUND) },
                {"MULTINOMIAL", Localizer.GetText(SpreadsheetLocaleKeys.MULTINOMIAL) },
                {"N", Localizer.GetText(SpreadsheetLocaleKeys.N) },
                {"NA", Localizer.GetText(SpreadsheetLocaleKeys.NA) },
                {"NEGBINOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.NEGBINOMDIST) },
                {"NETWORKDAYS", Localizer.GetText(SpreadsheetLocaleKeys.NETWORKDAYS) },
                {"NORMDIST", Localizer.GetText(SpreadsheetLocaleKeys.NORMDIST) },
                {"NORMINV", Localizer.GetText(SpreadsheetLocaleKeys.NORMINV) },
                {"NORMSDIST", Localizer.GetText(SpreadsheetLocaleKeys.NORMSDIST) },
                {"NORMSINV", Localizer.GetText(SpreadsheetLocaleKeys.NORMSINV) },
                {"NOT", Localizer.GetText(SpreadsheetLocaleKeys.NOT) },
                {"NOW", Localizer.GetText(SpreadsheetLocaleKeys.NOW) },
                {"NPER", Localizer.GetText(SpreadsheetLocaleKeys.NPER) },
                {"NPV", Localizer.GetText(SpreadsheetLocaleKeys.NPV) },
                {"OCT2BIN", Localizer.GetText(SpreadsheetLocaleKeys.OCT2BIN) },
                {"OCT2DEC", Localizer.GetText(SpreadsheetLocaleKeys.OCT2DEC) },
                {"OCT2HEX", Localizer.GetText(SpreadsheetLocaleKeys.OCT2HEX) },
                {"ODD", Localizer.GetText(SpreadsheetLocaleKeys.ODD) },
                {"OFFSET", Localizer.GetText(SpreadsheetLocaleKeys.OFFSET) },
                {"OR", Localizer.GetText(SpreadsheetLocaleKeys.ORFormula) },
                {"PEARSON", Localizer.GetText(SpreadsheetLocaleKeys.PEARSON) },
                {"PERCENTILE", Localizer.GetText(SpreadsheetLocaleKeys.PERCENTILE) },
                {"PERCENTRANK", Localizer.GetText(SpreadsheetLocaleKeys.PERCENTRANK) },
                {"PERMUT", Localizer.GetText(SpreadsheetLocaleKeys.PERMUT) },
                {"PI", Localizer.GetText(SpreadsheetLocaleKeys.PI) },
                {"PMT", Localizer.GetText(SpreadsheetLocaleKeys.PMT) },
                {"POISSON", Localizer.GetText(SpreadsheetLocaleKeys.POISSON) },
                {"POWER", Localizer.GetText(SpreadsheetLocaleKeys.POWER) },
                {"PPMT", Localizer.GetText(SpreadsheetLocaleKeys.PPMT) },
                {"PROB", Localizer.GetText(SpreadsheetLocaleKeys.PROB) },
                {"PRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.PRODUCT) },
                {"PROPER", Localizer.GetText(SpreadsheetLocaleKeys.PROPER) },
                {"PV", Localizer.GetText(SpreadsheetLocaleKeys.PV) },
                {"QUARTILE", Localizer.GetText(SpreadsheetLocaleKeys.QUARTILE) },
                {"QUOTIENT", Localizer.GetText(SpreadsheetLocaleKeys.QUOTIENT) },
                {"RADIANS", Localizer.GetText(SpreadsheetLocaleKeys.RADIANS) },
                {"RAND", Localizer.GetText(SpreadsheetLocaleKeys.RAND) },
                {"RANDBETWEEN", Localizer.GetText(SpreadsheetLocaleKeys.RANDBETWEEN) },
                {"RANK", Localizer.GetText(SpreadsheetLocaleKeys.RANK) },
                {"RATE", Localizer.GetText(SpreadsheetLocaleKeys.RATE) },
                {"RECEIVED", Localizer.GetText(SpreadsheetLocaleKeys.RECEIVED) },
                {"REPLACE", Localizer.GetText(SpreadsheetLocaleKeys.REPLACE) },
                {"REPLACEB", Localizer.GetText(SpreadsheetLocaleKeys.REPLACEB) },
                {"REPT", Localizer.GetText(SpreadsheetLocaleKeys.REPT) },
                {"RIGHT", Localizer.GetText(SpreadsheetLocaleKeys.RIGHT) },
                {"RIGHTB", Localizer.GetText(SpreadsheetLocaleKeys.RIGHTB) },
                {"ROMAN", Localizer.GetText(SpreadsheetLocaleKeys.ROMAN) },
                {"ROUND", Localizer.GetText(SpreadsheetLocaleKeys.ROUND) },
                {"ROUNDDOWN", Localizer.GetText(SpreadsheetLocaleKeys.ROUNDDOWN) },
                {"ROUNDUP", Localizer.GetText(SpreadsheetLocaleKeys.ROUNDUP) },
                {"ROW", Localizer.GetText(SpreadsheetLocaleKeys.ROW) },
                {"ROWS", Localizer.GetText(SpreadsheetLocaleKeys.ROWS) },
                {"RSQ", Localizer.GetText(SpreadsheetLocaleKeys.RSQ) },
                {"SEARCH", Localizer.GetText(SpreadsheetLocaleKeys.SEARCHFormula) },
                {"SEARCHB", Localizer.GetText(SpreadsheetLocaleKeys.SEARCHB) },
                {"SECOND", Localizer.GetText(SpreadsheetLocaleKeys.SECOND) },
                {"SERIESSUM", Localizer.GetText(SpreadsheetLocaleKeys.SERIESSUM) },
                {"SIGN", Localizer.GetText(SpreadsheetLocaleKeys.SIGN) },
                {"SIN", Localizer.GetText(SpreadsheetLocaleKeys.SIN) },
                {"SINH", Localizer.GetText(SpreadsheetLocaleKeys.SINH) },
                {"SKEW", Localizer.GetText(SpreadsheetLocaleKeys.SKEW) },
                {"SLN", Localizer.GetText(SpreadsheetLocaleKeys.SLN) },
                {"SLOPE", Localizer.GetText(SpreadsheetLocaleKeys.SLOPE) },
                {"SORT", Localizer.GetText(SpreadsheetLocaleKeys.SORTFormula) },
                {"SMALL", Localizer.GetText(SpreadsheetLocaleKeys.SMALL) },
                {"SQRT", Localizer.GetText(SpreadsheetLocaleKeys.SQRT) },
                {"SQRTPI", Localizer.GetText(SpreadsheetLocaleKeys.SQRTPI) },
                {"STANDARDIZE", Localizer.GetText(SpreadsheetLocaleKeys.STANDARDIZE) },
                {"STDEV", Localizer.GetText(SpreadsheetLocaleKeys.STDEV) },
                {"STDEVA", Localizer.GetText(SpreadsheetLocaleKeys.STDEVA) },
                {"STDEVP", Localizer.GetText(SpreadsheetLocaleKeys.STDEVP) },
                {"STDEVPA", Localizer.GetText(SpreadsheetLocaleKeys.STDEVPA) },
                {"STEYX", Localizer.GetText(SpreadsheetLocaleKeys.STEYX) },
                {"SUBSTITUTE", Localizer.GetText(SpreadsheetLocaleKeys.SUBSTITUTE) },
                {"SUBTOTAL", Localizer.GetText(SpreadsheetLocaleKeys.SUBTOTAL) },
                {"SUM", Localizer.GetText(SpreadsheetLocaleKeys.SUM) },
                {"SUMIF", Localizer.GetText(SpreadsheetLocaleKeys.SUMIF) },
                {"SUMPRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.SUMPRODUCT) },
                {"SUMSQ", Localizer.GetText(SpreadsheetLocaleKeys.SUMSQ) },
                {"SUMX2MY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMX2MY2) },
                {"SUMX2PY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMX2PY2) },
                {"SUMXMY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMXMY2) },
                {"SWITCH", Localizer.GetText(SpreadsheetLocaleKeys.SWITCH) },
                {"SYD", Localizer.GetText(SpreadsheetLocaleKeys.SYD) },
                {"T", Localizer.GetText(SpreadsheetLocaleKeys.T) },
                {"TAN", Localizer.GetText(SpreadsheetLocaleKeys.TAN) },
                {"TANH", Localizer.GetText(SpreadsheetLocaleKeys.TANH) },
                {"TEXT", Localizer.GetText(SpreadsheetLocaleKeys.TEXTFormula) },
                {"TEXTBEFORE", Localizer.GetText(SpreadsheetLocaleKeys.TEXTBEFORE) },
                {"TEXTJOIN", Localizer.GetText(SpreadsheetLocaleKeys.TEXTJOIN) },
                {"TEXTSPLIT", Localizer.GetText(SpreadsheetLocaleKeys.TEXTSPLIT) },
                {"TIME", Localizer.GetText(SpreadsheetLocaleKeys.TIMEFormula) },
                {"TIMEVALUE", Localizer.GetText(SpreadsheetLocaleKeys.TIMEVALUE) },
                {"TOCOL", Localizer.GetText(SpreadsheetLocaleKeys.TOCOL) },
                {"TODAY", Localizer.GetText(SpreadsheetLocaleKeys.TODAYFormula) },
                {"TOROW", Localizer.GetText(SpreadsheetLocaleKeys.TOROW) },
                {"TRANSPOSE", Localizer.GetText(SpreadsheetLocaleKeys.TRANSPOSE) },
                {"TRIM", Localizer.GetText(SpreadsheetLocaleKeys.TRIM) },
                {"TRIMMEAN", Localizer.GetText(SpreadsheetLocaleKeys.TRIMMEAN) },
                {"TRUNC", Localizer.GetText(SpreadsheetLocaleKeys.TRUNC) },
                {"TYPE", Localizer.GetText(SpreadsheetLocaleKeys.TYPE) },
                {"UNIQUE", Localizer.GetText(SpreadsheetLocaleKeys.UNIQUE) },
                {"UPPER", Localizer.GetText(SpreadsheetLocaleKeys.UPPER) },
                {"VALUE", Localizer.GetText(SpreadsheetLocaleKeys.VALUEFormula) },
                {"VALUETOTEXT", Localizer.GetText(SpreadsheetLocaleKeys.VALUETOTEXT) },
                {"VAR", Localizer.GetText(SpreadsheetLocaleKeys.VAR) },
                {"VARA", Localizer.GetText(SpreadsheetLocaleKeys.VARA) },
                {"VARP", Localizer.GetText(SpreadsheetLocaleKeys.VARP) },
                {"VARPA", Localizer.GetText(SpreadsheetLocaleKeys.VARPA) },
                {"VDB", Localizer.GetText(SpreadsheetLocaleKeys.VDB) },
                {"VLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.VLOOKUP) },
                {"WEEKDAY", Localizer.GetText(SpreadsheetLocaleKeys.WEEKDAY) },
                {"WEEKNUM", Localizer.GetText(SpreadsheetLocaleKeys.WEEKNUM) },
                {"WEIBULL", Localizer.GetText(SpreadsheetLocaleKeys.WEIBULL) },
                {"WORKDAY", Localizer.GetText(SpreadsheetLocaleKeys.WORKDAY) },
                {"XIRR", Localizer.GetText(SpreadsheetLocaleKeys.XIRR) },
                {"XLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.XLOOKUP) },
                {"XMATCH", Localizer.GetText(SpreadsheetLocaleKeys.XMATCH) },
                {"YEAR", Localizer.GetText(SpreadsheetLocaleKeys.YEAR) },
                {"YEARFRAC", Localizer.GetText(SpreadsheetLocaleKeys.YEARFRAC) },
                {"ZTEST", Localizer.GetText(SpreadsheetLocaleKeys.ZTEST) },
                {"TRUE", Localizer.GetText(SpreadsheetLocaleKeys.TRUE) },
            };

            // The key lookup is case-sensitive, so the name must match the engine's spelling
            // exactly to get its specific text.
            if (descriptions.ContainsKey(formulaName))
            {
                return descriptions[formulaName];
            }
            else
            {
                // Names without an entry get a generic sentence: the localized "function" text,
                // the name, and the localized "operation" text, joined by single spaces. For
                // example, a name such as "COMBINA" becomes that "function" text, then " COMBINA
                // ", then the "operation" text.
                return Localizer.GetText(SpreadsheetLocaleKeys.function) + " " + formulaName + " " + Localizer.GetText(SpreadsheetLocaleKeys.operation);
            }
        }
    }
}

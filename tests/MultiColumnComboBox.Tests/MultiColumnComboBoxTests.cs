// Tests of part 002: the multi-column combo box as the front end's port picker uses it
// (SfMultiColumnComboBox<string, item> over a list of ports, Value/ValueChanged, OnValueSelect):
// the popup lists the items, typing filters them, and a click or the keyboard selects one.
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.MultiColumnComboBox;
using Xunit;

namespace MultiColumnComboBox.Tests
{
    /// <summary>
    /// The fields below start at their defaults in each test, because xUnit creates a new instance
    /// per test. A test that sets value or cityId before rendering passes it in as the initial
    /// Value.
    /// </summary>
    public class MultiColumnComboBoxTests : BunitContext
    {
        public class PortInfo
        {
            public string Port { get; set; } = "";
            public string Type { get; set; } = "";
        }

        /// <summary>
        /// Two ports contain "COM1", so a "COM1" or "COM" filter keeps exactly COM1 and COM12, and
        /// "LPT" matches none.
        /// </summary>
        private readonly List<PortInfo> ports = new()
        {
            new PortInfo { Port = "COM1", Type = "Quadro" },
            new PortInfo { Port = "COM12", Type = "NanoMIC" },
            new PortInfo { Port = "/dev/ttyUSB0", Type = "Quadro" },
        };

        public class City
        {
            public int Id { get; set; }
            public string Name { get; set; } = "";
            public string Country { get; set; } = "";
            public int Population { get; set; }
        }

        // 150 rows, more than a page: Kelton 1 to Kelton 150.
        private readonly List<City> cities = Enumerable.Range(1, 150)
            .Select(i => new City { Id = i, Name = "Kelton " + i, Country = i % 2 == 0 ? "Norway" : "Chile", Population = i * 1000 }).ToList();

        /// <summary>
        /// Written by ValueChanged, and null until a selection is committed. It does not render the
        /// picker again.
        /// </summary>
        private string value;
        private int? cityId;
        /// <summary>
        /// Holds the arguments of the most recent OnValueSelect, so tests can check ItemData and
        /// IsInteracted.
        /// </summary>
        private ValueSelectEventArgs<PortInfo> selected;

        public MultiColumnComboBoxTests()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddSyncfusionBlazor();
        }

        /// <summary>
        /// ValueField and TextField are both Port, so the committed value equals the text shown in
        /// the input. DebounceDelay 0 lets a filter run without waiting.
        /// </summary>
        private IRenderedComponent<SfMultiColumnComboBox<string, PortInfo>> RenderPicker(bool allowFiltering = false)
        {
            return Render<SfMultiColumnComboBox<string, PortInfo>>(parameters => parameters
                .Add(p => p.DataSource, ports)
                .Add(p => p.ValueField, "Port")
                .Add(p => p.TextField, "Port")
                .Add(p => p.Placeholder, "Port")
                .Add(p => p.AllowFiltering, allowFiltering)
                .Add(p => p.DebounceDelay, 0)
                .Add(p => p.Value, value)
                .Add(p => p.ValueChanged, (string v) => value = v)
                .Add(p => p.OnValueSelect, (ValueSelectEventArgs<PortInfo> args) => selected = args));
        }

        /// <summary>
        /// more runs after the shared parameters, so a test can add paging, filtering or ReadOnly
        /// to the same setup.
        /// </summary>
        private IRenderedComponent<SfMultiColumnComboBox<int?, City>> RenderCities(Action<ComponentParameterCollectionBuilder<SfMultiColumnComboBox<int?, City>>> more = null)
        {
            return Render<SfMultiColumnComboBox<int?, City>>(parameters =>
            {
                parameters
                    .Add(p => p.DataSource, cities)
                    .Add(p => p.ValueField, "Id")
                    .Add(p => p.TextField, "Name")
                    .Add(p => p.DebounceDelay, 0)
                    .Add(p => p.Value, cityId)
                    .Add(p => p.ValueChanged, (int? v) => cityId = v);
                more?.Invoke(parameters);
            });
        }

        private static string[] RowPorts(IRenderedComponent<SfMultiColumnComboBox<string, PortInfo>> cut)
        {
            // No columns are declared, so the first cell of each data row is the Port column and
            // the result lists ports in row order.
            return cut.FindAll("tr.e-row").Select(row => row.QuerySelector("td").TextContent).ToArray();
        }

        [Fact]
        public void DropDownIconOpensPopupGridWithItemColumns()
        {
            var cut = RenderPicker();
            cut.Find(".e-multicolumn-list-icon").Click();

            cut.WaitForAssertion(() => Assert.Equal(new[] { "COM1", "COM12", "/dev/ttyUSB0" }, RowPorts(cut)));
            // No columns declared: one column per item property.
            Assert.Equal(new[] { "Port", "Type" }, cut.FindAll("th.e-headercell").Select(th => th.TextContent));
        }

        [Fact]
        public void TypingFiltersTheRowsAndAnUnmatchedTextShowsNone()
        {
            var cut = RenderPicker(allowFiltering: true);
            var input = cut.Find("input");
            // Input sets the text and KeyUp starts the filter, so tests send both.
            input.Input("COM1");
            input.KeyUp(new KeyboardEventArgs { Key = "1", Code = "Digit1" });
            cut.WaitForAssertion(() => Assert.Equal(new[] { "COM1", "COM12" }, RowPorts(cut)));

            input.Input("LPT");
            input.KeyUp(new KeyboardEventArgs { Key = "T", Code = "KeyT" });
            cut.WaitForAssertion(() => Assert.Empty(RowPorts(cut)));
            // With no match the grid shows a single empty-row placeholder instead of data rows.
            Assert.Single(cut.FindAll("tr.e-emptyrow"));
        }

        [Fact]
        public void ClickingARowRaisesOnValueSelectAndSetsTheValue()
        {
            var cut = RenderPicker();
            cut.Find(".e-multicolumn-list-icon").Click();
            cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tr.e-row").Count));

            // Index 1 is COM12 in data source order. The click runs on the renderer's dispatcher.
            cut.InvokeAsync(() => cut.FindAll("tr.e-row")[1].Click(new MouseEventArgs { Type = "click" })).Wait();

            cut.WaitForAssertion(() => Assert.Equal("COM12", value));
            Assert.Equal("COM12", selected.ItemData.Port);
            // IsInteracted is true because the selection came from a user click, not from code.
            Assert.True(selected.IsInteracted);
            Assert.Equal("COM12", cut.Find("input").GetAttribute("value"));
        }

        [Fact]
        public void ClickingTheSelectedRowAfterFilteringPutsItsTextBack()
        {
            // COM12 is the initial value, so the click below picks the row that is already
            // selected.
            value = "COM12";
            var cut = RenderPicker(allowFiltering: true);
            var input = cut.Find("input");
            // Typing replaces the shown text. Clicking the same row must restore "COM12" without
            // changing the value.
            input.Input("COM");
            input.KeyUp(new KeyboardEventArgs { Key = "M", Code = "KeyM" });
            cut.WaitForAssertion(() => Assert.Equal(new[] { "COM1", "COM12" }, RowPorts(cut)));

            cut.InvokeAsync(() => cut.FindAll("tr.e-row")[1].Click(new MouseEventArgs { Type = "click" })).Wait();

            cut.WaitForAssertion(() => Assert.Equal("COM12", cut.Find("input").GetAttribute("value")));
            Assert.Equal("COM12", value);
        }

        [Fact]
        public void TypingOpensThePopupArrowsPreviewAndEnterCommitsWithoutReopening()
        {
            // Filtering is off, so typing only opens the popup and all three rows remain.
            var cut = RenderPicker();
            var input = cut.Find("input");
            input.Input("C");
            input.KeyUp(new KeyboardEventArgs { Key = "C", Code = "KeyC" });
            cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tr.e-row").Count));

            // The first down moves to COM1 and the second to COM12.
            cut.InvokeAsync(() => cut.Instance.KeyActionHandler(new KeyActions { Action = "down" })).Wait();
            cut.InvokeAsync(() => cut.Instance.KeyActionHandler(new KeyActions { Action = "down" })).Wait();
            // Moving only previews the row's text; the value is committed by enter.
            cut.WaitForAssertion(() => Assert.Equal("COM12", cut.Find("input").GetAttribute("value")));
            Assert.Null(value);

            cut.InvokeAsync(() => cut.Instance.KeyActionHandler(new KeyActions { Action = "enter" })).Wait();
            cut.WaitForAssertion(() => Assert.Equal("COM12", value));
            // Enter commits the value and closes the popup, so aria-expanded becomes "false".
            Assert.Equal("false", cut.Find("input").GetAttribute("aria-expanded"));

            // The enter key's own key-up edits nothing and must not open the popup again.
            cut.Find("input").KeyUp(new KeyboardEventArgs { Key = "Enter", Code = "Enter" });
            Assert.Equal("false", cut.Find("input").GetAttribute("aria-expanded"));
        }
    

        [Fact]
        public void ScrollingThePopupToItsEnd_LoadsTheNextRowsUpToTheLast()
        {
            var cut = RenderCities();
            cut.Find(".e-multicolumn-list-icon").Click();
            // The popup loads 12 rows at first.
            cut.WaitForAssertion(() => Assert.Equal(12, cut.FindAll("tr.e-row").Count));

            // Each scroll to the end loads 12 more rows: 12 + 12 = 24.
            cut.InvokeAsync(() => cut.Instance.PopupScrollEndAsync()).Wait();
            cut.WaitForAssertion(() => Assert.Equal(24, cut.FindAll("tr.e-row").Count));
            // 24 + 11 × 12 would be 156, so the last batch stops at the 150th row.
            for (int i = 0; i < 11; i++)
            {
                cut.InvokeAsync(() => cut.Instance.PopupScrollEndAsync()).Wait();
            }

            cut.WaitForAssertion(() => Assert.Equal(150, cut.FindAll("tr.e-row").Count));
            // Index 149 is the last row, Kelton 150, whose Id is 150.
            cut.InvokeAsync(() => cut.FindAll("tr.e-row")[149].Click(new MouseEventArgs { Type = "click" })).Wait();
            cut.WaitForAssertion(() => Assert.Equal(150, cityId));
        }

        [Fact]
        public void WithPaging_ThePagerReachesEveryMatchOfAFilter()
        {
            var cut = RenderCities(p => p.Add(x => x.AllowPaging, true).Add(x => x.PageSize, 50).Add(x => x.AllowFiltering, true));
            var input = cut.Find("input");
            input.Input("Kelton 1");
            input.KeyUp(new KeyboardEventArgs { Key = "1", Code = "Digit1" });
            // The first page shows 50 of the 62 matches.
            cut.WaitForAssertion(() => Assert.Equal(50, cut.FindAll("tr.e-row").Count));

            // 62 matches (1, 10-19, 100-150): the second page holds the last 12.
            cut.InvokeAsync(() => cut.FindAll(".e-pager .e-numericitem")[1].Click()).Wait();
            cut.WaitForAssertion(() => Assert.Equal(12, cut.FindAll("tr.e-row").Count));
            Assert.Equal("Kelton 150", cut.FindAll("tr.e-row")[11].QuerySelectorAll("td")[1].TextContent);
        }

        [Fact]
        public void AValueBeyondTheLoadedRowsShowsAndTypedTextOfSuchARowSelectsIt()
        {
            // Id 140 lies outside the first 12 rows the popup loads, yet its name must still show
            // in the input.
            cityId = 140;
            var cut = RenderCities();
            cut.WaitForAssertion(() => Assert.Equal("Kelton 140", cut.Find("input").GetAttribute("value")));
            Assert.Equal(140, cityId);

            var input = cut.Find("input");
            // The typed text matches a row's name exactly, and leaving the input selects that row,
            // whose Id is 100.
            input.Input("Kelton 100");
            input.Blur();
            cut.WaitForAssertion(() => Assert.Equal(100, cityId));
        }

        [Fact]
        public void ReadOnly_KeepsItsValueAgainstKeysAndRowClicks()
        {
            cityId = 5;
            var cut = RenderCities(p => p.Add(x => x.ReadOnly, true));
            cut.WaitForAssertion(() => Assert.Equal("Kelton 5", cut.Find("input").GetAttribute("value")));

            // Opening, moving and committing from the keyboard are all ignored while ReadOnly is
            // set, so no rows render.
            foreach (var action in new[] { "open", "down", "enter" })
            {
                cut.InvokeAsync(() => cut.Instance.KeyActionHandler(new KeyActions { Action = action })).Wait();
            }
            Assert.Empty(cut.FindAll("tr.e-row"));

            // Shown by the page's code, the popup still refuses a click.
            cut.InvokeAsync(() => cut.Instance.ShowPopupAsync()).Wait();
            // Renders again so the rows of the popup opened by the method call appear in the
            // markup.
            cut.Render();
            cut.WaitForAssertion(() => Assert.Equal(12, cut.FindAll("tr.e-row").Count));
            // Row 1 is Kelton 2. The click leaves both the value and the text at Kelton 5.
            cut.InvokeAsync(() => cut.FindAll("tr.e-row")[1].Click(new MouseEventArgs { Type = "click" })).Wait();
            Assert.Equal(5, cityId);
            Assert.Equal("Kelton 5", cut.Find("input").GetAttribute("value"));
        }
    }
}

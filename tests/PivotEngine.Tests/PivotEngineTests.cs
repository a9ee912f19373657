/*
 * Tests a pivot engine over lists of Sale. Most tests build DataOptions, render them through
 * Render, optionally apply a follow-up action (OnDrill, OnSort, OnFilter or ApplyFormatting) to
 * the same engine with the same options object, and then read the PivotValues matrix. Rows
 * flattens that matrix into one "header: cell, cell" string per row, so an expected table can be
 * compared as text; row 0 is the column header row, which is why callers skip it. Two datasets
 * feed the tests: Sales, five rows small enough to total by hand, and YearSales, twenty dated rows
 * over two years. The export tests build EngineProperties from a rendered engine, reopen the xlsx
 * stream with ClosedXML, and check cells, number formats and pivot layout.
 */
using System.Globalization;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;
using Syncfusion.Pivot.Engine;
using Xunit;

namespace PivotEngine.Tests;

/// <summary>
/// The record type every test feeds to the engine; options refer to its properties by name, such as
/// "Country" as a row field or "Amount" as a value field.
/// </summary>
public class Sale
{
    public string Country { get; set; }

    public string Product { get; set; }

    public int Year { get; set; }

    public double Amount { get; set; }

    public int Units { get; set; }

    public DateTime Date { get; set; }
}

/// <summary>
/// Drives the pivot engine as its component does: render a report, then drill, sort, filter and
/// export. Rows Country (Product below it), columns Year, values Amount.
/// </summary>
public class PivotEngineTests
{
    /// <summary>
    /// Sum per cell: France 100 in 2023 and 50 in 2024 (150), Germany 30 + 20 = 50 in 2023 and 5 in
    /// 2024 (55), 205 overall. Each call builds a new list, so a test can filter it without
    /// affecting other tests.
    /// </summary>
    private static List<Sale> Sales() => new List<Sale>
    {
        new Sale { Country = "France", Product = "Bike", Year = 2023, Amount = 100, Units = 4 },
        new Sale { Country = "France", Product = "Car", Year = 2024, Amount = 50, Units = 1 },
        new Sale { Country = "Germany", Product = "Bike", Year = 2023, Amount = 30, Units = 3 },
        new Sale { Country = "Germany", Product = "Car", Year = 2023, Amount = 20, Units = 2 },
        new Sale { Country = "Germany", Product = "Car", Year = 2024, Amount = 5, Units = 1 },
    };

    /// <summary>
    /// Two row fields nest Product under Country. Without ExpandAll or a drill, only the countries
    /// show. The summary type defaults to Sum, and the theory tests pass in the other types.
    /// </summary>
    private static DataOptions Report(SummaryTypes type = SummaryTypes.Sum) => new DataOptions
    {
        Rows = { new FieldOptions { Name = "Country" }, new FieldOptions { Name = "Product" } },
        Columns = { new FieldOptions { Name = "Year" } },
        Values = { new FieldOptions { Name = "Amount", Type = type } },
    };

    /// <summary>20 rows: 4 countries x 3 products, a date in every quarter of 2023 and 2024.</summary>
    private static List<Sale> YearSales() => new[]
    {
        ("France", "Bike", "2023-01-15", 100, 4), ("France", "Car", "2023-05-10", 250, 2), ("France", "Van", "2023-08-20", 300, 3),
        ("Germany", "Bike", "2023-02-11", 120, 5), ("Germany", "Car", "2023-11-05", 400, 4),
        ("Italy", "Bike", "2023-04-03", 90, 3), ("Italy", "Van", "2023-09-14", 210, 2),
        ("Spain", "Car", "2023-03-22", 330, 3), ("Spain", "Van", "2023-07-08", 150, 1), ("Spain", "Bike", "2023-12-01", 60, 2),
        ("France", "Bike", "2024-02-19", 110, 5), ("France", "Van", "2024-10-07", 280, 2),
        ("Germany", "Bike", "2024-06-25", 130, 6), ("Germany", "Car", "2024-03-30", 420, 4), ("Germany", "Van", "2024-09-09", 260, 3),
        ("Italy", "Car", "2024-05-16", 310, 3), ("Italy", "Bike", "2024-12-12", 80, 2), ("Italy", "Van", "2024-11-21", 230, 2),
        ("Spain", "Car", "2024-01-27", 350, 4), ("Spain", "Van", "2024-08-03", 170, 2),
    }.Select(r => new Sale { Country = r.Item1, Product = r.Item2, Date = DateTime.Parse(r.Item3, CultureInfo.InvariantCulture), Year = int.Parse(r.Item3[..4], CultureInfo.InvariantCulture), Amount = r.Item4, Units = r.Item5 }).ToList();

    /// <summary>Renders as the view does, which flags its group settings as new.</summary>
    private static async Task<PivotEngine<Sale>> Render(DataOptions options, List<Sale> data = null, CustomProperties properties = null)
    {
        // Data falls back to a fresh Sales() list when none is given. The grouping flag is true
        // only when the options carry group settings, so ungrouped reports render with it false.
        var engine = new PivotEngine<Sale> { Data = data ?? Sales(), IsGroupingUpdated = options.GroupSettings.Count > 0 };
        // RenderEngine must finish before PivotValues is read. Later actions such as OnDrill or
        // OnSort run on this same engine instance.
        await engine.RenderEngine(options, properties);
        return engine;
    }

    /// <summary>Rows Country, columns Year, values Amount with the given summary type.</summary>
    private static DataOptions YearReport(SummaryTypes type) => new DataOptions
    {
        Rows = { new FieldOptions { Name = "Country" } },
        Columns = { new FieldOptions { Name = "Year" } },
        Values = { new FieldOptions { Name = "Amount", Type = type, BaseField = "Year", BaseItem = "2023" } },
    };

    /// <summary>
    /// Runs the grid export over the rendered matrix and reopens its stream as a workbook. The
    /// result is cast to FileStreamResult, so any other result type throws here. Callers dispose
    /// the workbook through using.
    /// </summary>
    private static XLWorkbook Export(PivotEngine<Sale> engine) =>
        new XLWorkbook(((FileStreamResult)new ExcelExport().ExportToExcel("Excel", ExportProperties(engine))).FileStream);

    /// <summary>The engine's matrix and fields as the export reads them.</summary>
    private static EngineProperties ExportProperties(PivotEngine<Sale> engine)
    {
        // The first matrix row is the column header row, and dropping its row-header cell leaves
        // the number of value columns. For Report that is 3 (2023, 2024, Grand Total); both the
        // column count and the header count get this value.
        int valueColumns = engine.PivotValues[0].Count() - 1;
        return new EngineProperties
        {
            Data = engine.Data,
            FieldList = engine.FieldList,
            FormatFields = engine.FormatFields,
            Locale = engine.Locale,
            PivotValues = engine.PivotValues,
            PivotCount = new PivotCount { ColumnCount = valueColumns, ColumnHeadersCount = valueColumns },
        };
    }

    /// <summary>Each matrix row as "header: cell, cell, ...", the cells' formatted texts.</summary>
    private static List<string> Rows(PivotEngine<Sale> engine)
    {
        var rows = new List<string>();
        // Walks every matrix row, the header row included, in the order the engine laid them out,
        // so sorting, drilling and total positions all show up in the list.
        for (int i = 0; i < engine.PivotValues.Count(); i++)
        {
            var row = engine.PivotValues[i];
            // Cells are read from index 1 on. A null cell yields a null text, which string.Join
            // writes as nothing, so an empty cell appears as ", ," in expected strings such as
            // "Bike: 30, , 30".
            var cells = Enumerable.Range(1, row.Count() - 1).Select(j => row[j]?.FormattedText);
            // The header row's first cell carries no text, so that row reads ": 2023, 2024, Grand
            // Total".
            rows.Add((row[0]?.FormattedText ?? string.Empty) + ": " + string.Join(", ", cells));
        }
        return rows;
    }

    [Fact]
    public async Task Render_GivesMemberSumsAndGrandTotals()
    {
        // Germany's 2023 cell is its two 2023 sales summed, 30 + 20 = 50, and the Grand Total
        // column adds across years: 50 + 5 = 55.
        var engine = await Render(Report());

        Assert.Equal(new[]
        {
            ": 2023, 2024, Grand Total",
            "France: 100, 50, 150",
            "Germany: 50, 5, 55",
            "Grand Total: 150, 55, 205",
        }, Rows(engine));
    }

    [Fact]
    public async Task CalculatedField_ComputesItsFormulaOverEachCellsValues()
    {
        var options = Report();
        // Dropping Product leaves Country alone on rows, so each country is a single row.
        options.Rows.RemoveAt(1);
        // The value field is replaced by the calculated field's name. The formula refers to the
        // quoted aggregates Sum(Amount) and Sum(Units).
        options.Values[0] = new FieldOptions { Name = "PerUnit" };
        options.CalculatedFieldSettings.Add(new CalculatedFieldSettings { Name = "PerUnit", Formula = "\"Sum(Amount)\"/\"Sum(Units)\"" });
        // N2 gives two decimals, so 55/6 shows as 9.17.
        options.FormatSettings.Add(new FormatSettings { Name = "PerUnit", Format = "N2" });

        var engine = await Render(options);

        // Amount over Units: France 100/4, 50/1, 150/5; Germany 50/5, 5/1, 55/6; all 150/9, 55/2, 205/11.
        Assert.Equal(new[] { "France: 25.00, 50.00, 30.00", "Germany: 10.00, 5.00, 9.17", "Grand Total: 16.67, 27.50, 18.64" }, Rows(engine).Skip(1));
    }

    [Fact]
    public async Task CalculatedField_ComputesEachProductOfItsFormulaOnItsOwn()
    {
        // With no column field, each row carries a single value cell, so France's row has just one
        // figure.
        var options = new DataOptions { Rows = { new FieldOptions { Name = "Country" } }, Values = { new FieldOptions { Name = "Doubled" } } };
        options.CalculatedFieldSettings.Add(new CalculatedFieldSettings { Name = "Doubled", Formula = "\"Sum(Amount)\"*2+\"Sum(Units)\"*2" });

        var engine = await Render(options, new List<Sale> { new Sale { Country = "France", Amount = 12, Units = 2 } });

        // 12*2 + 2*2, whose second product's text also occurs inside the first.
        Assert.Equal("France: 28", Rows(engine)[1]);
    }

    [Theory]
    [InlineData(SummaryTypes.Count, 5)]
    [InlineData(SummaryTypes.Avg, 41)]
    [InlineData(SummaryTypes.Min, 5)]
    [InlineData(SummaryTypes.Max, 100)]
    [InlineData(SummaryTypes.Product, 15000000)]
    [InlineData(SummaryTypes.DistinctCount, 5)]
    [InlineData(SummaryTypes.Median, 30)]
    [InlineData(SummaryTypes.PercentageOfGrandTotal, 1)]
    public async Task Render_AppliesTheSummaryTypeToTheGrandTotal(SummaryTypes type, double expected)
    {
        var engine = await Render(Report(type));

        // The last matrix row is Grand Total, and its last cell is the grand-total column, so the
        // value covers all five sales. Examples: Avg is 205 / 5 = 41, Product is 100*50*30*20*5 =
        // 15000000, and Median of 5, 20, 30, 50, 100 is 30. PercentageOfGrandTotal is 1, a
        // fraction rather than 100.
        var grandTotal = engine.PivotValues[engine.PivotValues.Count() - 1];
        Assert.Equal(expected, grandTotal[grandTotal.Count() - 1].Value);
    }

    [Fact]
    public async Task Drill_ShowsTheMemberChildrenWithTheirSubTotal()
    {
        var options = Report();
        var engine = await Render(options);

        // The expansion is recorded in the options as the field name and member joined by a dot,
        // and OnDrill is then called with those same options.
        options.DrilledMembers.Add(new DrillOptions { Name = "Country", Items = new List<string> { "Country.Germany" } });
        await engine.OnDrill(new DrilledItem { FieldName = "Country", Axis = "row", MemberName = "Germany", Action = "down" }, options, false);

        // Skip(2) passes the header and France. Germany's Bike row has only a 2023 sale, so its
        // 2024 cell is empty, while Car shows 20 + 5 = 25.
        Assert.Equal(new[] { "Germany: 50, 5, 55", "Bike: 30, , 30", "Car: 20, 5, 25" }, Rows(engine).Skip(2).Take(3));
    }

    [Fact]
    public async Task ShowNoDataItems_OnTheInnermostRowField_ListsEveryProductUnderEachCountry()
    {
        var options = Report();
        options.Rows[1].ShowNoDataItems = true;
        options.ExpandAll = true;

        // The data drops Germany's only Bike sale, yet a Bike row still appears under Germany with
        // every cell empty. Skip(4) passes the header and France with its two products.
        var engine = await Render(options, Sales().Where(sale => sale.Country != "Germany" || sale.Product != "Bike").ToList());

        Assert.Equal(new[] { "Germany: 20, 5, 25", "Bike: , , ", "Car: 20, 5, 25" }, Rows(engine).Skip(4).Take(3));
    }

    [Fact]
    public async Task Sort_DescendingPutsTheLastMemberFirst()
    {
        var options = Report();
        var engine = await Render(options);

        options.SortSettings = new List<Sort> { new Sort { Name = "Country", Order = Sorting.Descending } };
        // OnSort is called without awaiting, with the same sort also stored in the options.
        engine.OnSort(options.SortSettings[0], options);

        Assert.StartsWith("Germany:", Rows(engine)[1]);
        Assert.StartsWith("France:", Rows(engine)[2]);
    }

    [Fact]
    public async Task ValueSort_OrdersTheMembersByTheirValueInTheColumn()
    {
        var options = Report();
        // HeaderText "2023" picks the 2023 column, so ascending order puts Germany (50) before
        // France (100).
        options.ValueSortSettings = new ValueSortSettings { HeaderText = "2023", HeaderDelimiter = ".", SortOrder = Sorting.Ascending };
        // Built directly rather than through Render; value sorting is switched on through the
        // CustomProperties passed to RenderEngine.
        var engine = new PivotEngine<Sale> { Data = Sales() };

        await engine.RenderEngine(options, new CustomProperties { EnableValueSorting = true });

        Assert.Equal(new[] { "Germany: 50, 5, 55", "France: 100, 50, 150" }, Rows(engine).Skip(1).Take(2));
    }

    [Fact]
    public async Task ValueSort_WithVirtualization_OrdersTheDrilledChildrenByTheirValue()
    {
        var options = Report();
        options.ValueSortSettings = new ValueSortSettings { HeaderText = "2023", HeaderDelimiter = ".", SortOrder = Sorting.Ascending };
        // Virtualization is switched on next to value sorting, and the drill below passes true
        // where the plain drill test passes false.
        var engine = await Render(options, null, new CustomProperties { EnableValueSorting = true, EnableVirtualization = true });

        options.DrilledMembers.Add(new DrillOptions { Name = "Country", Items = new List<string> { "Country.Germany" } });
        await engine.OnDrill(new DrilledItem { FieldName = "Country", Axis = "row", MemberName = "Germany", Action = "down" }, options, true);

        // Germany's 2023 cars, 20, before its 2023 bikes, 30.
        Assert.Equal(new[] { "Germany: 50, 5, 55", "Car: 20, 5, 25", "Bike: 30, , 30" }, Rows(engine).Skip(1).Take(3));
    }

    [Fact]
    public async Task Filter_IncludeKeepsOnlyTheListedMembersInTheTotals()
    {
        var options = Report();
        var engine = await Render(options);

        var filter = new Filter { Name = "Country", Type = FilterType.Include, Items = new[] { "France" } };
        // The include filter is passed both on its own and as the full filter list. Grand Total
        // then equals France's row, so totals are recomputed from the kept members only.
        await engine.OnFilter(filter, new List<Filter> { filter });

        Assert.Equal(new[] { ": 2023, 2024, Grand Total", "France: 100, 50, 150", "Grand Total: 100, 50, 150" }, Rows(engine));
    }

    [Theory]
    [InlineData(Operators.BeginWith, "Germany: 50, 5, 55", "Grand Total: 50, 5, 55")]
    [InlineData(Operators.DoesNotBeginWith, "France: 100, 50, 150", "Grand Total: 100, 50, 150")]
    public async Task LabelFilter_KeepsOrDropsTheMembersWhoseCaptionMatches(Operators condition, string memberRow, string totalRow)
    {
        var options = Report();
        options.AllowLabelFilter = true;
        // Value1 "ger" is lower case yet matches "Germany", so the caption comparison ignores
        // case.
        options.FilterSettings.Add(new Filter { Name = "Country", Type = FilterType.Label, Condition = condition, Value1 = "ger" });

        var engine = await Render(options);

        Assert.Equal(new[] { ": 2023, 2024, Grand Total", memberRow, totalRow }, Rows(engine));
    }

    [Fact]
    public async Task ValueFilter_KeepsTheMembersWhoseTotalMatches()
    {
        var options = Report();
        options.AllowValueFilter = true;
        // Measure names the value field to compare. France's total of 150 exceeds 100 and
        // Germany's 55 does not, so Grand Total shrinks to France's figures.
        options.FilterSettings.Add(new Filter { Name = "Country", Type = FilterType.Value, Measure = "Amount", Condition = Operators.GreaterThan, Value1 = "100" });

        var engine = await Render(options);

        Assert.Equal(new[] { ": 2023, 2024, Grand Total", "France: 100, 50, 150", "Grand Total: 100, 50, 150" }, Rows(engine));
    }

    [Fact]
    public async Task ValueFilter_WithGrandTotalsAtTheTop_KeepsEachMemberWithItsOwnChildren()
    {
        var options = Report();
        options.AllowValueFilter = true;
        options.ExpandAll = true;
        // With totals at the top, the Grand Total row comes first and the Grand Total column comes
        // before 2023 and 2024, giving "205, 150, 55". ExpandAll keeps the products under each
        // country.
        options.GrandTotalsPosition = GrandTotalsPosition.Top;
        options.FilterSettings.Add(new Filter { Name = "Country", Type = FilterType.Value, Measure = "Amount", Condition = Operators.GreaterThan, Value1 = "10" });

        var engine = await Render(options);

        // Germany's total 55 passes, though its last column, 2024, holds only 5.
        Assert.Equal(new[]
        {
            "Grand Total: 205, 150, 55", "France: 150, 100, 50", "Bike: 100, 100, ", "Car: 50, , 50",
            "Germany: 55, 50, 5", "Bike: 30, 30, ", "Car: 25, 20, 5",
        }, Rows(engine).Skip(1));
    }

    [Fact]
    public async Task ConditionalFormat_WithALabelAndNoMeasure_StylesOnlyTheLabelledCells()
    {
        var options = Report();
        // With no measure set, the rule matches by Label alone. GreaterThan 0 admits every
        // positive Germany cell.
        options.ConditionalFormatSettings.Add(new ConditionalFormatSettings { Label = "Germany", Conditions = Condition.GreaterThan, Value1 = 0, Style = new Style { BackgroundColor = "#ffff00" } });
        var engine = await Render(options);

        // Styling is a separate step after rendering, and it writes CssClass onto the matching
        // cells of PivotValues.
        await engine.ApplyFormatting();

        // France's 100 and 50 stay plain; Germany's 50 and 5 take the rule's style.
        Assert.Equal(new[] { null, null, "format0", "format0" }, new[] { engine.PivotValues[1][1], engine.PivotValues[1][2], engine.PivotValues[2][1], engine.PivotValues[2][2] }.Select(cell => cell.CssClass));
    }

    [Fact]
    public async Task ExportToExcel_WritesTheMatrixIntoAnXlsxWorkbook()
    {
        var engine = await Render(Report());
        var properties = ExportProperties(engine);

        // The third argument is passed as null. FileName in ExcelExportProperties becomes the
        // download name of the result.
        var result = (FileStreamResult)new ExcelExport().ExportToExcel("Excel", properties, null, new ExcelExportProperties { FileName = "sales.xlsx" });

        Assert.Equal("sales.xlsx", result.FileDownloadName);
        using var book = new XLWorkbook(result.FileStream);
        var sheet = book.Worksheet(1);
        // The sheet mirrors the matrix cell for cell: row 1 holds the column headers and column 1
        // the member names, so cell (4, 4) is the Grand Total row and column, 205.
        Assert.Equal("2023", sheet.Cell(1, 2).GetFormattedString());
        Assert.Equal("France", sheet.Cell(2, 1).GetString());
        Assert.Equal(205, sheet.Cell(4, 4).GetDouble());
    }

    [Fact]
    public async Task ExportAsPivot_WritesTheDataSheetAndAPivotTable()
    {
        var options = Report();
        // A second value field, Units with Max, makes two values, which is why the pivot's column
        // labels end with ClosedXML's values sentinel after Year.
        options.Values.Add(new FieldOptions { Name = "Units", Type = SummaryTypes.Max });
        var engine = await Render(options);
        // Only the data, field list and locale come from the engine; the layout is taken from
        // DataSourceSettings in the FetchData request, with empty GridSettings.
        var properties = new EngineProperties { Data = engine.Data, FieldList = engine.FieldList, Locale = engine.Locale };
        var request = new FetchData { DataSourceSettings = options, InternalProperties = new CustomProperties { GridSettings = new GridSettings() } };

        var result = (FileStreamResult)new PivotExportEngine<Sale>().ExportAsPivot(ExportType.Excel, properties, request);

        using var book = new XLWorkbook(result.FileStream);
        Assert.Equal(new[] { "PivotTable", "PivotData" }, book.Worksheets.Select(sheet => sheet.Name));
        var pivot = book.Worksheet("PivotTable").PivotTables.Single();
        Assert.Equal(new[] { "Country", "Product" }, pivot.RowLabels.Select(field => field.SourceName));
        Assert.Equal(new[] { "Year", XLConstants.PivotTable.ValuesSentinalLabel }, pivot.ColumnLabels.Select(field => field.SourceName));
        Assert.Equal(new[] { XLPivotSummary.Sum, XLPivotSummary.Maximum }, pivot.Values.Select(value => value.SummaryFormula));
        // Row 1 of PivotData holds headers and row 2 the first sale; column 4 matches Amount,
        // Sale's fourth property, which is 100.
        Assert.Equal(100, book.Worksheet("PivotData").Cell(2, 4).GetDouble());
    }

    [Fact]
    public async Task DifferenceFrom_WorksOnANumericInnermostColumnField()
    {
        // The base item 2023 is the first year, so the 2023 column and the Grand Total column stay
        // empty and only 2024 carries a difference.
        var engine = await Render(YearReport(SummaryTypes.DifferenceFrom), YearSales());

        // 2024 less 2023: France 390 - 650, Germany 810 - 520, Italy 620 - 300, Spain 520 - 540, all 2340 - 2010.
        Assert.Equal(new[] { "France: , -260, ", "Germany: , 290, ", "Italy: , 320, ", "Spain: , -20, ", "Grand Total: , 330, " }, Rows(engine).Skip(1));
    }

    [Fact]
    public async Task DifferenceFrom_ComparesEachChildWithTheSameChildOfTheBaseItem()
    {
        var options = new DataOptions
        {
            Rows = { new FieldOptions { Name = "Year" }, new FieldOptions { Name = "Product" } },
            Columns = { new FieldOptions { Name = "Country" } },
            Values = { new FieldOptions { Name = "Amount", Type = SummaryTypes.DifferenceFrom, BaseField = "Year", BaseItem = "2023" } },
            ExpandAll = true,
        };

        // Year is on rows with Product below it and Country on columns. Skip(4) passes the header,
        // 2023 and its Bike and Car rows. The totals work out as 55 - 150 = -95 for 2024 and 55 -
        // 20 = 35 for its cars.
        var engine = await Render(options);

        // 2024 less 2023: France 50 - 100, Germany 5 - 50; their cars 50 - 0 and 5 - 20.
        Assert.Equal(new[] { "2024: -50, -45, -95", "Car: 50, -15, 35" }, Rows(engine).Skip(4).Take(2));
    }

    [Fact]
    public async Task RunningTotals_WithValuesOnRowsAndTwoValueFields_RunAcrossTheYears()
    {
        var options = YearReport(SummaryTypes.RunningTotals);
        options.Values.Add(new FieldOptions { Name = "Units" });
        // Units is a plain Sum beside the running Amount. Putting values on the row axis gives
        // each country a caption row with empty cells, then one row per value field.
        options.ValueAxis = "row";

        var engine = await Render(options, YearSales());

        // France 650 then 650 + 390; its Units stay 9 and 7; all 2010 then 2010 + 2340.
        Assert.Equal(new[] { "France: , , ", "Amount: 650, 1040, 1040", "Units: 9, 7, 16" }, Rows(engine).Skip(1).Take(3));
        // [^2] is the second-to-last row, the Grand Total's Amount; the last row is its Units.
        Assert.Equal("Amount: 2010, 4350, 4350", Rows(engine)[^2]);
    }

    [Fact]
    public async Task BottomSubTotals_FollowEachParentsChildrenOnce()
    {
        var options = YearReport(SummaryTypes.Sum);
        options.Rows.Add(new FieldOptions { Name = "Product" });
        options.ExpandAll = true;
        // Each country has three products in YearSales, so 4 countries x (caption + 3 products +
        // total) = 20 rows, plus the header and Grand Total, gives 22. A repeated subtotal row
        // would change that count.
        options.SubTotalsPosition = SubTotalsPosition.Bottom;

        var rows = Rows(await Render(options, YearSales()));

        Assert.Equal(new[] { "France: , , ", "Bike: 100, 110, 210", "Car: 250, , 250", "Van: 300, 280, 580", "France Total: 650, 390, 1040", "Germany: , , " }, rows.Skip(1).Take(6));
        Assert.Equal(22, rows.Count);
    }

    [Fact]
    public async Task DateGrouping_WithoutLocaleStrings_GivesYearsAndQuarters()
    {
        var options = new DataOptions
        {
            Rows = { new FieldOptions { Name = "Date" } },
            Values = { new FieldOptions { Name = "Amount" } },
            GroupSettings = { new GroupSettings { Name = "Date", Type = GroupType.Date, GroupInterval = new List<DateGroup> { DateGroup.Years, DateGroup.Quarters } } },
            ExpandAll = true,
        };

        // Each date falls in its calendar quarter: Quarter 1 of 2023 is Jan 15 100, Feb 11 120 and
        // Mar 22 330, which add to 550. No Locale is passed, so captions read "Quarter 1".
        var engine = await Render(options, YearSales());

        Assert.Equal(new[]
        {
            "2023: 2010", "Quarter 1: 550", "Quarter 2: 340", "Quarter 3: 660", "Quarter 4: 460",
            "2024: 2340", "Quarter 1: 880", "Quarter 2: 440", "Quarter 3: 430", "Quarter 4: 590", "Grand Total: 4350",
        }, Rows(engine).Skip(1));
    }

    [Fact]
    public async Task DateGrouping_WithAnExcludedFieldTheDataLacks_ExcludesTheOthersAndGroups()
    {
        var options = new DataOptions
        {
            Rows = { new FieldOptions { Name = "Date" } },
            Values = { new FieldOptions { Name = "Amount" } },
            GroupSettings = { new GroupSettings { Name = "Date", Type = GroupType.Date, GroupInterval = new List<DateGroup> { DateGroup.Years } } },
            ExcludeFields = new[] { "Units", "Region" },
        };

        // "Region" is not a property of Sale; the render still excludes Units and groups Date by
        // year.
        var engine = await Render(options, YearSales());

        Assert.Equal(new[] { "2023: 2010", "2024: 2340", "Grand Total: 4350" }, Rows(engine).Skip(1));
        Assert.DoesNotContain("Units", engine.FieldList.Keys);
    }

    [Fact]
    public async Task QuarterYearGrouping_NamesEachQuarterWithItsYear()
    {
        var options = new DataOptions
        {
            Rows = { new FieldOptions { Name = "Date" } },
            Values = { new FieldOptions { Name = "Amount" } },
            GroupSettings = { new GroupSettings { Name = "Date", Type = GroupType.Date, GroupInterval = new List<DateGroup> { DateGroup.QuarterYear } } },
        };

        // Locale is a JSON string of captions, and "Qtr" and "of" produce names like "Qtr1 of
        // 2023".
        var engine = await Render(options, YearSales(), new CustomProperties { Locale = "{\"QuarterYear\":\"Quarter and year\",\"Quarters\":\"Qtr\",\"Of\":\"of\"}" });

        // Jan 15, Feb 11 and Mar 22 2023: 100 + 120 + 330; Jan 27, Feb 19 and Mar 30 2024: 350 + 110 + 420.
        Assert.Contains("Qtr1 of 2023: 550", Rows(engine));
        Assert.Contains("Qtr1 of 2024: 880", Rows(engine));
        // Ten rows: the header, eight quarter-year rows and Grand Total.
        Assert.Equal(10, Rows(engine).Count);
    }

    [Fact]
    public async Task NumberGrouping_CountsEachRowOnceInRangesFromStartingAt()
    {
        var options = new DataOptions
        {
            Rows = { new FieldOptions { Name = "Amount" } },
            Values = { new FieldOptions { Name = "Units" } },
            GroupSettings = { new GroupSettings { Name = "Amount", Type = GroupType.Number, RangeInterval = 100, StartingAt = "0" } },
        };

        // RangeInterval 100 from StartingAt 0 gives 0-99, 100-199 and so on, and the last range
        // ends at the largest amount, 420, not 499. Units per range, for example: 60, 80 and 90
        // carry 2 + 2 + 3 = 7. All ranges add to 62.
        var engine = await Render(options, YearSales());

        // Units of the amounts 60, 80, 90 | 100 ... 170 | 210 ... 280 | 300 ... 350 | 400, 420.
        Assert.Equal(new[] { "0-99: 7", "100-199: 23", "200-299: 11", "300-399: 13", "400-420: 8", "Grand Total: 62" }, Rows(engine).Skip(1));
    }

    [Fact]
    public async Task ExportToExcel_WritesTheCalculatedPercentageAsAPercentage()
    {
        // Each year's cell is that year's share of the country's row total across both years.
        var engine = await Render(YearReport(SummaryTypes.PercentageOfParentColumnTotal), YearSales());

        using var book = Export(engine);

        // France 2023: 650 of its 1040, shown in the grid as 62.50 %.
        Assert.Equal(0.625, book.Worksheet(1).Cell(2, 2).GetDouble());
        // The cell stores the fraction and carries a percent number format, so Excel shows the
        // same two decimals as the grid.
        Assert.Equal("62.50%", book.Worksheet(1).Cell(2, 2).GetFormattedString());
    }

    [Fact]
    public async Task CurrencyFormat_UsesTheFormatSettingsCurrency()
    {
        var options = YearReport(SummaryTypes.Sum);
        // C2 with Currency EUR puts the euro sign into the grid text and a quoted euro literal
        // into the exported number format.
        options.FormatSettings.Add(new FormatSettings { Name = "Amount", Format = "C2", Currency = "EUR" });

        var engine = await Render(options, YearSales());

        Assert.Equal("France: €650.00, €390.00, €1,040.00", Rows(engine)[1]);
        using var book = Export(engine);
        Assert.Equal("\"€\"#,##0.00", book.Worksheet(1).Cell(2, 2).Style.NumberFormat.Format);
    }
}

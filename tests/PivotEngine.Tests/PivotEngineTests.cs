using System.Globalization;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;
using Syncfusion.Pivot.Engine;
using Xunit;

namespace PivotEngine.Tests;

public class Sale
{
    public string Country { get; set; }

    public string Product { get; set; }

    public int Year { get; set; }

    public double Amount { get; set; }

    public int Units { get; set; }
}

/// <summary>
/// Drives the pivot engine as its component does: render a report, then drill, sort, filter and
/// export. Rows Country (Product below it), columns Year, values Amount.
/// </summary>
public class PivotEngineTests
{
    private static List<Sale> Sales() => new List<Sale>
    {
        new Sale { Country = "France", Product = "Bike", Year = 2023, Amount = 100, Units = 4 },
        new Sale { Country = "France", Product = "Car", Year = 2024, Amount = 50, Units = 1 },
        new Sale { Country = "Germany", Product = "Bike", Year = 2023, Amount = 30, Units = 3 },
        new Sale { Country = "Germany", Product = "Car", Year = 2023, Amount = 20, Units = 2 },
        new Sale { Country = "Germany", Product = "Car", Year = 2024, Amount = 5, Units = 1 },
    };

    private static DataOptions Report(SummaryTypes type = SummaryTypes.Sum) => new DataOptions
    {
        Rows = { new FieldOptions { Name = "Country" }, new FieldOptions { Name = "Product" } },
        Columns = { new FieldOptions { Name = "Year" } },
        Values = { new FieldOptions { Name = "Amount", Type = type } },
    };

    private static async Task<PivotEngine<Sale>> Render(DataOptions options)
    {
        var engine = new PivotEngine<Sale> { Data = Sales() };
        await engine.RenderEngine(options);
        return engine;
    }

    /// <summary>Each matrix row as "header: cell, cell, ...", the cells' formatted texts.</summary>
    private static List<string> Rows(PivotEngine<Sale> engine)
    {
        var rows = new List<string>();
        for (int i = 0; i < engine.PivotValues.Count(); i++)
        {
            var row = engine.PivotValues[i];
            var cells = Enumerable.Range(1, row.Count() - 1).Select(j => row[j]?.FormattedText);
            rows.Add((row[0]?.FormattedText ?? string.Empty) + ": " + string.Join(", ", cells));
        }
        return rows;
    }

    [Fact]
    public async Task Render_GivesMemberSumsAndGrandTotals()
    {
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
        options.Rows.RemoveAt(1);
        options.Values[0] = new FieldOptions { Name = "PerUnit" };
        options.CalculatedFieldSettings.Add(new CalculatedFieldSettings { Name = "PerUnit", Formula = "\"Sum(Amount)\"/\"Sum(Units)\"" });
        options.FormatSettings.Add(new FormatSettings { Name = "PerUnit", Format = "N2" });

        var engine = await Render(options);

        // Amount over Units: France 100/4, 50/1, 150/5; Germany 50/5, 5/1, 55/6; all 150/9, 55/2, 205/11.
        Assert.Equal(new[] { "France: 25.00, 50.00, 30.00", "Germany: 10.00, 5.00, 9.17", "Grand Total: 16.67, 27.50, 18.64" }, Rows(engine).Skip(1));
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

        var grandTotal = engine.PivotValues[engine.PivotValues.Count() - 1];
        Assert.Equal(expected, grandTotal[grandTotal.Count() - 1].Value);
    }

    [Fact]
    public async Task Drill_ShowsTheMemberChildrenWithTheirSubTotal()
    {
        var options = Report();
        var engine = await Render(options);

        options.DrilledMembers.Add(new DrillOptions { Name = "Country", Items = new List<string> { "Country.Germany" } });
        await engine.OnDrill(new DrilledItem { FieldName = "Country", Axis = "row", MemberName = "Germany", Action = "down" }, options, false);

        Assert.Equal(new[] { "Germany: 50, 5, 55", "Bike: 30, , 30", "Car: 20, 5, 25" }, Rows(engine).Skip(2).Take(3));
    }

    [Fact]
    public async Task Sort_DescendingPutsTheLastMemberFirst()
    {
        var options = Report();
        var engine = await Render(options);

        options.SortSettings = new List<Sort> { new Sort { Name = "Country", Order = Sorting.Descending } };
        engine.OnSort(options.SortSettings[0], options);

        Assert.StartsWith("Germany:", Rows(engine)[1]);
        Assert.StartsWith("France:", Rows(engine)[2]);
    }

    [Fact]
    public async Task ValueSort_OrdersTheMembersByTheirValueInTheColumn()
    {
        var options = Report();
        options.ValueSortSettings = new ValueSortSettings { HeaderText = "2023", HeaderDelimiter = ".", SortOrder = Sorting.Ascending };
        var engine = new PivotEngine<Sale> { Data = Sales() };

        await engine.RenderEngine(options, new CustomProperties { EnableValueSorting = true });

        Assert.Equal(new[] { "Germany: 50, 5, 55", "France: 100, 50, 150" }, Rows(engine).Skip(1).Take(2));
    }

    [Fact]
    public async Task Filter_IncludeKeepsOnlyTheListedMembersInTheTotals()
    {
        var options = Report();
        var engine = await Render(options);

        var filter = new Filter { Name = "Country", Type = FilterType.Include, Items = new[] { "France" } };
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
        options.FilterSettings.Add(new Filter { Name = "Country", Type = FilterType.Label, Condition = condition, Value1 = "ger" });

        var engine = await Render(options);

        Assert.Equal(new[] { ": 2023, 2024, Grand Total", memberRow, totalRow }, Rows(engine));
    }

    [Fact]
    public async Task ValueFilter_KeepsTheMembersWhoseTotalMatches()
    {
        var options = Report();
        options.AllowValueFilter = true;
        options.FilterSettings.Add(new Filter { Name = "Country", Type = FilterType.Value, Measure = "Amount", Condition = Operators.GreaterThan, Value1 = "100" });

        var engine = await Render(options);

        Assert.Equal(new[] { ": 2023, 2024, Grand Total", "France: 100, 50, 150", "Grand Total: 100, 50, 150" }, Rows(engine));
    }

    [Fact]
    public async Task ExportToExcel_WritesTheMatrixIntoAnXlsxWorkbook()
    {
        var engine = await Render(Report());
        int valueColumns = engine.PivotValues[0].Count() - 1;
        var properties = new EngineProperties
        {
            Data = engine.Data,
            FieldList = engine.FieldList,
            FormatFields = engine.FormatFields,
            Locale = engine.Locale,
            PivotValues = engine.PivotValues,
            PivotCount = new PivotCount { ColumnCount = valueColumns, ColumnHeadersCount = valueColumns },
        };

        var result = (FileStreamResult)new ExcelExport().ExportToExcel("Excel", properties, null, new ExcelExportProperties { FileName = "sales.xlsx" });

        Assert.Equal("sales.xlsx", result.FileDownloadName);
        using var book = new XLWorkbook(result.FileStream);
        var sheet = book.Worksheet(1);
        Assert.Equal("2023", sheet.Cell(1, 2).GetFormattedString());
        Assert.Equal("France", sheet.Cell(2, 1).GetString());
        Assert.Equal(205, sheet.Cell(4, 4).GetDouble());
    }

    [Fact]
    public async Task ExportAsPivot_WritesTheDataSheetAndAPivotTable()
    {
        var options = Report();
        options.Values.Add(new FieldOptions { Name = "Units", Type = SummaryTypes.Max });
        var engine = await Render(options);
        var properties = new EngineProperties { Data = engine.Data, FieldList = engine.FieldList, Locale = engine.Locale };
        var request = new FetchData { DataSourceSettings = options, InternalProperties = new CustomProperties { GridSettings = new GridSettings() } };

        var result = (FileStreamResult)new PivotExportEngine<Sale>().ExportAsPivot(ExportType.Excel, properties, request);

        using var book = new XLWorkbook(result.FileStream);
        Assert.Equal(new[] { "PivotTable", "PivotData" }, book.Worksheets.Select(sheet => sheet.Name));
        var pivot = book.Worksheet("PivotTable").PivotTables.Single();
        Assert.Equal(new[] { "Country", "Product" }, pivot.RowLabels.Select(field => field.SourceName));
        Assert.Equal(new[] { "Year", XLConstants.PivotTable.ValuesSentinalLabel }, pivot.ColumnLabels.Select(field => field.SourceName));
        Assert.Equal(new[] { XLPivotSummary.Sum, XLPivotSummary.Maximum }, pivot.Values.Select(value => value.SummaryFormula));
        Assert.Equal(100, book.Worksheet("PivotData").Cell(2, 4).GetDouble());
    }
}

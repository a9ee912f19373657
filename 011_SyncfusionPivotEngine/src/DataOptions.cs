using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the DataOptions.
    /// </summary>
    public class DataOptions
    {
        /// <summary>
        /// Gets or sets the AllowLabelFilter.
        /// </summary>
        [JsonPropertyName("allowLabelFilter")] 
        public bool AllowLabelFilter { get; set; }

        /// <summary>
        /// Gets or sets the AllowMemberFilter.
        /// </summary>
        [JsonPropertyName("allowMemberFilter")] 
        public bool AllowMemberFilter { get; set; }

        /// <summary>
        /// Gets or sets the AllowValueFilter.
        /// </summary>
        [JsonPropertyName("allowValueFilter")] 
        public bool AllowValueFilter { get; set; }

        /// <summary>
        /// Gets or sets the AlwaysShowValueHeader.
        /// </summary>
        [JsonPropertyName("alwaysShowValueHeader")] 
        public bool AlwaysShowValueHeader { get; set; }

        /// <summary>
        /// Gets or sets the authentication.
        /// </summary>
        [JsonPropertyName("authentication")] 
        public AuthenticationInfo Authentication { get; set; }

        /// <summary>
        /// Gets or sets the Catalog.
        /// </summary>
        [JsonPropertyName("catalog")] 
        public string Catalog { get; set; }

        /// <summary>
        /// Gets or sets the Cube.
        /// </summary>
        [JsonPropertyName("cube")] 
        public string Cube { get; set; }

        /// <summary>
        /// Gets or sets the CalculatedFieldSettings.
        /// </summary>
        [JsonPropertyName("calculatedFieldSettings")] 
        public List<CalculatedFieldSettings> CalculatedFieldSettings { get; set; } = new List<CalculatedFieldSettings>();
        
        /// <summary>
        /// Gets or sets the Columns.
        /// </summary>
        [JsonPropertyName("columns")] 
        public List<FieldOptions> Columns { get; set; } = new List<FieldOptions>();
        
        /// <summary>
        /// Gets or sets the ConditionalFormatSettings.
        /// </summary>
        [JsonPropertyName("conditionalFormatSettings")] 
        public List<ConditionalFormatSettings> ConditionalFormatSettings { get; set; } = new List<ConditionalFormatSettings>();
        
        /// <summary>
        /// Gets or sets the Rows.
        /// </summary>
        [JsonPropertyName("rows")] 
        public List<FieldOptions> Rows { get; set; } = new List<FieldOptions>();
        
        /// <summary>
        /// Gets or sets the Values.
        /// </summary>
        [JsonPropertyName("values")] 
        public List<FieldOptions> Values { get; set; } = new List<FieldOptions>();

        /// <summary>
        /// Gets or sets the Filters.
        /// </summary>
        [JsonPropertyName("filters")] 
        public List<FieldOptions> Filters { get; set; } = new List<FieldOptions>();

        /// <summary>
        /// Gets or sets the dataSource.
        /// </summary>
        [JsonPropertyName("dataSource")] 
        [JsonIgnore]
        public object DataSource { get; set; }

        /// <summary>
        /// Gets or sets the EmptyCellsTextContent.
        /// </summary>
        [JsonPropertyName("emptyCellsTextContent")] 
        public string EmptyCellsTextContent { get; set; }

        /// <summary>
        /// Gets or sets the enableSorting.
        /// </summary>
        [JsonPropertyName("enableSorting")] 
        public bool EnableSorting { get; set; } = true;

        /// <summary>
        /// Gets or sets the ExcludeFields.
        /// </summary>
        [JsonPropertyName("excludeFields")] 
        public string[] ExcludeFields { get; set; }
        
        /// <summary>
        /// Gets or sets the ExpandAll.
        /// </summary>
        [JsonPropertyName("expandAll")] 
        public bool ExpandAll { get; set; }

        /// <summary>
        /// Gets or sets the FieldMapping.
        /// </summary>
        [JsonPropertyName("fieldMapping")] 
        public List<FieldOptions> FieldMapping { get; set; } = new List<FieldOptions>();

        /// <summary>
        /// Gets or sets the filterSettings.
        /// </summary>
        [JsonPropertyName("filterSettings")] 
        public List<Filter> FilterSettings { get; set; } = new List<Filter>();

        /// <summary>
        /// Gets or sets the formatSettings.
        /// </summary>
        [JsonPropertyName("formatSettings")] 
        public List<FormatSettings> FormatSettings { get; set; } = new List<FormatSettings>();

        /// <summary>
        /// Gets or sets the GrandTotalsPosition.
        /// </summary>
        [JsonPropertyName("grandTotalsPosition")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public GrandTotalsPosition GrandTotalsPosition { get; set; }

        /// <summary>
        /// Gets or sets the groupSettings.
        /// </summary>
        [JsonPropertyName("groupSettings")] 
        public List<GroupSettings> GroupSettings { get; set; } = new List<GroupSettings>();
        
        /// <summary>
        /// Gets or sets the drilledMembers.
        /// </summary>
        [JsonPropertyName("drilledMembers")] 
        public List<DrillOptions> DrilledMembers { get; set; } = new List<DrillOptions>();

        /// <summary>
        /// Gets or sets the LocaleIdentifier.
        /// </summary>
        [JsonPropertyName("localeIdentifier")] 
        public double LocaleIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the ProviderType.
        /// </summary>
        [JsonPropertyName("providerType")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ProviderType ProviderType { get; set; }

        /// <summary>
        /// Gets or sets the ShowAggregationOnValueField
        /// </summary>
        [JsonPropertyName("showAggregationOnValueField")] 
        public bool ShowAggregationOnValueField { get; set; }

        /// <summary>
        /// Gets or sets the ShowColumnGrandTotals.
        /// </summary>
        [JsonPropertyName("showColumnGrandTotals")]
        public bool ShowColumnGrandTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowColumnSubTotals.
        /// </summary>
        [JsonPropertyName("showColumnSubTotals")] 
        public bool ShowColumnSubTotals { get; set; } = true;
        
        /// <summary>
        /// Gets or sets the ShowGrandTotals.
        /// </summary>
        [JsonPropertyName("showGrandTotals")] 
        public bool ShowGrandTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowHeaderWhenEmpty.
        /// </summary>
        [JsonPropertyName("showHeaderWhenEmpty")] 
        public bool ShowHeaderWhenEmpty { get; set; }

        /// <summary>
        /// Gets or sets the ShowRowGrandTotals.
        /// </summary>
        [JsonPropertyName("showRowGrandTotals")] 
        public bool ShowRowGrandTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowRowSubTotals.
        /// </summary>
        [JsonPropertyName("showRowSubTotals")] 
        public bool ShowRowSubTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowSubTotals.
        /// </summary>
        [JsonPropertyName("showSubTotals")] 
        public bool ShowSubTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the sortSettings.
        /// </summary>
        [JsonPropertyName("sortSettings")] 
        public List<Sort> SortSettings { get; set; } = new List<Sort>();
        
        /// <summary>
        /// Gets or sets the SubTotalsPosition.
        /// </summary>
        [JsonPropertyName("subTotalsPosition")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SubTotalsPosition SubTotalsPosition { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonPropertyName("type")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public DataSourceType Type { get; set; }

        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        [JsonPropertyName("url")] 
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the valueAxis.
        /// </summary>
        [JsonPropertyName("valueAxis")] 
        public string ValueAxis { get; set; } = "column";

        /// <summary>
        /// Gets or sets the valueSortSettings.
        /// </summary>
        [JsonPropertyName("valueSortSettings")] 
        public ValueSortSettings ValueSortSettings { get; set; }
        
        /// <summary>
        /// Gets or sets the enableServerSideAggregation.
        /// </summary>
        [JsonPropertyName("enableServerSideAggregation")]
        public bool EnableServerSideAggregation { get; set; }
    }
}

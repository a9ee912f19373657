using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// A class that represents the AxisSet.
    /// </summary>
    public class AxisSet
    {
        /// <summary>
        /// Gets or sets the ActualText.
        /// </summary>
        [JsonPropertyName("actualText")] 
        public object ActualText { get; set; }

        /// <summary>
        /// Gets or sets the ActualValue.
        /// </summary>
        [JsonPropertyName("actualValue")] 
        public double ActualValue { get; set; }

        /// <summary>
        /// Gets or sets the Axis.
        /// </summary>
        [JsonPropertyName("axis")] 
        public string Axis { get; set; }

        /// <summary>
        /// Gets or sets the ColIndex.
        /// </summary>
        [JsonPropertyName("colIndex")] 
        public int ColIndex { get; set; }

        /// <summary>
        /// Gets or sets the ColOrdinal. 
        /// </summary>
        [JsonPropertyName("colOrdinal")] 
        public int ColOrdinal { get; set; }

        /// <summary>
        /// Gets or sets the ColSpan.
        /// </summary>
        [JsonPropertyName("colSpan")] 
        public int ColSpan { get; set; }

        /// <summary>
        /// Gets or sets the ColumnHeaders.
        /// </summary>
        [JsonPropertyName("columnHeaders")] 
        public object ColumnHeaders { get; set; }

        /// <summary>
        /// Gets or sets the CssClass.
        /// </summary>
        [JsonPropertyName("cssClass")] 
        public string CssClass { get; set; }

        /// <summary>
        /// Gets or sets the DateText.
        /// </summary>
        [JsonPropertyName("dateText")] 
        public string DateText { get; set; }

        /// <summary>
        /// Gets or sets the enableHyperlink.
        /// </summary>
        [JsonPropertyName("enableHyperlink")] 
        public bool EnableHyperlink { get; set; }

        /// <summary>
        /// Gets or sets the FormattedText.
        /// </summary>
        [JsonPropertyName("formattedText")] 
        public string FormattedText { get; set; }

        /// <summary>
        /// Gets or sets the HasChild.
        /// </summary>
        [JsonPropertyName("hasChild")] 
        public bool HasChild { get; set; }
        
        /// <summary>
        /// Gets or sets the Hierarchy.
        /// </summary>
        [JsonPropertyName("hierarchy")] 
        public string Hierarchy { get; set; }

        /// <summary>
        /// Gets or sets the Index.
        /// </summary>
        [JsonIgnore]
        public List<int> Index { get; set; }

        /// <summary>
        /// Gets or sets the Index_Object.
        /// </summary>
        [JsonIgnore]
        public SortedList<int, int> IndexObject { get; set; }

        /// <summary>
        /// Gets or sets the IsDrilled.
        /// </summary>
        [JsonPropertyName("isDrilled")] 
        public bool IsDrilled { get; set; }

        /// <summary>
        /// Gets or sets the IsGrandSum.
        /// </summary>
        [JsonPropertyName("isGrandSum")] 
        public bool IsGrandSum { get; set; }

        /// <summary>
        /// Gets or sets the IsLevelFiltered
        /// </summary>
        [JsonPropertyName("isLevelFiltered")] 
        public bool IsLevelFiltered { get; set; }

        /// <summary>
        /// Gets or sets the IsNamedSet.
        /// </summary>
        [JsonPropertyName("isNamedSet")] 
        public bool IsNamedSet { get; set; }

        /// <summary>
        /// Gets or sets the IsSum.
        /// </summary>
        [JsonPropertyName("isSum")] 
        public bool IsSum { get; set; }

        /// <summary>
        /// Gets or sets the Level.
        /// </summary>
        [JsonPropertyName("level")] 
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets the LevelUniqueName.
        /// </summary>
        [JsonPropertyName("levelUniqueName")] 
        public string LevelUniqueName { get; set; }

        /// <summary>
        /// Gets or sets the MemberType.
        /// </summary>
        [JsonPropertyName("memberType")] 
        public int MemberType { get; set; }

        /// <summary>
        /// Gets or sets the Members.
        /// </summary>
        [JsonPropertyName("members")] 
        public List<AxisSet> Members { get; set; }

        /// <summary>
        /// Gets or sets the Ordinal.
        /// </summary>
        [JsonPropertyName("ordinal")] 
        public int Ordinal { get; set; }

        /// <summary>
        /// Gets or sets the ParentUniqueName.
        /// </summary>
        [JsonPropertyName("parentUniqueName")] 
        public string ParentUniqueName { get; set; }

        /// <summary>
        /// Gets or sets the RowHeaders.
        /// </summary>
        [JsonPropertyName("rowHeaders")] 
        public object RowHeaders { get; set; }

        /// <summary>
        /// Gets or sets the RowIndex.
        /// </summary>
        [JsonPropertyName("rowIndex")] 
        public int RowIndex { get; set; }

        /// <summary>
        /// Gets or sets the RowOrdinal.
        /// </summary>
        [JsonPropertyName("rowOrdinal")] 
        public int RowOrdinal { get; set; }
        
        /// <summary>
        /// Gets or sets the ShowSubTotals.
        /// </summary>
        [JsonPropertyName("showSubTotals")] 
        public bool ShowSubTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the RowSpan.
        /// </summary>
        [JsonPropertyName("rowSpan")] 
        public int RowSpan { get; set; }

        /// <summary>
        /// Gets or sets the Style.
        /// </summary>
        [JsonPropertyName("style")] 
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonPropertyName("type")] 
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        [JsonPropertyName("value")] 
        public double? Value { get; set; }

        /// <summary>
        /// Gets or sets the valueSort.
        /// </summary>
        [JsonPropertyName("valueSort")] 
        public Dictionary<string, object> ValueSort { get; set; }
    }
}

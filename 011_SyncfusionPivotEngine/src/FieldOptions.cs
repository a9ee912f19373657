using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// A class that represents the FieldOptions.
    /// </summary>
    public class FieldOptions
    {
        /// <summary>
        /// Gets or sets the Axis.
        /// </summary>
        [JsonPropertyName("axis")] 
        public string Axis { get; set; }

        /// <summary>
        /// Gets or sets the AllowDragAndDrop.
        /// </summary>
        [JsonPropertyName("allowDragAndDrop")]
        public bool AllowDragAndDrop { get; set; } = true;

        /// <summary>
        /// Gets or sets the BaseField.
        /// </summary>
        [JsonPropertyName("baseField")] 
        public string BaseField { get; set; }

        /// <summary>
        /// Gets or sets the BaseItem.
        /// </summary>
        [JsonPropertyName("baseItem")] 
        public string BaseItem { get; set; }

        /// <summary>
        /// Gets or sets the Caption.
        /// </summary>
        [JsonPropertyName("caption")] 
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the DataType.
        /// </summary>
        [JsonPropertyName("dataType")] 
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets the ExpandAll.
        /// </summary>
        [JsonPropertyName("expandAll")]
        public bool ExpandAll { get; set; }

        /// <summary>
        /// Gets or sets the IsCalculatedField.
        /// </summary>
        [JsonPropertyName("isCalculatedField")] 
        public bool IsCalculatedField { get; set; }

        /// <summary>
        /// Gets or sets the IsNamedSet.
        /// </summary>
        [JsonPropertyName("isNamedSet")] 
        public bool IsNamedSet { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the GroupName.
        /// </summary>
        [JsonPropertyName("groupName")] 
        public string GroupName { get; set; }
        
        /// <summary>
        /// Gets or sets the ShowEditIcon.
        /// </summary>
        [JsonPropertyName("showEditIcon")] 
        public bool ShowEditIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowFilterIcon.
        /// </summary>
        [JsonPropertyName("showFilterIcon")] 
        public bool ShowFilterIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowNoDataItems.
        /// </summary>
        [JsonPropertyName("showNoDataItems")] 
        public bool ShowNoDataItems { get; set; }

        /// <summary>
        /// Gets or sets the ShowRemoveIcon.
        /// </summary>
        [JsonPropertyName("showRemoveIcon")] 
        public bool ShowRemoveIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowSortIcon.
        /// </summary>
        [JsonPropertyName("showSortIcon")] 
        public bool ShowSortIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowSubTotals.
        /// </summary>
        [JsonPropertyName("showSubTotals")] 
        public bool ShowSubTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowValueTypeIcon.
        /// </summary>
        [JsonPropertyName("showValueTypeIcon")] 
        public bool ShowValueTypeIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonPropertyName("type")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SummaryTypes Type { get; set; }
    }
}

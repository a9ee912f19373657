using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// A class that represents the Field.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Gets or sets the ActualFilter.
        /// </summary>
        [JsonPropertyName("actualFilter")] 
        public List<string> ActualFilter { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the AggregateType.
        /// </summary>
        [JsonPropertyName("aggregateType")] 
        public string AggregateType { get; set; }

        /// <summary>
        /// Gets or sets the AllMember.
        /// </summary>
        [JsonPropertyName("allMember")] 
        public string AllMember { get; set; }

        /// <summary>
        /// Gets or sets the AllowDragAndDrop.
        /// </summary>
        [JsonPropertyName("allowDragAndDrop")] 
        public bool AllowDragAndDrop { get; set; }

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
        /// Gets or sets the ChildMembers.
        /// </summary>
        [JsonPropertyName("childMembers")] 
        public List<Field> ChildMembers { get; set; } = new List<Field>();

        /// <summary>
        /// Gets or sets the CurrentMembers.
        /// </summary>
        [JsonPropertyName("currentMembers")] 
        public Dictionary<string, Members> CurrentMembers { get; set; } = new Dictionary<string, Members>();

        /// <summary>
        /// Gets or sets the DateMember.
        /// </summary>
        [JsonPropertyName("dateMember")] 
        public List<DateMembers> DateMember { get; set; } = new List<DateMembers>();

        /// <summary>
        /// Gets or sets the DefaultHierarchy.
        /// </summary>
        [JsonPropertyName("defaultHierarchy")] 
        public string DefaultHierarchy { get; set; }

        /// <summary>
        /// Gets or sets the Expanded.
        /// </summary>
        [JsonPropertyName("expanded")] 
        public bool Expanded { get; set; }

        /// <summary>
        /// Gets or sets the FieldType.
        /// </summary>
        [JsonPropertyName("fieldType")] 
        public string FieldType { get; set; }

        /// <summary>
        /// Gets or sets the Filter.
        /// </summary>
        [JsonPropertyName("filter")] 
        public List<string> Filter { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the FilterMembers.
        /// </summary>
        [JsonPropertyName("filterMembers")] 
        public List<Field> FilterMembers { get; set; } = new List<Field>();

        /// <summary>
        /// Gets or sets the FilterType.
        /// </summary>
        [JsonPropertyName("filterType")] 
        public string FilterType { get; set; }

        /// <summary>
        /// Gets or sets the Format.
        /// </summary>
        [JsonPropertyName("format")] 
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the FormatString.
        /// </summary>
        [JsonPropertyName("formatString")] 
        public string FormatString { get; set; }

        /// <summary>
        /// Gets or sets the Formula.
        /// </summary>
        [JsonPropertyName("formula")] 
        public string Formula { get; set; }

        /// <summary>
        /// Gets or sets the FormattedMembers.
        /// </summary>
        [JsonPropertyName("formattedMembers")] 
        public Dictionary<string, Members> FormattedMembers { get; set; } = new Dictionary<string, Members>();

        /// <summary>
        /// Gets or sets the HasAllMember.
        /// </summary>
        [JsonPropertyName("hasAllMember")] 
        public bool HasAllMember { get; set; }


        /// <summary>
        /// Gets or sets the HasChildren.
        /// </summary>
        [JsonPropertyName("hasChildren")] 
        public bool HasChildren { get; set; }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        [JsonPropertyName("id")] 
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the htmlAttributes.
        /// </summary>
        [JsonPropertyName("htmlAttributes")] 
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets the Index.
        /// </summary>
        [JsonPropertyName("index")] 
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the IsCalculatedField.
        /// </summary>
        [JsonPropertyName("isCalculatedField")] 
        public bool IsCalculatedField { get; set; }

        /// <summary>
        /// Gets or sets the IsChecked.
        /// </summary>
        [JsonPropertyName("isChecked")] 
        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets or sets the IsCustomField.
        /// </summary>
        [JsonPropertyName("isCustomField")] 
        public bool IsCustomField { get; set; }

        /// <summary>
        /// Gets or sets the IsExcelFilter.
        /// </summary>
        [JsonPropertyName("isExcelFilter")] 
        public bool IsExcelFilter { get; set; }

        /// <summary>
        /// Gets or sets the IsHierarchy.
        /// </summary>
        [JsonPropertyName("isHierarchy")] 
        public bool IsHierarchy { get; set; }

        /// <summary>
        /// Gets or sets the IsNamedSets.
        /// </summary>
        [JsonPropertyName("isNamedSets")] 
        public bool IsNamedSets { get; set; }

        /// <summary>
        /// Gets or sets the IsSelected.
        /// </summary>
        [JsonPropertyName("isSelected")] 
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets the Levels.
        /// </summary>
        [JsonPropertyName("levels")] 
        public List<Field> Levels { get; set; }

        /// <summary>
        /// Gets or sets the LevelCount.
        /// </summary>
        [JsonPropertyName("levelCount")] 
        public int LevelCount { get; set; }

        /// <summary>
        /// Gets or sets the Members.
        /// </summary>
        [JsonPropertyName("members")] 
        public Dictionary<string, Members> Members { get; set; } = new Dictionary<string, Members>();

        /// <summary>
        /// Gets or sets the MemberType.
        /// </summary>
        [JsonPropertyName("memberType")] 
        public int MemberType { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the ParentHierarchy.
        /// </summary>
        [JsonPropertyName("parentHierarchy")] 
        public string ParentHierarchy { get; set; }

        /// <summary>
        /// Gets or sets the Pid.
        /// </summary>
        [JsonPropertyName("pid")] 
        public string Pid { get; set; }

        /// <summary>
        /// Gets or sets the ShowEditIcon.
        /// </summary>
        [JsonPropertyName("showEditIcon")] 
        public bool ShowEditIcon { get; set; }

        /// <summary>
        /// Gets or sets the ShowFilterIcon.
        /// </summary>
        [JsonPropertyName("showFilterIcon")] 
        public bool ShowFilterIcon { get; set; }

        /// <summary>
        /// Gets or sets the ShowNoDataItems.
        /// </summary>
        [JsonPropertyName("showNoDataItems")] 
        public bool ShowNoDataItems { get; set; }
        
        /// <summary>
        /// Gets or sets the ShowRemoveIcon.
        /// </summary>
        [JsonPropertyName("showRemoveIcon")] 
        public bool ShowRemoveIcon { get; set; }

        /// <summary>
        /// Gets or sets the ShowSortIcon.
        /// </summary>
        [JsonPropertyName("showSortIcon")] 
        public bool ShowSortIcon { get; set; }
    
        /// <summary>
        /// Gets or sets the ShowSubTotals.
        /// </summary>
        [JsonPropertyName("showSubTotals")] 
        public bool ShowSubTotals { get; set; } = true;

        /// <summary>
        /// Gets or sets the ShowValueTypeIcon.
        /// </summary>
        [JsonPropertyName("showValueTypeIcon")] 
        public bool ShowValueTypeIcon { get; set; }

        /// <summary>
        /// Gets or sets the SearchMembers.
        /// </summary>
        [JsonPropertyName("searchMembers")] 
        public List<Field> SearchMembers { get; set; } = new List<Field>();

        /// <summary>
        /// Gets or sets the Sort.
        /// </summary>
        [JsonPropertyName("sort")] 
        public string Sort { get; set; }

        /// <summary>
        /// Gets or sets the SpriteCssClass.
        /// </summary>
        [JsonPropertyName("spriteCssClass")] 
        public string SpriteCssClass { get; set; }

        /// <summary>
        /// Gets or sets the Tag.
        /// </summary>
        [JsonPropertyName("tag")] 
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonPropertyName("type")] 
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the ExpandAll.
        /// </summary>
        [JsonPropertyName("expandAll")]
        public bool ExpandAll { get; set; }

        /// <summary>
        /// Gets or sets the IsMembersUpdated.
        /// </summary>
        [JsonPropertyName("isMembersUpdated")]
        public bool IsMembersFilled { get; set; }
    }
}

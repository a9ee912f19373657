/*
 * Data shapes for keyboard key tips: single tip entries, those entries sorted by the kind of
 * ribbon element they belong to, and the parameters for an overflow dropdown.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// One key tip entry, made of an element Id, the tip text and a Type string, all starting as
    /// empty strings.
    /// </summary>
    internal class KeyTipDataType
    {
        public string Id { get; set; } = string.Empty;
        public string KeyTip { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
    }
    /// <summary>
    /// Each list starts empty, so none of them is null unless a caller sets it to null.
    /// </summary>
    internal class KeyTipGroup
    {
        public List<KeyTipDataType> Tab { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Group { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Item { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Launcher { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Grpofbtn { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Popupitem { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Grpoverflow { get; set; } = new List<KeyTipDataType>();
        public List<KeyTipDataType> Grpoverflowpopup { get; set; } = new List<KeyTipDataType>();
    }
    /// <summary>
    /// Both IDs default to empty strings, and Value and IsItem default to false.
    /// </summary>
    internal class OverflowDropdownParams
    {
        public string GroupId { get; set; } = string.Empty;
        public bool Value { get; set; } = false;
        public string ItemId { get; set; } = string.Empty;
        public bool IsItem { get; set; } = false;
    }
}

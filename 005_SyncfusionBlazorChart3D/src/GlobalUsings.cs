/*
 * Namespaces and aliases every file of the part resolves its shared chart types through: the
 * drawing types of DataVizCommon, and the chart enums that live in Syncfusion.Blazor.Charts
 * (ValueType, spelled Chart3DValueType in one file, EdgeLabelPlacement and TextOverflow).
 */
global using Syncfusion.Blazor.DataVizCommon;
global using ValueType = Syncfusion.Blazor.Charts.ValueType;
global using Chart3DValueType = Syncfusion.Blazor.Charts.ValueType;
global using EdgeLabelPlacement = Syncfusion.Blazor.Charts.EdgeLabelPlacement;
global using TextOverflow = Syncfusion.Blazor.Charts.TextOverflow;

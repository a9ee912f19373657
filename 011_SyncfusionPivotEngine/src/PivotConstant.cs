/*
 * Defines only compile-time string constants inside one internal static class, with no state,
 * methods or required call order. Because each member is a const, its text is copied into every
 * place that uses it when the code is compiled, so editing a value changes all users at their next
 * build. Several names share the same text, for example TITLE_CONTENT_CLASS and
 * FIELD_LIST_TITLE_CONTENT_CLASS, CHECK_BOX_FRAME_CLASS and LIST_FRAME_CLASS, or Column and
 * Column_Lower, so changing one leaves the other as it was. Some values hold more than one class
 * separated by spaces, such as PIVOT_ROOT_CLASS or FORMAT_ROUND_BUTTON. Summary keys come in two
 * casings: Type_Sum is "Sum" while Sum is "sum", and an exact string comparison treats these as
 * different.
 */
namespace Syncfusion.Pivot.Engine
{ 
    using System;
    using System.Text.Json;

    /// <summary>
    /// PivotConstant holds the constant values used in the PivotView engine.
    /// </summary>
    internal static class PivotConstant
    {
        /// <summary>
        /// It holds the CSS class for pivot view control.
        /// </summary>
        internal const string SF_PIVOTVIEW_CLASS = "sf-pivotview";

        /// <summary>
        /// It holds the CSS class for pivot field list component.
        /// </summary>
        internal const string SF_PIVOT_FIELD_LIST_CLASS = "sf-pivotfieldlist";

        /// <summary>        
        /// It holds the default CSS class for pivot view control.
        /// </summary>
        internal const string PIVOT_ROOT_CLASS = "sf-pivotview e-control e-pivotview e-lib";


        /// <summary>        
        /// It holds the default CSS class for field list control.
        /// </summary>
        internal const string FIELD_LIST_ROOT_CLASS = "sf-pivotfieldlist e-control e-pivotfieldlist e-lib";

        /// <summary>
        /// It holds CSS for RTL support.
        /// </summary>
        internal const string RTL = "e-rtl";

        /// <summary>
        /// It holds CSS for Pivot Chart LTR direction.
        /// </summary>
        internal const string PIVOTCHART_LTR = "e-ltr";

        /// <summary>        
        /// It holds CSS for device support.
        /// </summary>
        internal const string DEVICE = "e-device";

        /// <summary>
        /// It holds CSS for icons.
        /// </summary>
        internal const string ICON = "e-icons";

        /// <summary>
        /// It holds CSS for disable icons.
        /// </summary>
        internal const string ICON_DISABLE = "e-disable";

        /// <summary>
        /// It holds CSS for hidden icons.
        /// </summary>
        internal const string ICON_HIDDEN = "e-hide";

        /// <summary>
        /// It holds CSS for Control.
        /// </summary>
        internal const string CONTROL = "e-control";

        /// <summary>
        /// It holds CSS for Button element.
        /// </summary>
        internal const string BUTTON = "e-btn";

        /// <summary>
        /// It holds CSS for library.
        /// </summary>
        internal const string LIB = "e-lib";

        /// <summary>
        /// It holds CSS for dropdown icons.
        /// </summary>
        internal const string AXISFIELD_ICON_CLASS = "e-dropdown-icon";

        /// <summary>
        /// It holds CSS for field list container.
        /// </summary>
        internal const string FIELDLIST_CONTAINER_CLASS = "e-pivotfieldlist-container";

        /// <summary>
        /// It holds CSS for OLAP field list container.
        /// </summary>
        internal const string OLAP_FIELDLIST_CONTAINER_CLASS = "e-olapfieldlist-container";

        /// <summary>
        /// It holds CSS for field list container.
        /// </summary>
        internal const string CONTAINER_CLASS = "e-field-list-container";

        /// <summary>
        /// It holds CSS for toggle field list icon.
        /// </summary>
        internal const string TOGGLE_FIELD_LIST_CLASS = "e-toggle-field-list";

        /// <summary>
        /// It holds CSS for left icon.
        /// </summary>
        internal const string FIELD_LIST_ICON_LEFT = "e-fieldlist-left";

        /// <summary>
        /// It holds CSS for static field list.
        /// </summary>
        internal const string STATIC_FIELD_LIST_CLASS = "e-static";

        /// <summary>
        /// It holds CSS for toggle button field list.
        /// </summary>
        internal const string TOGGLE_SELECT_CLASS = "e-select-table";

        /// <summary>
        /// It holds CSS for field table.
        /// </summary>
        internal const string FIELD_TABLE_CLASS = "e-field-table";

        /// <summary>
        /// It holds CSS for OLAP field table.
        /// </summary>
        internal const string OLAP_FIELD_TABLE_CLASS = "e-olap-field-table";

        /// <summary>
        /// It holds CSS for field list.
        /// </summary>
        internal const string FIELD_LIST_CLASS = "e-field-list";

        /// <summary>
        /// It holds CSS for OLAP field list.
        /// </summary>
        internal const string OLAP_FIELD_LIST_CLASS = "e-olap-field-list-tree";

        /// <summary>
        /// It holds CSS for field list tree.
        /// </summary>
        internal const string FIELD_LIST_TREE_CLASS = "e-field-list-tree";

        /// <summary>
        /// It holds CSS for field header.
        /// </summary>
        internal const string FIELD_HEADER_CLASS = "e-field-header";

        /// <summary>
        /// It holds CSS for title tag in adaptive field list.
        /// </summary>
        internal const string FIELD_LIST_TITLE_CLASS = "e-field-list-title";

        /// <summary>
        /// It holds CSS for title content tag in field list.
        /// </summary>
        internal const string FIELD_LIST_TITLE_CONTENT_CLASS = "e-title-content";

        /// <summary>
        /// It holds CSS for footer tag in adaptive field list.
        /// </summary>
        internal const string FIELD_LIST_FOOTER_CLASS = "e-field-list-footer";

        /// <summary>
        /// It holds CSS for add calculated field.
        /// </summary>
        internal const string CALCULATED_FIELD_CLASS = "e-calculated-field";

        /// <summary>
        /// It holds CSS for flat css.
        /// </summary>
        internal const string FLAT_CLASS = "e-flat e-primary";

        /// <summary>
        /// It holds CSS for outline.
        /// </summary>
        internal const string OUTLINE_CLASS = "e-outline";

        /// <summary>
        /// It holds CSS for axis table.
        /// </summary>
        internal const string AXIS_TABLE_CLASS = "e-axis-table";

        /// <summary>
        /// It holds CSS for OLAP axis table.
        /// </summary>
        internal const string OLAP_AXIS_TABLE_CLASS = "e-olap-axis-table";

        /// <summary>
        /// It holds CSS for axis left panel.
        /// </summary>
        internal const string LEFT_AXIS_PANEL_CLASS = "e-left-axis-fields";

        /// <summary>
        /// It holds CSS for all fields panel.
        /// </summary>
        internal const string ALL_FIELDS_PANEL_CLASS = "e-all-fields-axis";

        /// <summary>
        /// It holds CSS for axis right panel.
        /// </summary>
        internal const string RIGHT_AXIS_PANEL_CLASS = "e-right-axis-fields";

        /// <summary>
        /// It holds CSS for axis header.
        /// </summary>
        internal const string AXIS_HEADER_CLASS = "e-axis-header";

        /// <summary>
        /// It holds CSS for chart type option.
        /// </summary>
        internal const string CHART_TYPE_OPTION_CLASS = "e-chart-type-option-text";

        /// <summary>
        /// It holds CSS for axis content.
        /// </summary>
        internal const string AXIS_CONTENT_CLASS = "e-axis-content";

        /// <summary>
        /// It holds CSS for multi axes class.
        /// </summary>
        internal const string MULTI_AXES_CLASS = "e-dialog-multiple-axis";

        /// <summary>
        /// It holds CSS for show legend class.
        /// </summary>
        internal const string SHOW_LEGEND_CLASS = "e-dialog-show-legend";

        /// <summary>
        /// It holds CSS for axis prompt hover.
        /// </summary>
        internal const string AXIS_PROMPT_CLASS = "e-draggable-prompt";

        /// <summary>
        /// It holds CSS for button elements.
        /// </summary>
        internal const string PIVOT_BUTTON_DIV_CLASS = "e-pvt-btn-div";

        /// <summary>
        /// It holds CSS for pivot button.
        /// </summary>
        internal const string PIVOT_BUTTON_CLASS = "e-pivot-button";

        /// <summary>
        /// It holds CSS for pivot button content class.
        /// </summary>
        internal const string PIVOT_BUTTON_CONTENT_CLASS = "e-content";

        /// <summary>
        /// It holds CSS for dragging clone.
        /// </summary>
        internal const string DRAG_CLONE_CLASS = "e-button-drag-clone";

        /// <summary>
        /// It holds CSS for sort icons.
        /// </summary>
        internal const string SORT_CLASS = "e-sort";

        /// <summary>
        /// It holds CSS for member editor sort icons.
        /// </summary>
        internal const string MEMBER_SORT_CLASS = "e-member-sort";

        /// <summary>
        /// It holds CSS sort descending icons.
        /// </summary>
        internal const string SORT_DESCEND_CLASS = "e-descend";

        /// <summary>
        /// It holds CSS for common filter icons.
        /// </summary>
        internal const string FILTER_COMMON_CLASS = "e-btn-filter";

        /// <summary>
        /// It holds CSS for filter icons.
        /// </summary>
        internal const string FILTER_CLASS = "e-pv-filter";

        /// <summary>
        /// It holds CSS for filtered icons.
        /// </summary>
        internal const string FILTERED_CLASS = "e-pv-filtered";

        /// <summary>
        /// It holds CSS for remove icons.
        /// </summary>
        internal const string REMOVE_CLASS = "e-remove";

        /// <summary>
        /// It holds CSS for drag icons.
        /// </summary>
        internal const string DRAG_CLASS = "e-drag";

        /// <summary>
        /// It holds CSS for drag disable.
        /// </summary>
        internal const string DRAG_DISABLE_CLASS = "e-disable-drag";

        /// <summary>
        /// It holds CSS for drop indicator icon.
        /// </summary>
        internal const string DROP_INDICATOR_CLASS = "e-drop-indicator";

        /// <summary>
        /// It holds CSS to hover drop indicator.
        /// </summary>
        internal const string INDICATOR_HOVER_CLASS = "e-drop-hover";

        /// <summary>
        /// It holds CSS for member editor dialog.
        /// </summary>
        internal const string MEMBER_EDITOR_DIALOG_CLASS = "e-member-editor-dialog";

        /// <summary>
        /// It holds CSS for editor tree outer div.
        /// </summary>
        internal const string EDITOR_TREE_OUTER_DIV_CLASS = "e-member-editor-outer-container";

        /// <summary>
        /// It holds CSS for editor tree.
        /// </summary>
        internal const string EDITOR_TREE_CONTAINER_CLASS = "e-member-editor-container";

        /// <summary>
        /// It holds CSS for drillthrough grid.
        /// </summary>
        internal const string DRILLTHROUGH_GRID_CLASS = "e-drillthrough-grid";

        /// <summary>
        /// It holds CSS for drillthrough body.
        /// </summary>
        internal const string DRILLTHROUGH_BODY_CLASS = "e-drillthrough-body";

        /// <summary>
        /// It holds CSS for drillthrough body header container.
        /// </summary>
        internal const string DRILLTHROUGH_BODY_HEADER_CONTAINER_CLASS = "e-drillthrough-body-header-container";

        /// <summary>
        /// It holds CSS for drillthrough row header and column header.
        /// </summary>
        internal const string DRILLTHROUGH_BODY_HEADER_CLASS = "e-drillthrough-body-header";

        /// <summary>
        /// It holds CSS for drillthrough common header.
        /// </summary>
        internal const string DRILLTHROUGH_BODY_HEADER_COMMON_CLASS = "e-drillthrough-body-header-common";

        /// <summary>
        /// It holds CSS for drillthrough value header.
        /// </summary>
        internal const string DRILLTHROUGH_BODY_HEADER_VALUE_CLASS = "e-drillthrough-body-header-value";

        /// <summary>
        /// It holds CSS for drillthrough dialog.
        /// </summary>
        internal const string DRILLTHROUGH_DIALOG = "e-drillthrough-dialog";

        /// <summary>
        /// It holds CSS for editor label container.
        /// </summary>
        internal const string EDITOR_LABEL_CONTAINER_CLASS = "e-editor-label-container";

        /// <summary>
        /// It holds CSS for editor label class.
        /// </summary>
        internal const string EDITOR_LABEL_CLASS = "e-editor-label";

        /// <summary>
        /// It holds CSS for check box frame class.
        /// </summary>
        internal const string CHECK_BOX_FRAME_CLASS = "e-frame";

        /// <summary>
        /// It holds CSS for node Check class.
        /// </summary>
        internal const string NODE_CHECK_CLASS = "e-check";

        /// <summary>
        /// It holds CSS for node's stop class.
        /// </summary>
        internal const string NODE_STOP_CLASS = "e-stop";

        /// <summary>
        /// It holds CSS for ok button class.
        /// </summary>
        internal const string OK_BUTTON_CLASS = "e-ok-btn";

        /// <summary>
        /// It holds CSS for cancel button class.
        /// </summary>
        internal const string CANCEL_BUTTON_CLASS = "e-cancel-btn";

        /// <summary>
        /// It holds CSS for error dialog class.
        /// </summary>
        internal const string ERROR_DIALOG_CLASS = "e-pivot-error-dialog";

        /// <summary>
        /// It holds CSS for droppable.
        /// </summary>
        internal const string DROPPABLE_CLASS = "e-droppable";

        /// <summary>
        /// It holds CSS for row axis.
        /// </summary>
        internal const string ROW_AXIS_CLASS = "e-rows";

        /// <summary>
        /// It holds CSS for column axis.
        /// </summary>
        internal const string COLUMN_AXIS_CLASS = "e-columns";

        /// <summary>
        /// It holds CSS for value axis.
        /// </summary>
        internal const string VALUE_AXIS_CLASS = "e-values";

        /// <summary>
        /// It holds CSS for filter axis.
        /// </summary>
        internal const string FILTER_AXIS_CLASS = "e-filters";

        /// <summary>
        /// It holds CSS for grouping bar.
        /// </summary>
        internal const string GROUPING_BAR_CLASS = "e-grouping-bar";

        /// <summary>
        /// It holds CSS for value column.
        /// </summary>
        internal const string VALUE_COLUMN_CLASS = "e-value-column";

        /// <summary>
        /// It holds CSS for group row.
        /// </summary>
        internal const string GROUP_ROW_CLASS = "e-group-rows";

        /// <summary>
        /// It holds CSS for group rows in drop indicator.
        /// </summary>
        internal const string GROUP_ROW = "e-group-row";

        /// <summary>
        /// It holds CSS for group column.
        /// </summary>
        internal const string GROUP_COLUMN_CLASS = "e-group-columns";

        /// <summary>
        /// It holds CSS for group flex.
        /// </summary>
        internal const string GROUP_FLEX_CLASS = "e-group-flex";

        /// <summary>
        /// It holds CSS for group value.
        /// </summary>
        internal const string GROUP_VALUE_CLASS = "e-group-values";

        /// <summary>
        /// It holds CSS for group filter.
        /// </summary>
        internal const string GROUP_FILTER_CLASS = "e-group-filters";

        /// <summary>
        /// It holds CSS for icon button.
        /// </summary>
        internal const string ICON_BUTTON_CLASS = "e-icon-btn";

        /// <summary>
        /// It holds CSS for no drag class.
        /// </summary>
        internal const string NO_DRAG_CLASS = "e-drag-restrict";

        /// <summary>
        /// It holds CSS for selected node class.
        /// </summary>
        internal const string SELECTED_NODE_CLASS = "e-list-selected";

        /// <summary>
        /// It holds CSS for title header.
        /// </summary>
        internal const string TITLE_HEADER_CLASS = "e-title-header";

        /// <summary>
        /// It holds CSS for title content.
        /// </summary>
        internal const string TITLE_CONTENT_CLASS = "e-title-content";

        /// <summary>
        /// It holds CSS for text content.
        /// </summary>
        internal const string TEXT_CONTENT_CLASS = "e-text-content";

        /// <summary>
        /// It holds CSS for footer content.
        /// </summary>
        internal const string FOOTER_CONTENT_CLASS = "e-footer-content";

        /// <summary>
        /// It holds CSS for adaptive container class.
        /// </summary>
        internal const string ADAPTIVE_CONTAINER_CLASS = "e-adaptive-container";

        /// <summary>
        /// It holds CSS for field list button class.
        /// </summary>
        internal const string ADAPTIVE_FIELD_LIST_BUTTON_CLASS = "e-field-list-btn";

        /// <summary>
        /// It holds CSS for calculated field button class.
        /// </summary>
        internal const string ADAPTIVE_CALCULATED_FIELD_BUTTON_CLASS = "e-calculated-field-btn";

        /// <summary>
        /// It holds CSS for button small class.
        /// </summary>
        internal const string BUTTON_SMALL_CLASS = "e-small";

        /// <summary>
        /// It holds CSS for button round class.
        /// </summary>
        internal const string BUTTON_ROUND_CLASS = "e-round";

        /// <summary>
        /// It holds CSS for add icon class.
        /// </summary>
        internal const string ADD_ICON_CLASS = "e-add-icon";

        /// <summary>
        /// It holds CSS for button flat class.
        /// </summary>
        internal const string BUTTON_FLAT_CLASS = "e-flat";

        /// <summary>
        /// It holds CSS for static center div class.
        /// </summary>
        internal const string STATIC_CENTER_DIV_CLASS = "e-center-div";

        /// <summary>
        /// It holds CSS for static center header class.
        /// </summary>
        internal const string STATIC_CENTER_HEADER_CLASS = "e-center-title";

        /// <summary>
        /// It holds CSS for adaptive field list dialog class.
        /// </summary>
        internal const string ADAPTIVE_FIELD_LIST_DIALOG_CLASS = "e-adaptive-field-list-dialog";

        /// <summary>
        /// It holds CSS for list text class.
        /// </summary>
        internal const string LIST_TEXT_CLASS = "e-list-text";

        /// <summary>
        /// It holds CSS for list select class.
        /// </summary>
        internal const string LIST_SELECT_CLASS = "e-selected-node";

        /// <summary>
        /// It holds CSS for list frame class.
        /// </summary>
        internal const string LIST_FRAME_CLASS = "e-frame";

        /// <summary>
        /// It holds CSS for excel filter icon class.
        /// </summary>
        internal const string EXCEL_FILTER_ICON_CLASS = "e-excl-filter-icon";

        /// <summary>
        /// It holds CSS for selected menu icon class.
        /// </summary>
        internal const string SELECTED_MENU_ICON_CLASS = "e-selected-menu-icon";

        /// <summary>
        /// It holds CSS for empty icon class.
        /// </summary>
        internal const string EMPTY_ICON_CLASS = "e-emptyicon";

        /// <summary>
        /// It holds CSS for sub-menu class.
        /// </summary>
        internal const string SUB_MENU_CLASS = "e-submenu";

        /// <summary>
        /// It holds CSS for focused class.
        /// </summary>
        internal const string FOCUSED_CLASS = "e-focused";

        /// <summary>
        /// It holds CSS for selected class.
        /// </summary>
        internal const string SELECTED_CLASS = "e-selected";

        /// <summary>
        /// It holds CSS for menu item class.
        /// </summary>
        internal const string MENU_ITEM_CLASS = "e-menu-item";

        /// <summary>
        /// It holds CSS for filter menu options class.
        /// </summary>
        internal const string FILTER_MENU_OPTIONS_CLASS = "e-filtermenu-options";

        /// <summary>
        /// It holds CSS for selected option icon class.
        /// </summary>
        internal const string SELECTED_OPTION_ICON_CLASS = "e-selected-option-icon";

        /// <summary>
        /// It holds CSS for selected level icon class.
        /// </summary>
        internal const string SELECTED_LEVEL_ICON_CLASS = "e-selected-level-icon";

        /// <summary>
        /// It holds CSS for filter div content class.
        /// </summary>
        internal const string FILTER_DIV_CONTENT_CLASS = "e-filter-div-content";


        /// <summary>
        /// It holds CSS for filter text div class.
        /// </summary>
        internal const string FILTER_TEXT_DIV_CLASS = "e-filter-text-div";

        /// <summary>
        /// It holds CSS for between text div class.
        /// </summary>
        internal const string BETWEEN_TEXT_DIV_CLASS = "e-between-text-div";

        /// <summary>
        /// It holds CSS for separator div class.
        /// </summary>
        internal const string SEPARATOR_DIV_CLASS = "e-separator-div";

        /// <summary>
        /// It holds CSS for filter option-1 container class.
        /// </summary>
        internal const string FILTER_OPTION_1_CONTAINER_CLASS = "e-filter-option-container-1";

        /// <summary>
        /// It holds CSS for filter option-2 container class.
        /// </summary>
        internal const string FILTER_OPTION_2_CONTAINER_CLASS = "e-filter-option-container-2";

        /// <summary>
        /// It holds CSS for filter input div-1 class.
        /// </summary>
        internal const string FILTER_INPUT_DIV_1_CLASS = "e-filter-input-div-1";

        /// <summary>
        /// It holds CSS for filter input div-2 class.
        /// </summary>
        internal const string FILTER_INPUT_DIV_2_CLASS = "e-filter-input-div-2";

        /// <summary>
        /// It holds CSS for value options class.
        /// </summary>
        internal const string VALUE_OPTIONS_CLASS = "e-value-options";

        /// <summary>
        /// It holds CSS for level options class.
        /// </summary>
        internal const string LEVEL_OPTIONS_CLASS = "e-level-options";

        /// <summary>
        /// It holds CSS for filter operator class.
        /// </summary>
        internal const string FILTER_OPERATOR_CLASS = "e-filter-operator";

        /// <summary>
        /// It holds CSS for filter sort class.
        /// </summary>
        internal const string FILTER_SORT_CLASS = "e-filter-sort";

        /// <summary>
        /// It holds CSS for sort ascend class.
        /// </summary>
        internal const string SORT_ASCEND_ICON_CLASS = "e-sort-ascend-icon";

        /// <summary>
        /// It holds CSS for sort descend class.
        /// </summary>
        internal const string SORT_DESCEND_ICON_CLASS = "e-sort-descend-icon";

        /// <summary>
        /// It holds CSS for sort selected class.
        /// </summary>
        internal const string SORT_SELECTED_CLASS = "e-active";

        /// <summary>
        /// It holds CSS for calculated div container class.
        /// </summary>
        internal const string OLAP_CALC_DIV = "e-olap-calculated-div";

        /// <summary>
        /// It holds CSS for collapse icon class.
        /// </summary>
        internal const string COLLAPSE = "e-collapse";

        /// <summary>
        /// It holds CSS for expand icon class.
        /// </summary>
        internal const string EXPAND = "e-expand";

        /// <summary>
        /// It holds CSS for table class.
        /// </summary>
        internal const string TABLE = "e-table";

        /// <summary>
        /// It holds CSS for body class.
        /// </summary>
        internal const string BODY = "e-body";

        /// <summary>
        /// It holds CSS for pivotbody class.
        /// </summary>
        internal const string PIVOTBODY = "e-pivotbody";

        /// <summary>
        /// It holds CSS for columnHeader class.
        /// </summary>
        internal const string COLUMNSHEADER = "e-columnsheader";

        /// <summary>
        /// It holds CSS for rowHeader class.
        /// </summary>
        internal const string ROWSHEADER = "e-rowsheader";

        /// <summary>
        /// It holds CSS for valueContent class.
        /// </summary>
        internal const string VALUESCONTENT = "e-valuescontent";

        /// <summary>
        /// It holds CSS for valueCell class.
        /// </summary>
        internal const string VALUECELL = "e-valuecell";

        /// <summary>
        /// It holds CSS for pivotheader class.
        /// </summary>
        internal const string PIVOTHEADER = "e-pivotheader";

        /// <summary>
        /// It holds CSS for pgheaders class.
        /// </summary>
        internal const string PGHEADERS = "e-pgheaders";

        /// <summary>
        /// It holds CSS for header class.
        /// </summary>
        internal const string TOPHEADER = "e-topheader";

        /// <summary>
        /// It holds CSS for headercell class.
        /// </summary>
        internal const string HEADERCELL = "e-headercell";

        /// <summary>
        /// It holds CSS for summary class.
        /// </summary>
        internal const string SUMMARY = "e-summary";

        /// <summary>
        /// It holds CSS for cellValue class.
        /// </summary>
        internal const string CELLVALUE = "e-cellvalue";

        /// <summary>
        /// It holds CSS for row class.
        /// </summary>
        internal const string ROW = "e-row";

        /// <summary>
        /// It holds CSS for pivotTooltip class.
        /// </summary>
        internal const string PIVOTTOOLTIP = "e-pivottooltip";

        /// <summary>
        /// It holds CSS for tooltipheader class.
        /// </summary>
        internal const string TOOLTIP_HEADER = "e-tooltipheader";

        /// <summary>
        /// It holds CSS for tooltipcontent class.
        /// </summary>
        internal const string TOOLTIP_CONTENT = "e-tooltipcontent";

        /// <summary>
        /// It holds CSS for nextspan class.
        /// </summary>
        internal const string NEXTSPAN = "e-nextspan";

        /// <summary>
        /// It holds CSS for lastspan class.
        /// </summary>
        internal const string LASTSPAN = "e-lastspan";

        /// <summary>
        /// It holds CSS for search container class.
        /// </summary>
        internal const string EDITOR_SEARCH_CONTAINER_CLASS = "e-editor-search-container";

        /// <summary>
        /// It holds CSS for search class.
        /// </summary>
        internal const string EDITOR_SEARCH_CLASS = "e-editor-search";

        /// <summary>
        /// It holds CSS for search input class.
        /// </summary>
        internal const string EDITOR_SEARCH__INPUT_CLASS = "e-editor-search-input";

        /// <summary>
        /// It holds CSS for select all container class.
        /// </summary>
        internal const string SELECT_ALL_CONTAINER_CLASS = "e-select-all-container";

        /// <summary>
        /// It holds CSS for select all class.
        /// </summary>
        internal const string SELECT_ALL_CLASS = "e-select-all";

        /// <summary>
        /// It holds CSS for pivot calculated field.
        /// </summary>
        internal const string PIVOTCALC = "e-pivot-calc";

        /// <summary>
        /// It holds CSS for calculated field dialog divider.
        /// </summary>
        internal const string CALCDIALOG = "e-pivot-calc-dialog-div";

        /// <summary>
        /// It holds CSS for calculated field dialog divider.
        /// </summary>
        internal const string OLAP_CALCDIALOG = "e-olap-calc-dialog-div";

        /// <summary>
        /// It holds CSS for calculated field check box.
        /// </summary>
        internal const string CALCRADIO = "e-pivot-calc-radio";

        /// <summary>
        /// It holds CSS for calculated field format-check box.
        /// </summary>
        internal const string CALCCHECK = "e-pivot-calc-check";

        /// <summary>
        /// It holds CSS for calculated field text box.
        /// </summary>
        internal const string CALCINPUT = "e-pivot-calc-input";

        /// <summary>
        /// It holds CSS for calculated field Formate text box.
        /// </summary>
        internal const string CALC_FORMAT_INPUT = "e-custom-format-input";

        /// <summary>
        /// It holds CSS for calculated field text box divider.
        /// </summary>
        internal const string CALCINPUTDIV = "e-pivot-calc-input-div";

        /// <summary>
        /// It holds CSS for calculated field format text box divider.
        /// </summary>
        internal const string CALC_CUSTOM_FORMAT_INPUTDIV = "e-pivot-calc-custom-format-div";

        /// <summary>
        /// It holds CSS for OLAP calculated field format text box divider.
        /// </summary>
        internal const string OLAP_CALC_CUSTOM_FORMAT_INPUTDIV = "e-olap-calc-custom-format-div";

        /// <summary>
        /// It holds CSS for OLAP custom member hierarchy list container divider.
        /// </summary>
        internal const string CALC_HIERARCHY_LIST_DIV = "e-olap-calc-hierarchy-list-div";

        /// <summary>
        /// It holds CSS for OLAP custom member format type container divider.
        /// </summary>
        internal const string CALC_FORMAT_TYPE_DIV = "e-olap-calc-format-type-div";

        /// <summary>
        /// It holds CSS for OLAP custom member type container divider.
        /// </summary>
        internal const string CALC_MEMBER_TYPE_DIV = "e-olap-calc-member-type-div";

        /// <summary>
        /// It holds CSS for member check box container class.
        /// </summary>
        internal const string MEMBER_OPTIONS_CLASS = "e-member-options";

        /// <summary>
        /// It holds CSS for hierarchy check box container class.
        /// </summary>
        internal const string HIERARCHY_OPTIONS_CLASS = "e-hierarchy-options";

        /// <summary>
        /// It holds CSS for Custom format check box container class.
        /// </summary>
        internal const string FORMAT_OPTIONS_CLASS = "e-format-options";

        /// <summary>
        /// It holds CSS for custom format input container class.
        /// </summary>
        internal const string FORMAT_INPUT_CLASS = "e-format-input-options";

        /// <summary>
        /// It holds CSS for calculated field text-box.
        /// </summary>
        internal const string CALCOUTERDIV = "e-pivot-calc-outer-div";

        /// <summary>
        /// It holds CSS for calculated field text-box.
        /// </summary>
        internal const string OLAP_CALC_OUTER_DIV = "e-olap-calc-outer-div";

        /// <summary>
        /// It holds CSS for calculated field flat class.
        /// </summary>
        internal const string FLAT = "e-flat";

        /// <summary>
        /// It holds CSS for calculated field divider.
        /// </summary>
        internal const string FORMAT = "e-format";

        /// <summary>
        /// It holds CSS for calculated field list.
        /// </summary>
        internal const string FORMULA = "e-pivot-formula";

        /// <summary>
        /// It holds CSS for treeview outer div.
        /// </summary>
        internal const string TREEVIEW = "e-pivot-treeview";

        /// <summary>
        /// It holds CSS for treeview outer div.
        /// </summary>
        internal const string TREEVIEWOUTER = "e-pivot-treeview-outer";

        /// <summary>
        /// It holds CSS for calculated field cancel button.
        /// </summary>
        internal const string CALCCANCELBTN = "e-pivot-cancel-button";

        /// <summary>
        /// It holds CSS for calculated field add button.
        /// </summary>
        internal const string CALCADDBTN = "e-pivot-add-button";

        /// <summary>
        /// It holds CSS for calculated field ok button.
        /// </summary>
        internal const string CALCOKBTN = "e-pivot-ok-button";

        /// <summary>
        /// It holds CSS for calculated field Accordion.
        /// </summary>
        internal const string CALCACCORD = "e-pivot-accord";

        /// <summary>
        /// It holds CSS for calculated field button divider.
        /// </summary>
        internal const string CALCBUTTONDIV = "e-pivot-button-div";

        /// <summary>
        /// It holds CSS for axis icon class.
        /// </summary>
        internal const string AXIS_ICON_CLASS = "e-axis";

        /// <summary>
        /// It holds CSS for axis container class.
        /// </summary>
        internal const string AXIS_CONTAINER_CLASS = "e-axis-container";

        /// <summary>
        /// It holds CSS for group all fields class.
        /// </summary>
        internal const string GROUP_ALL_FIELDS_CLASS = "e-group-all-fields";

        /// <summary>
        /// It holds CSS for axis row class.
        /// </summary>
        internal const string AXIS_ROW_CLASS = "e-axis-row";

        /// <summary>
        /// It holds CSS for axis column class.
        /// </summary>
        internal const string AXIS_COLUMN_CLASS = "e-axis-column";

        /// <summary>
        /// It holds CSS for axis value class.
        /// </summary>
        internal const string AXIS_VALUE_CLASS = "e-axis-value";

        /// <summary>
        /// It holds CSS for axis filter class.
        /// </summary>
        internal const string AXIS_FILTER_CLASS = "e-axis-filter";

        /// <summary>
        /// It holds CSS for axis navigate div class.
        /// </summary>
        internal const string AXIS_NAVIGATE_DIV_CLASS = "e-axis-nav-div";

        /// <summary>
        /// It holds CSS for left navigation container class.
        /// </summary>
        internal const string LEFT_NAVIGATE_CONTAINER_CLASS = "e-left-nav-container";

        /// <summary>
        /// It holds CSS for right navigation container class.
        /// </summary>
        internal const string RIGHT_NAVIGATE_CONTAINER_CLASS = "e-right-nav-container";

        /// <summary>
        /// It holds CSS for left navigation icon class.
        /// </summary>
        internal const string LEFT_NAVIGATE_CLASS = "e-left-nav-icon";

        /// <summary>
        /// It holds CSS for right navigation icon class.
        /// </summary>
        internal const string RIGHT_NAVIGATE_CLASS = "e-right-nav-icon";

        /// <summary>
        /// It holds CSS for grid class.
        /// </summary>
        internal const string GRID_CLASS = "e-grid";

        /// <summary>
        /// It holds CSS for pivot view class.
        /// </summary>
        internal const string PIVOT_VIEW_CLASS = "e-pivotview";

        /// <summary>
        /// It holds CSS for pivot field list class.
        /// </summary>
        internal const string PIVOT_FIELD_LIST_CLASS = "e-pivotfieldlist";

        /// <summary>
        /// It holds CSS for all field title class.
        /// </summary>
        internal const string PIVOT_ALL_FIELD_TITLE_CLASS = "e-pivot-all-field-title";

        /// <summary>
        /// It holds CSS for field name title class.
        /// </summary>
        internal const string PIVOT_FIELD_TITLE_CLASS = "e-pivot-field-name-title";

        /// <summary>
        /// It holds CSS for calculated form title class.
        /// </summary>
        internal const string PIVOT_FORMULA_TITLE_CLASS = "e-pivot-formula-title";

        /// <summary>
        /// It holds CSS for hierarchy title class.
        /// </summary>
        internal const string OLAP_HIERARCHY_TITLE_CLASS = "e-olap-hierarchy-title";

        /// <summary>
        /// It holds CSS for custom format title class.
        /// </summary>
        internal const string OLAP_FORMAT_TITLE_CLASS = "e-olap-format-title";

        /// <summary>
        /// It holds CSS for custom member title class.
        /// </summary>
        internal const string OLAP_MEMBER_TITLE_CLASS = "e-olap-member-title";

        /// <summary>
        /// It holds CSS for pivot context menu class.
        /// </summary>
        internal const string PIVOT_CONTEXT_MENU_CLASS = "e-pivot-context-menu";

        /// <summary>
        /// It holds CSS for pivot context menu disable class.
        /// </summary>
        internal const string MENU_DISABLE = "e-disabled";

        /// <summary>
        /// It holds CSS for pivot context menu hide class.
        /// </summary>
        internal const string MENU_HIDE = "e-menu-hide";

        /// <summary>
        /// It holds CSS for empty members prompt class.
        /// </summary>
        internal const string EMPTY_MEMBER_CLASS = "e-member-prompt";

        /// <summary>
        /// It holds CSS for calculated member edit class.
        /// </summary>
        internal const string CALC_EDIT = "e-edit";

        /// <summary>
        /// It holds CSS for calculated member delete class.
        /// </summary>
        internal const string DELETE_ICON = "e-delete";

        /// <summary>
        /// It holds CSS for calculated member edit update class.
        /// </summary>
        internal const string UPDATE_ICON = "e-update";

        /// <summary>
        /// It holds CSS for calculated member edit cancel class.
        /// </summary>
        internal const string CANCEL_ICON = "e-cancel-icon";

        /// <summary>
        /// It holds CSS for calculated member in edit mode class.
        /// </summary>
        internal const string CALC_EDITED = "e-edited";

        /// <summary>
        /// It holds CSS for calculated member info class.
        /// </summary>
        internal const string CALC_INFO = "e-info";

        /// <summary>
        /// It holds CSS for empty field class.
        /// </summary>
        internal const string EMPTY_FIELD = "e-empty-field";

        /// <summary>
        /// It holds CSS for format dialog class.
        /// </summary>
        internal const string FORMAT_DIALOG = "e-pivot-formatting-dialog";

        /// <summary>
        /// It holds CSS for format condition button class.
        /// </summary>
        internal const string FORMAT_CONDITION_BUTTON = "e-format-condition-button";

        /// <summary>
        /// It holds CSS for new format class.
        /// </summary>
        internal const string FORMAT_NEW = "e-new-format";

        /// <summary>
        /// It holds CSS for format outer div class.
        /// </summary>
        internal const string FORMAT_OUTER = "e-format-outer-div";

        /// <summary>
        /// It holds CSS for format inner div class.
        /// </summary>
        internal const string FORMAT_INNER = "e-format-inner-div";

        /// <summary>
        /// It holds CSS for format table class.
        /// </summary>
        internal const string FORMAT_TABLE = "e-format-table";

        /// <summary>
        /// It holds CSS for format value label class.
        /// </summary>
        internal const string FORMAT_VALUE_LABEL = "e-format-value-label";

        /// <summary>
        /// It holds CSS for format label class.
        /// </summary>
        internal const string FORMAT_LABEL = "e-format-label";

        /// <summary>
        /// It holds CSS for format input class.
        /// </summary>
        internal const string INPUT = "e-input";

        /// <summary>
        /// It holds CSS for format value1 class.
        /// </summary>
        internal const string FORMAT_VALUE1 = "e-format-value1";

        /// <summary>
        /// It holds CSS for format value2 class.
        /// </summary>
        internal const string FORMAT_VALUE2 = "e-format-value2";

        /// <summary>
        /// It holds CSS for format value span class.
        /// </summary>
        internal const string FORMAT_VALUE_SPAN = "e-format-value-span";

        /// <summary>
        /// It holds CSS for format font color class.
        /// </summary>
        internal const string FORMAT_FONT_COLOR = "e-format-font-color";

        /// <summary>
        /// It holds CSS for format background color class.
        /// </summary>
        internal const string FORMAT_BACK_COLOR = "e-format-back-color";

        /// <summary>
        /// It holds CSS for format value preview color class.
        /// </summary>
        internal const string FORMAT_VALUE_PREVIEW = "e-format-value-preview";

        /// <summary>
        /// It holds CSS for format color picker class.
        /// </summary>
        internal const string FORMAT_COLOR_PICKER = "e-format-color-picker";

        /// <summary>
        /// It holds CSS for format delete icon class.
        /// </summary>
        internal const string FORMAT_DELETE_ICON = "e-format-delete-icon";

        /// <summary>
        /// It holds CSS for format delete button class.
        /// </summary>
        internal const string FORMAT_DELETE_BUTTON = "e-format-delete-button";

        /// <summary>
        /// It holds CSS for selected color class.
        /// </summary>
        internal const string SELECTED_COLOR = "e-selected-color";

        /// <summary>
        /// It holds CSS for dialog header class.
        /// </summary>
        internal const string DIALOG_HEADER = "e-dlg-header";

        /// <summary>
        /// It holds CSS for format apply button class.
        /// </summary>
        internal const string FORMAT_APPLY_BUTTON = "e-format-apply-button";

        /// <summary>
        /// It holds CSS for format cancel button class.
        /// </summary>
        internal const string FORMAT_CANCEL_BUTTON = "e-format-cancel-button";

        /// <summary>
        /// It holds CSS for format round button class.
        /// </summary>
        internal const string FORMAT_ROUND_BUTTON = "e-small e-round";

        /// <summary>
        /// It holds CSS for virtual track div class.
        /// </summary>
        internal const string VIRTUALTRACK_DIV = "e-virtualtrack";

        /// <summary>
        /// It holds CSS for movable content div class.
        /// </summary>
        internal const string MOVABLECONTENT_DIV = "e-movablecontent";

        /// <summary>
        /// It holds CSS for frozen content div class.
        /// </summary>
        internal const string FROZENCONTENT_DIV = "e-frozencontent";

        /// <summary>
        /// It holds CSS for movbale header div class.
        /// </summary>
        internal const string MOVABLEHEADER_DIV = "e-movableheader";

        /// <summary>
        /// It holds CSS for frozen header div class.
        /// </summary>
        internal const string FROZENHEADER_DIV = "e-frozenheader";

        /// <summary>
        /// It holds CSS for defer apply button class.
        /// </summary>
        internal const string DEFER_APPLY_BUTTON = "e-defer-apply-button";

        /// <summary>
        /// It holds CSS for defer cancel button class.
        /// </summary>
        internal const string DEFER_CANCEL_BUTTON = "e-defer-cancel-button";

        /// <summary>
        /// It holds CSS for defer update layout footer class.
        /// </summary>
        internal const string LAYOUT_FOOTER = "e-layout-footer";

        /// <summary>
        /// It holds CSS for cell background selection color class.
        /// </summary>
        internal const string CELL_SELECTED_BGCOLOR = "e-cellselectionbackground";

        /// <summary>
        /// It holds CSS for background selection color class.
        /// </summary>
        internal const string SELECTED_BGCOLOR = "e-selectionbackground";

        /// <summary>
        /// It holds CSS for button layout class.
        /// </summary>
        internal const string BUTTON_LAYOUT = "e-button-layout";

        /// <summary>
        /// It holds CSS for checkbox layout class.
        /// </summary>
        internal const string CHECKBOX_LAYOUT = "e-checkbox-layout";

        /// <summary>
        /// It holds CSS for defer update button class.
        /// </summary>
        internal const string DEFER_UPDATE_BUTTON = "e-defer-update-btn";

        /// <summary>
        /// It holds CSS for header content class.
        /// </summary>
        internal const string HEADERCONTENT = "e-headercontent";

        /// <summary>
        /// It holds CSS for back icon class.
        /// </summary>
        internal const string BACK_ICON = "e-field-list-back-icon";

        /// <summary>
        /// It holds CSS for mobile title header class.
        /// </summary>
        internal const string TITLE_MOBILE_HEADER = "e-title-mobile-header";

        /// <summary>
        /// It holds CSS for mobile title content class.
        /// </summary>
        internal const string TITLE_MOBILE_CONTENT = "e-title-mobile-content";

        /// <summary>
        /// It holds CSS for row value cell class.
        /// </summary>
        internal const string ROW_CELL_CLASS = "e-rowcell";

        /// <summary>
        /// It holds CSS for cell background active color class.
        /// </summary>
        internal const string CELL_ACTIVE_BGCOLOR = "e-active";

        /// <summary>
        /// It holds CSS for expand/collapse icon clicked class.
        /// </summary>
        internal const string SPAN_CLICKED = "e-spanclicked";

        /// <summary>
        /// It holds CSS for row select class.
        /// </summary>
        internal const string ROW_SELECT = "e-rowselect";

        /// <summary>
        /// It holds CSS for grid header div class.
        /// </summary>
        internal const string GRID_HEADER = "e-gridheader";

        /// <summary>
        /// It holds CSS for grid content div class.
        /// </summary>
        internal const string GRID_CONTENT = "e-gridcontent";

        /// <summary>
        /// It holds CSS for grid export element.
        /// </summary>
        internal const string GRID_EXPORT = "e-export";

        /// <summary>
        /// It holds CSS for pivot view export element class.
        /// </summary>
        internal const string PIVOTVIEW_EXPORT = "e-pivotview-export";

        /// <summary>
        /// It holds CSS for pivot view grid element class.
        /// </summary>
        internal const string PIVOTVIEW_GRID = "e-pivotview-grid";

        /// <summary>
        /// It holds CSS for pivot view expand all class.
        /// </summary>
        internal const string PIVOTVIEW_EXPAND = "e-pivotview-expand";

        /// <summary>
        /// It holds CSS for pivot view collapse all class.
        /// </summary>
        internal const string PIVOTVIEW_COLLAPSE = "e-pivotview-collapse";

        /// <summary>
        /// It holds CSS for pivot view group class.
        /// </summary>
        internal const string PIVOTVIEW_GROUP = "e-pivotview-group";

        /// <summary>
        /// It holds CSS for pivot view ungroup class.
        /// </summary>
        internal const string PIVOTVIEW_UN_GROUP = "e-pivotview-ungroup";

        /// <summary>
        /// It holds CSS for grid pdf export element.
        /// </summary>
        internal const string GRID_PDF_EXPORT = "e-pivotview-pdf-export";

        /// <summary>
        /// It holds CSS for grid excel export element.
        /// </summary>
        internal const string GRID_EXCEL_EXPORT = "e-pivotview-excel-export";

        /// <summary>
        /// It holds CSS for grid csv export element.
        /// </summary>
        internal const string GRID_CSV_EXPORT = "e-pivotview-csv-export";

        /// <summary>
        /// It holds CSS for grid png export element.
        /// </summary>
        internal const string GRID_PNG_EXPORT = "e-pivotview-png-export";

        /// <summary>
        /// It holds CSS for grid jpeg export element.
        /// </summary>
        internal const string GRID_JPEG_EXPORT = "e-pivotview-jpeg-export";

        /// <summary>
        /// It holds CSS for grid svg export element.
        /// </summary>
        internal const string GRID_SVG_EXPORT = "e-pivotview-svg-export";

        /// <summary>
        /// It holds CSS for grid load element.
        /// </summary>
        internal const string GRID_LOAD = "e-load-report";

        /// <summary>
        /// It holds CSS for grid new element.
        /// </summary>
        internal const string GRID_NEW = "e-new-report";

        /// <summary>
        /// It holds CSS for grid rename element.
        /// </summary>
        internal const string GRID_RENAME = "e-rename-report";

        /// <summary>
        /// It holds CSS for grid remove element.
        /// </summary>
        internal const string GRID_REMOVE = "e-remove-report";

        /// <summary>
        /// It holds CSS for grid save as element.
        /// </summary>
        internal const string GRID_SAVEAS = "e-saveas-report";

        /// <summary>
        /// It holds CSS for grid save element.
        /// </summary>
        internal const string GRID_SAVE = "e-save-report";

        /// <summary>
        /// It holds CSS for grid sub total menu.
        /// </summary>
        internal const string GRID_SUB_TOTAL = "e-sub-total";

        /// <summary>
        /// It holds CSS for grid grand total menu.
        /// </summary>
        internal const string GRID_GRAND_TOTAL = "e-grand-total";

        /// <summary>
        /// It holds CSS for grid toolbar formatting.
        /// </summary>
        internal const string GRID_FORMATTING = "e-toolbar-formatting";

        /// <summary>
        /// It holds CSS for GRID_TOOLBAR class.
        /// </summary>
        internal const string GRID_TOOLBAR = "e-pivot-toolbar";

        /// <summary>
        /// It holds CSS for GRID_REPORT_LABEL class.
        /// </summary>
        internal const string GRID_REPORT_LABEL = "e-pivotview-report-label";

		/// <summary>
		/// It holds CSS for GRID_REPORT_INPUT class.
		/// </summary>
		internal const string GRID_REPORT_INPUT = "e-pivotview-report-input";

		/// <summary>
		/// It holds CSS for GRID_REPORT_OUTER class.
		/// </summary>
	    internal const string GRID_REPORT_OUTER = "e-report-outer";

		/// <summary>
		/// It holds CSS for GRID_REPORT_DIALOG class.
		/// </summary>
		internal const string GRID_REPORT_DIALOG = "e-pivotview-report-dialog";

        /// <summary>
        /// It holds CSS for toolbar field list class.
        /// </summary>
        internal const string TOOLBAR_FIELDLIST = "e-toolbar-fieldlist";

        /// <summary>
        /// It holds CSS for toolbar grid class.
        /// </summary>
        internal const string TOOLBAR_GRID = "e-toolbar-grid";

        /// <summary>
        /// It holds CSS for pivotchart Type dialog class.
        /// </summary>
        internal const string PIVOT_CHART_TYPE_DIALOG = "e-pivotchart-type-dialog ";

        /// <summary>
        /// It holds CSS for menu icon class.
        /// </summary>
        internal const string MENU_ICON = "e-menu-icon";

        /// <summary>
        /// It holds CSS for toolbar chart class.
        /// </summary>
        internal const string TOOLBAR_CHART = "e-toolbar-chart";

        /// <summary>
        /// It holds CSS for report list drop class.
        /// </summary>
        internal const string REPORT_LIST_DROP = "e-reportlist-drop";

        /// <summary>
        /// It holds CSS for pivot chart class.
        /// </summary>
        internal const string PIVOTCHART = "e-pivotchart";

        /// <summary>
        /// It holds CSS for chart group row class.
        /// </summary>
        internal const string GROUP_CHART_ROW = "e-group-chart-rows";

        /// <summary>
        /// It holds CSS for chart group column class.
        /// </summary>
        internal const string GROUP_CHART_COLUMN = "e-group-chart-columns";

        /// <summary>
        /// It holds CSS for chart group value class.
        /// </summary>
        internal const string GROUP_CHART_VALUE = "e-group-chart-values";

        /// <summary>
        /// It holds CSS for pivot group row class.
        /// </summary>
        internal const string GROUP_PIVOT_ROW = "e-group-pivot-rows";

        /// <summary>
        /// It holds CSS for chart group multi value class.
        /// </summary>
        internal const string GROUP_CHART_MULTI_VALUE = "e-group-chart-multi-values";

        /// <summary>
        /// It holds CSS for chart group accumulation column class.
        /// </summary>
        internal const string GROUP_CHART_ACCUMULATION_COLUMN = "e-group-chart-accumulation-column";

        /// <summary>
        /// It holds CSS for chart group filter class.
        /// </summary>
        internal const string GROUP_CHART_FILTER = "e-group-chart-filters";

        /// <summary>
        /// It holds CSS for chart group value dropdown div class.
        /// </summary>
        internal const string GROUP_CHART_VALUE_DROPDOWN_DIV = "e-group-chart-values-drodown-div";

        /// <summary>
        /// It holds CSS for chart group value dropdown class.
        /// </summary>
        internal const string GROUP_CHART_VALUE_DROPDOWN = "e-group-chart-values-drodown";

        /// <summary>
        /// It holds CSS for chart grouping bar class.
        /// </summary>
        internal const string CHART_GROUPING_BAR_CLASS = "e-chart-grouping-bar";

        /// <summary>
        /// It holds CSS for disable icon class.
        /// </summary>
        internal const string PIVOT_DISABLE_ICON = "e-pivotview-disable-icon";

        /// <summary>
        /// It holds CSS for select icon class.
        /// </summary>
        internal const string PIVOT_SELECT_ICON = "e-pivotview-select-icon";

        /// <summary>
        /// It holds CSS for value header class.
        /// </summary>
        internal const string VALUESHEADER = "e-valuesheader";

        /// <summary>
        /// It holds CSS for ascending icon class.
        /// </summary>
        internal const string ICON_ASC = "e-icon-ascending";

        /// <summary>
        /// It holds CSS for descending icon class.
        /// </summary>
        internal const string ICON_DESC = "e-icon-descending";

        /// <summary>
        /// It holds CSS for grid grouping bar class.
        /// </summary>
        internal const string GRID_GROUPING_BAR_CLASS = "e-pivot-grouping-bar";

        /// <summary>
        /// It holds CSS for MDX query class.
        /// </summary>
        internal const string MDX_QUERY_CLASS = "e-mdx-query";

        /// <summary>
        /// It holds CSS for MDX query content class.
        /// </summary>
        internal const string MDX_QUERY_CONTENT = "e-mdx-query-content";

        /// <summary>
        /// It holds CSS for pivotview mdx dialog class.
        /// </summary>
        internal const string GRID_MDX_DIALOG = "e-pivotview-mdx-dialog";

        /// <summary>
        /// It holds CSS for mdx class.
        /// </summary>
        internal const string GRID_MDX = "e-mdx";

        /// <summary>
        /// It holds the class for dense formatting dialog.
        /// </summary>
        internal const string FORMATTING_DIALOG = "e-pivot-format-dialog";

        /// <summary>
        /// It holds the class for formatting dialog.
        /// </summary>
        internal const string FORMATTING_DIALOG_OUTER = "e-pivot-format-dialog-outer";

        /// <summary>
        /// It holds the class for formatting value lable.
        /// </summary>
        internal const string FORMATTING_VALUE_LABLE = "e-pivot-format-value-lable";

        /// <summary>
        /// It holds the class for formatting value drop.
        /// </summary>
        internal const string FORMATTING_VALUE_DROP = "e-pivot-format-value-drop";

        /// <summary>
        /// It holds the class for formatting div text lable.
        /// </summary>
        internal const string FORMATTING_FORMAT_LABLE = "e-pivot-format-lable";

        /// <summary>
        /// It holds the class for formatting div text drop.
        /// </summary>
        internal const string FORMATTING_FORMAT_DROP = "e-pivot-format-drop";

        /// <summary>
        /// It holds the class for formatting dialog custom format lable.
        /// </summary>
        internal const string FORMATTING_CUSTOM_LABLE = "e-pivot-format-custom-lable";

        /// <summary>
        /// It holds the class for formatting dialog custom format text.
        /// </summary>
        internal const string FORMATTING_CUSTOM_TEXT = "e-pivot-format-custom-text";

        /// <summary>
        /// It holds the class for formatting dialog text symbol lable.
        /// </summary>
        internal const string FORMATTING_SYMBOL_LABLE = "e-pivot-format-symbol-lable";

        /// <summary>
        /// It holds the class for formatting symbol drop down list.
        /// </summary>
        internal const string FORMATTING_SYMBOL_DROP = "e-pivot-format-symbol-drop";

        /// <summary>
        /// It holds the class for formatting grouping lable.
        /// </summary>
        internal const string FORMATTING_GROUPING_LABLE = "e-pivot-format-grouping-lable";

        /// <summary>
        /// It holds the class for formatting grouping drop.
        /// </summary>
        internal const string FORMATTING_GROUPING_DROP = "e-pivot-format-grouping-drop";

        /// <summary>
        /// It holds the class for formatting decimal lable.
        /// </summary>
        internal const string FORMATTING_DECIMAL_LABLE = "e-pivot-format-decimal-lable";

        /// <summary>
        /// It holds the class for formatting decimal drop.
        /// </summary>
        internal const string FORMATTING_DECIMAL_DROP = "e-pivot-format-decimal-drop";

        /// <summary>
        /// It holds the class of pivot formatting toolbar.
        /// </summary>
        internal const string FORMATTING_TOOLBAR = "e-pivot-format-toolbar";

        /// <summary>
        /// It holds the class of pivot formatting table.
        /// </summary>
        internal const string FORMATTING_TABLE = "e-pivot-format-table";

        /// <summary>
        /// It holds the class for formatting number menu dropdown.
        /// </summary>
        internal const string FORMATTING_MENU = "e-pivot-format-menu";

        /// <summary>
        /// It holds the class for formatting number menu dropdown.
        /// </summary>
        internal const string NUMBER_FORMATTING_MENU = "e-pivot-number-format-menu";

        /// <summary>
        /// It holds the class for empty format message.
        /// </summary>
        internal const string EMPTY_FORMAT = "e-pivot-conditional-empty-format";

        /// <summary>
        /// It holds the class for formatting conditional menu dropdown.
        /// </summary>
        internal const string CONDITIONAL_FORMATTING_MENU = "e-pivot-conditional-format-menu";

        /// <summary>
        /// It holds the class for pivot chart inner element.
        /// </summary>
        internal const string PIVOTCHART_INNER = "e-pivotchart-inner";

        /// <summary>
        /// It holds the class for pivotchart type dialog.
        /// </summary>
        internal const string PIVOTCHART_TYPE_DIALOG = "e-pivotchart-type-dialog";

        /// <summary>
        /// It holds the class for format font color picker.
        /// </summary>
        internal const string FORMAT_FONT_COLOR_PICKER = "e-format-font-color-picker";

        /// <summary>
        /// It holds the class for indent div.
        /// </summary>
        internal const string INDENT_DIV = "e-indent-div";

        /// <summary>
        /// It holds the class for first button.
        /// </summary>
        internal const string FIRST_BUTTON = "e-first-btn";

        /// <summary>
        /// It holds the class for last drop indicator.
        /// </summary>
        internal const string DROP_INDICATOR_LAST = "e-drop-indicator-last";

        /// <summary>
        /// It holds the class for filter tab container.
        /// </summary>
        internal const string FILTER_TAB_CONTAINER = "e-filter-tab-container";

        /// <summary>
        /// It holds the class for clear filter icon.
        /// </summary>
        internal const string CLEAR_FILTER_ICON = "e-clear-filter-icon";

        /// <summary>
        /// It holds the class for clear filter button.
        /// </summary>
        internal const string CLEAR_FILTER_BUTTON = "e-clear-filter-button";

        /// <summary>
        /// It holds the class for button groups.
        /// </summary>
        internal const string BUTTON_GROUP = "e-btn-group";

        /// <summary>
        /// It holds CSS for folder cdb element class.
        /// </summary>
        internal const string CDB_FOLDER = "e-folderCDB-icon";

        /// <summary>
        /// It holds CSS for folder cdb element class.
        /// </summary>
        internal const string CDB_FOLDER_OPEN = "e-folderCDB-open-icon";

        /// <summary>
        /// It holds the class for olap editor dialog.
        /// </summary>
        internal const string OLAP_EDITOR_DIALOG_CLASS = "e-olap-editor-dialog";

        /// <summary>
        /// It holds the class for level option container.
        /// </summary>
        internal const string LEVEL_OPTION_CONTAINER = "e-level-option-container";

        /// <summary>
        /// It holds the class for measure option container.
        /// </summary>
        internal const string MEASURE_OPTION_CONTAINER = "e-measure-option-container";

        /// <summary>
        /// It holds the class for condition option container.
        /// </summary>
        internal const string CONDITION_OPTION_CONTAINER = "e-condition-option-container";

        /// <summary>
        /// It holds the class for value field setting.
        /// </summary>
        internal const string VALUE_FIELD_SETTING = "e-value-field-settings";

        /// <summary>
        /// It holds the class for value field name text container.
        /// </summary>
        internal const string VALUE_FIELD_NAME_TEXT_CONTAINER = "e-field-name-text-container";

        /// <summary>
        /// It holds the class for value field option container.
        /// </summary>
        internal const string VALUE_FIELD_OPTION_CONTAINER = "e-field-option-container";

        /// <summary>
        /// It holds the class for value type option container.
        /// </summary>
        internal const string VALUE_TYPE_OPTION_CONTAINER = "e-type-option-container";

        /// <summary>
        /// It holds the class for value base field option container.
        /// </summary>
        internal const string VALUE_BASEFIELD_OPTION_CONTAINER = "e-base-field-option-container";

        /// <summary>
        /// It holds the class for value base item option container.
        /// </summary>
        internal const string VALUE_BASEITEM_OPTION_CONTAINER = "e-base-item-option-container";

        /// <summary>
        /// It holds the class for value type option text.
        /// </summary>
        internal const string VALUE_TYPE_OPTION_TEXT = "e-type-option-text";

        /// <summary>
        /// It holds the class for value base field option text.
        /// </summary>
        internal const string VALUE_BASEFIELD_TEXT = "e-base-field-option-text";

        /// <summary>
        /// It holds the class for value base item option text.
        /// </summary>
        internal const string VALUE_BASEITEM_TEXT = "e-base-item-option-text";

        /// <summary>
        /// It holds the class for metadata title div.
        /// </summary>
        internal const string VALUE_FIELD_DIV_CONTENT = "e-value-field-div-content";

        /// <summary>
        /// It holds the class for meatadata title text.
        /// </summary>
        internal const string VALUE_FIELD_NAME_TITLE = "e-field-name-title";

        /// <summary>
        /// It holds the class for meatadata content div.
        /// </summary>
        internal const string VALUE_FIELD_NAME_CONTENT = "e-field-name-content";

        /// <summary>
        /// It holds the class for caption textbox container.
        /// </summary>
        internal const string VALUE_CAPTION_INPUT_CONTAINER = "e-caption-input-container";

        /// <summary>
        /// It holds the class for clear button for calculted item.
        /// </summary>
        internal const string CALC_OLAP_CLEAR = "e-calc-clear-btn";

        /// <summary>
        /// It holds the css for calculated member element class.
        /// </summary>
        internal const string CALC_MEMBER = "e-calc-member";

        /// <summary>
        /// It holds CSS for calc member attribute cdb header element class.
        /// </summary>
        internal const string ATTRIBUTECDB_ICON = "e-attributeCDB-icon";

        /// <summary>
        /// It holds CSS for cell obtain measure icon class.
        /// </summary>
        internal const string CALC_MEASURE_ICON = "e-calc-measure-icon";

        /// <summary>
        /// It holds CSS for hyperlink cell class.
        /// </summary>
        internal const string HYPERLINK_CELL = "e-hyperlinkcell";

        /// <summary>
        /// It holds CSS for cell obtain dimension icon class.
        /// </summary>
        internal const string CALC_DIMENSION_ICON = "e-calc-dimension-icon";

        /// <summary>
        /// It holds the class for Measure icon class.
        /// </summary>
        internal const string MEASURE_ICON = "e-measure-icon";

        /// <summary>
        /// It holds the class for GTOT icon class.
        /// </summary>
        internal const string GTOT = "e-gtot";

        /// <summary>
        /// It holds the class for STOT icon class.
        /// </summary>
        internal const string STOT = "e-stot";

        /// <summary>
        /// It holds the class for COLSTOT icon class.
        /// </summary>
        internal const string COLSTOT = "e-colstot";

        /// <summary>
        /// It holds CSS for hierarchy header element class.
        /// </summary>
        internal const string HIERARCHYCDB_ICON = "e-hierarchyCDB-icon";

        /// <summary>
        /// It holds CSS for measure header element class.
        /// </summary>
        internal const string MEASUREGROUPCDB_ICON = "e-measureGroupCDB-icon";

        /// <summary>
        /// It holds CSS for CdbTreeItem measure element class.
        /// </summary>
        internal const string MEASURECDB_ICON = "e-measureCDB";

        /// <summary>
        /// It holds CSS for dimension header element class.
        /// </summary>
        internal const string DIMENSIONCDB_ICON = "e-dimensionCDB-icon";

        /// <summary>
        /// It holds CSS for level member element class.
        /// </summary>
        internal const string LEVEL_MEMBERS = "e-level-members";

        /// <summary>
        /// It holds CSS for hierarchy level element class.
        /// </summary>
        internal const string HIERARCHY_LEVEL = "e-hierarchy-level";

        /// <summary>
        /// It holds CSS for named set element class.
        /// </summary>
        internal const string NAMEDSETCDB_ICON = "e-namedSetCDB-icon";

        /// <summary>
        /// It holds CSS for calculated member group class.
        /// </summary>
        internal const string CALC_MEMBERGROUPCDN = "e-calcMemberGroupCDB";

        /// <summary>
        /// It holds CSS for level container class class.
        /// </summary>
        internal const string LEVEL_CONTAINER_CLASS = "e-level-container-class";

        /// <summary>
        /// It holds CSS for OLAP field tree div class.
        /// </summary>
        internal const string CALC_OLAP_TREE_DIV = "e-olap-field-tree-div";

        /// <summary>
        /// It holds CSS for level Drop class.
        /// </summary>
        internal const string LEVEL_DROP_CLASS = "e-level-drop";

        /// <summary>
        /// It holds CSS for field header container class.
        /// </summary>
        internal const string FIELD_HEADER_CONTAINER = "e-field-header-container";

        /// <summary>
        /// It holds CSS for full row class.
        /// </summary>
        internal const string FULL_ROW = "e-fullrow";

        /// <summary>
        /// It holds CSS for previously active node class.
        /// </summary>
        internal const string PREV_ACTIVE_NODE = "e-prev-active-node";

        /// <summary>
        /// It holds CSS for grid header text element class.
        /// </summary>
        internal const string HEADERTEXT = "e-headertext";

        /// <summary>
        /// It holds CSS for stackedheader text element class.
        /// </summary>
        internal const string STACKED_HEADER_TEXT = "e-stackedheadertext";

        /// <summary>
        /// It holds CSS for stackedheader cell div element class.
        /// </summary>
        internal const string STACKED_HEADER_CELL_DIV = "e-stackedheadercelldiv";

        /// <summary>
        /// It holds CSS for sortfilterdiv element class.
        /// </summary>
        internal const string SORT_FILTER_DIV = "e-sortfilterdiv";

        /// <summary>
        /// It holds CSS for sorting icon class.
        /// </summary>
        internal const string VALUE_SORT_ICON = "e-value-sort-icon";

        /// <summary>
        /// It holds CSS for descending.
        /// </summary>
        internal const string SORT_DESCENDING = "e-descending";

        /// <summary>
        /// It holds CSS for excel filter path element.
        /// </summary>
        internal const string EXCEL_FILTER = "e-excelfilter";

        /// <summary>
        /// It holds CSS for ascending.
        /// </summary>
        internal const string SORT_ASCENDING = "e-ascending";

        /// <summary>
        /// It holds CSS for menu container class class.
        /// </summary>
        internal const string MENU_CONTAINER = "e-menu-container";

        /// <summary>
        /// It holds CSS for pivot tooltip element.
        /// </summary>
        internal const string PIVOT_TOOLTIP = "e-pivottooltip-container";

        /// <summary>
        /// It holds CSS for chart type option container class.
        /// </summary>
        internal const string CHART_TYPE_CONTAINER = "e-chart-type-option-container";


        /// <summary>
        /// It holds CSS for chart type option div content class.
        /// </summary>
        internal const string CHART_TYPE_DIV = "e-chart-type-div-content";

        /// <summary>
        /// It holds CSS for pivotTooltip template.
        /// </summary>
        internal const string TOOLTIP_TEMPLATE = "e-pivottooltiptemplate";

        /// <summary>
        /// It holds CSS for multiple axis Container.
        /// </summary>
        internal const string MULTIPLE_AXIS_CONTAINER = "e-multiple-axes-mode-container";

        /// <summary>
        /// It holds CSS for multiple axis title class.
        /// </summary>
        internal const string MULTIPLE_AXIS_TITLE = "e-multiple-axes-mode-text";

        /// <summary>
        /// It holds CSS for pivot view disable Classname.
        /// </summary>
        internal const string PIVOT_HIDE = "e-component-disable";

        /// <summary>
        /// It holds CSS for pivot view visible Classname.
        /// </summary>
        internal const string PIVOT_VISIBLE = "e-component-visible";

        /// <summary>
        /// It holds CSS for Adaptive calculated field radio button Classname.
        /// </summary>
        internal const string ADAPTIVE_CALC_RADIO_BTN = "e-adaptive-calc-radio-btn";

        /// <summary>
        /// It holds the data type as date.
        /// </summary>
        internal const string Date = "date";

        /// <summary>
        /// It holds the data type as time.
        /// </summary>
        internal const string Time = "time";

        /// <summary>
        /// It holds the data type as float.
        /// </summary>
        internal const string Float = "float";

        /// <summary>
        /// It holds the dot value.
        /// </summary>
        internal const string Dot = ".";

        /// <summary>
        /// It holds the string value of "rowHeaders".
        /// </summary>
        internal const string RowHeaders = "rowHeaders";

        /// <summary>
        /// It holds the string value of "columnHeaders".
        /// </summary>
        internal const string ColumnHeaders = "columnHeaders";

        /// <summary>
        /// It holds the string value of "number".
        /// </summary>
        internal const string Number = "number";

        /// <summary>
        /// It holds the string value of "axis".
        /// </summary>
        internal const string Axis = "axis";

        /// <summary>
        /// It holds the string value of "cVal".
        /// </summary>
        internal const string ColumnValue = "cVal";

        /// <summary>
        /// It holds the string value of "rTotalVal".
        /// </summary>
        internal const string RowTotalValue = "rTotalVal";

        /// <summary>
        /// It holds the string value of "cTotalVal".
        /// </summary>
        internal const string ColumnTotalValue = "cTotalVal";

        /// <summary>
        /// It holds the string value of "gTotalVal".
        /// </summary>
        internal const string GrandTotalValue = "gTotalVal";

        /// <summary>
        /// It holds the string value of "PercentageOfGrandTotal".
        /// </summary>
        internal const string Type_PercentageOfGrandTotal = "PercentageOfGrandTotal";

        /// <summary>
        /// It holds the string value of "PercentageOfColumnTotal".
        /// </summary>
        internal const string Type_PercentageOfColumnTotal = "PercentageOfColumnTotal";

        /// <summary>
        /// It holds the string value of "PercentageOfRowTotal".
        /// </summary>
        internal const string Type_PercentageOfRowTotal = "PercentageOfRowTotal";

        /// <summary>
        /// It holds the string value of "grandTotal".
        /// </summary>
        internal const string GrandTotal = "grandTotal";

        /// <summary>
        /// It holds the string value of "PopulationStDev".
        /// </summary>
        internal const string Type_PopulationStDev = "PopulationStDev";

        /// <summary>
        /// It holds the string value of "SampleStDev".
        /// </summary>
        internal const string Type_SampleStDev = "SampleStDev";

        /// <summary>
        /// It holds the string value of "PopulationVar".
        /// </summary>
        internal const string Type_PopulationVar = "PopulationVar";

        /// <summary>
        /// It holds the string value of "SampleVar".
        /// </summary>
        internal const string Type_SampleVar = "SampleVar";

        /// <summary>
        /// It holds the string value of "Sum".
        /// </summary>
        internal const string Type_Sum = "Sum";

        /// <summary>
        /// It holds the string value of "Count".
        /// </summary>
        internal const string Type_Count = "Count";

        /// <summary>
        /// It holds the string value of "Min".
        /// </summary>
        internal const string Type_Min = "Min";

        /// <summary>
        /// It holds the string value of "Max".
        /// </summary>
        internal const string Type_Max = "Max";

        /// <summary>
        /// It holds the string value of "Avg".
        /// </summary>
        internal const string Type_Avg = "Avg";

        /// <summary>
        /// It holds the string value of "Product".
        /// </summary>
        internal const string Type_Product = "Product";

        /// <summary>
        /// It holds the string value of "DistinctCount".
        /// </summary>
        internal const string Type_DistinctCount = "DistinctCount";

        /// <summary>
        /// It holds the string value of "Index".
        /// </summary>
        internal const string Type_Index = "Index";

        /// <summary>
        /// It holds the string value of "Median".
        /// </summary>
        internal const string Type_Median = "Median";

        /// <summary>
        /// It holds the value of calculatedFields is string.
        /// </summary>
        internal const string CalculatedFieldType = "CalculatedField";

        /// <summary>
        /// It holds the string value of "Ascending".
        /// </summary>
        internal const string AscendingOrder = "Ascending";

        /// <summary>
        /// It holds the string value of "None".
        /// </summary>
        internal const string NoneOrder = "None";

        /// <summary>
        /// It holds the string value of "Descending".
        /// </summary>
        internal const string DescendingOrder = "Descending";

        /// <summary>
        /// It holds the value null.
        /// </summary>
        internal const string Null = "null";

        /// <summary>
        /// It holds the value of "Minus".
        /// </summary>
        internal const string Minus = "minus";

        /// <summary>
        /// It holds the value of "Sum".
        /// </summary>
        internal const string Sum = "sum";

        /// <summary>
        /// It holds the value of "subTotal".
        /// </summary>
        internal const string SubTotal = "subTotal";

        /// <summary>
        /// It holds the value of "#DIV/0".
        /// </summary>
        internal const string NonDividableValue = "#DIV/0!";

        /// <summary>
        /// It holds the value of "string".
        /// </summary>
        internal const string String = "string";

        /// <summary>
        /// It holds the value of field placed in row axis.
        /// </summary>
        internal const string Row = "row";

        /// <summary>
        /// It holds the value of field placed in column axis.
        /// </summary>
        internal const string Column = "column";

        /// <summary>
        /// It holds the value of "levelName".
        /// </summary>
        internal const string LevelName = "levelName";

        /// <summary>
        /// It holds the value of grand sum.
        /// </summary>
        internal const string GrandSum = "grand sum";

        /// <summary>
        /// It holds the value of field placed in value axis.
        /// </summary>
        internal const string Value = "value";

        /// <summary>
        /// It holds the value of averages.
        /// </summary>
        internal const string Avg = "avg";

        /// <summary>
        /// It holds the value of comma.
        /// </summary>
        internal const string Comma = ",";

        /// <summary>
        /// It holds the value of percentage.
        /// </summary>
        internal const string Percent = "P";

        /// <summary>
        /// It holds the value of count.
        /// </summary>
        internal const string Count = "count";

        /// <summary>
        /// It holds the value of distinct count.
        /// </summary>
        internal const string DistinctCount = "distinctcount";

        /// <summary>
        /// It holds the value of product.
        /// </summary>
        internal const string Product = "product";

        /// <summary>
        /// It holds the value of population standard deviation.
        /// </summary>
        internal const string PopulationStdDev = "populationstdev";

        /// <summary>
        /// It holds the value of sample standard deviation.
        /// </summary>
        internal const string SampleStdDev = "samplestdev";

        /// <summary>
        /// It holds the value of population variance.
        /// </summary>
        internal const string PopulationVar = "populationvar";

        /// <summary>
        /// It holds the value of sample variance.
        /// </summary>
        internal const string SampleVar = "samplevar";

        /// <summary>
        /// It holds the value of minimum.
        /// </summary>
        internal const string Min = "min";

        /// <summary>
        /// It holds the value of maximum.
        /// </summary>
        internal const string Max = "max";

        /// <summary>
        /// It holds the value of "CalculatedField".
        /// </summary>
        internal const string CalculatedField = "calculatedfield";

        /// <summary>
        /// It holds the value of median.
        /// </summary>
        internal const string Median = "median";

        /// <summary>
        /// It holds the value of "NA".
        /// </summary>
        internal const string NotAvailable = "#N/A";

        /// <summary>
        /// It holds the value of parent.
        /// </summary>
        internal const string Parent = "parent";

        /// <summary>
        /// It holds the value of field placed in column axis.
        /// </summary>
        internal const string Column_Lower = "column";

        /// <summary>
        /// It holds the value of "datetime".
        /// </summary>
        internal const string DateTime = "datetime";

        /// <summary>
        /// It holds the value of Include.
        /// </summary>
        internal const string Include = "Include";

        /// <summary>
        /// It holds the value of Exclude.
        /// </summary>
        internal const string Exclude = "Exclude";

        /// <summary>
        /// It holds the value of pos within allowed operator string.
        /// </summary>
        internal const string Pos = "pos";

        /// <summary>
        /// It holds the value of plus within allowed operator string.
        /// </summary>
        internal const string Plus = "plus";

        /// <summary>
        /// It holds the value of include.
        /// </summary>
        internal const string Include_Lower = "include";

        /// <summary>
        /// It holds the value of exclude.
        /// </summary>
        internal const string Exclude_Lower = "exclude";

        /// <summary>
        /// It holds the value of "format".
        /// </summary>
        internal const string Format = "format";

        /// <summary>
        /// It holds the value of "DataSource".
        /// </summary>
        internal const string DataSource = "DataSource";

        /// <summary>
        /// It holds the value of auto.
        /// </summary>
        internal const string Auto = "auto";

        /// <summary>
        /// It holds the value of "PivotCell".
        /// </summary>
        internal const string Pivot_Cell = "PivotCell";

        /// <summary>
        /// It holds the value of "cell".
        /// </summary>
        internal const string Cell = "cell";

        /// <summary>
        /// It holds the value of "formattedText".
        /// </summary>
        internal const string FormatText = "formattedText";

        /// <summary>
        /// It holds the value of "Total".
        /// </summary>
        internal const string Total = "Total";

        /// <summary>
        /// It holds the value of "Grand Total".
        /// </summary>
        internal const string Grand_Total = "Grand Total";

        /// <summary>
        /// It holds the value of "header".
        /// </summary>
        internal const string Header = "header";

        /// <summary>
        /// It holds the value of white space.
        /// </summary>
        internal const string Space = " ";

        /// <summary>
        /// It holds the value of "CreateConfirm".
        /// </summary>
        internal const string Toolbar_Confirm = "CreateConfirm";

        /// <summary>
        /// It holds the value of NewReport.
        /// </summary>
        internal const string Toolbar_NewReport = "NewReport";

        /// <summary>
        /// It holds the value of new.
        /// </summary>
        internal const string NewReport = "New";

        /// <summary>
        /// It holds the value of "SaveReport".
        /// </summary>
        internal const string Toolbar_SaveReport = "SaveReport";

        /// <summary>
        /// It holds the value of save.
        /// </summary>
        internal const string SaveReport = "Save";

        /// <summary>
        /// It holds the value of SaveAsReport.
        /// </summary>
        internal const string Toolbar_SaveAsReport = "SaveAsReport";

        /// <summary>
        /// It holds the value of saveAs.
        /// </summary>
        internal const string SaveAsReport = "SaveAs";

        /// <summary>
        /// It holds the value of RenameReport.
        /// </summary>
        internal const string Toolbar_RenameReport = "RenameReport";

        /// <summary>
        /// It holds the value of rename.
        /// </summary>
        internal const string RenameReport = "Rename";

        /// <summary>
        /// It holds the value of RemoveReport.
        /// </summary>
        internal const string Toolbar_RemoveReport = "RemoveReport";

        /// <summary>
        /// It holds the value of remove.
        /// </summary>
        internal const string RemoveReport = "Remove";

        /// <summary>
        /// It holds the value of load.
        /// </summary>
        internal const string LoadReport = "Load";

        /// <summary>
        /// It holds the value of empty.
        /// </summary>
        internal const string Toolbar_EmptyReport = "EmptyReport";

        /// <summary>
        /// It holds the value of ReplaceConfirm.
        /// </summary>
        internal const string Toolbar_ReplaceReport = "ReplaceConfirm";

        /// <summary>
        /// It holds the value of MoreOption.
        /// </summary>
        internal const string Aggregate_MoreOption = "MoreOption";

        /// <summary>
        /// It holds the value of PercentageOfParentTotal.
        /// </summary>
        internal const string Aggregate_PercentageOfParentTotal = "PercentageOfParentTotal";

        /// <summary>
        /// It holds the value of PercentageOfDifferenceFrom.
        /// </summary>
        internal const string Aggregate_PercentageOfDifferenceFrom = "PercentageOfDifferenceFrom";

        /// <summary>
        /// It holds the value of DifferenceFrom.
        /// </summary>
        internal const string Aggregate_DifferenceFrom = "DifferenceFrom";

        /// <summary>
        /// It holds the value of LessThan.
        /// </summary>
        internal const string LessThan = "Less Than";

        /// <summary>
        /// It holds the value of LessThanOrEqual.
        /// </summary>
        internal const string LessThanOrEqual = "Less Than Or Equal To";

        /// <summary>
        /// It holds the value of GreaterThan.
        /// </summary>
        internal const string GreaterThan = "Greater Than";

        /// <summary>
        /// It holds the value of GreaterThanOrEqual.
        /// </summary>
        internal const string GreaterThanOrEqual = "Greater Than Or Equal To";

        /// <summary>
        /// It holds the value of equals.
        /// </summary>
        internal const string Equals = "Equals";

        /// <summary>
        /// It holds the value of not equals.
        /// </summary>
        internal const string NotEquals = "Not Equals";

        /// <summary>
        /// It holds the value of between.
        /// </summary>
        internal const string Between = "Between";

        /// <summary>
        /// It holds the value of NotBetween.
        /// </summary>
        internal const string NotBetween = "Not Between";

        /// <summary>
        /// It holds the value of condition.
        /// </summary>
        internal const string Condition = "condition";

        /// <summary>
        /// It holds the value of measure.
        /// </summary>
        internal const string Measure = "measure";

        /// <summary>
        /// It holds the value of condition1.
        /// </summary>
        internal const string ConditionValue1 = "conditionvalue1";

        /// <summary>
        /// It holds the value of condition2.
        /// </summary>
        internal const string ConditionValue2 = "conditionvalue2";

        /// <summary>
        /// It holds the value of entry span.
        /// </summary>
        internal const string ValueSpan = "valuespan";

        /// <summary>
        /// It holds the value of font name.
        /// </summary>
        internal const string FontName = "fontname";

        /// <summary>
        /// It holds the value of font name input.
        /// </summary>
        internal const string FontNameInput = "fontnameinput";

        /// <summary>
        /// It holds the value of font size.
        /// </summary>
        internal const string FontSize = "fontsize";

        /// <summary>
        /// It holds the value of font size input.
        /// </summary>
        internal const string FontSizeInput = "fontsizeinput";

        /// <summary>
        /// It holds the value of font color.
        /// </summary>
        internal const string FontColor = "fontcolor";

        /// <summary>
        /// It holds the value of background color.
        /// </summary>
        internal const string BackgroundColor = "backgroundcolor";

        /// <summary>
        /// It holds the value of value preview.
        /// </summary>
        internal const string ValuePreview = "valuepreview";

        /// <summary>
        /// It holds the value of format div.
        /// </summary>
        internal const string FormatDiv = "formatDiv";

        /// <summary>
        /// It holds the value of outer div.
        /// </summary>
        internal const string OuterDiv = "outerDiv";

        /// <summary>
        /// It holds the value of inner div.
        /// </summary>
        internal const string InnerDiv = "innerDiv";

        /// <summary>
        /// It holds the value of empty format.
        /// </summary>
        internal const string EmptyFormat = "emptyFormat";

        /// <summary>
        /// It holds the value of remove button.
        /// </summary>
        internal const string RemoveButton = "removeButton";

        /// <summary>
        /// It holds the value of value label.
        /// </summary>
        internal const string ValueLabel = "valuelabel";

        /// <summary>
        /// It holds the value of FormatLabel.
        /// </summary>
        internal const string FormatLabel = "formatlabel";

        /// <summary>
        /// It holds the value of CfTable.
        /// </summary>
        internal const string CfTable = "cftable";

        /// <summary>
        /// It holds the value of "Rows".
        /// </summary>
        internal const string Rows = "Rows";

        /// <summary>
        /// It holds the value of "Columns".
        /// </summary>
        internal const string Columns = "Columns";

        /// <summary>
        /// It holds the value of "Values".
        /// </summary>
        internal const string Values = "Values";

        /// <summary>
        /// It holds the value of "Filters".
        /// </summary>
        internal const string Filters = "Filters";

        /// <summary>
        /// It holds the value of "new".
        /// </summary>
        internal const string NEW = "new";

        /// <summary>
        /// It holds the value of "save".
        /// </summary>
        internal const string SAVE = "save";

        /// <summary>
        /// It holds the value of "saveas".
        /// </summary>
        internal const string SAVEAS = "saveas";

        /// <summary>
        /// It holds the value of "rename".
        /// </summary>
        internal const string RENAME = "rename";

        /// <summary>
        /// It holds the value of "remove".
        /// </summary>
        internal const string REMOVE = "remove";

        /// <summary>
        /// It holds the value of "load".
        /// </summary>
        internal const string LOAD = "load";

        /// <summary>
        /// It holds the value of "grid".
        /// </summary>
        internal const string GRID = "grid";

        /// <summary>
        /// It holds the value of "chartmenu".
        /// </summary>
        internal const string CHART_MENU = "chartmenu";

        /// <summary>
        /// It holds the value of "exportmenu".
        /// </summary>
        internal const string EXPORT_MENU = "exportmenu";

        /// <summary>
        /// It holds the value of "subtotalmenu".
        /// </summary>
        internal const string SUBTOTAL_MENU = "subtotalmenu";

        /// <summary>
        /// It holds the value of "grandtotalmenu".
        /// </summary>
        internal const string GRANDTOTAL_MENU = "grandtotalmenu";

        /// <summary>
        /// It holds the value of "formatting".
        /// </summary>
        internal const string CONDITIONAL_FORMAT = "formatting";

        /// <summary>
        /// It holds the value of "numberFormatting".
        /// </summary>
        internal const string NUMBER_FORMAT = "numberFormatting";

        /// <summary>
        /// It holds the value of "formattingmenu".
        /// </summary>
        internal const string FORMAT_MENU = "formattingmenu";

        /// <summary>
        /// It holds the value of "mdxQuery".
        /// </summary>
        internal const string MDXQUERY = "mdxQuery";

        /// <summary>
        /// It holds the value of "fieldlist".
        /// </summary>
        internal const string FIELDLIST = "fieldlist";

        /// <summary>
        /// It holds the value of "formatting_menu".
        /// </summary>
        internal const string FORMAT_MENU_ID = "formatting_menu";

        /// <summary>
        /// It holds the value of "grandtotal_menu".
        /// </summary>
        internal const string GRANDTOTAL_MENU_ID = "grandtotal_menu";

        /// <summary>
        /// It holds the value of "subtotal_menu".
        /// </summary>
        internal const string SUBTOTAL_MENU_ID = "subtotal_menu";

        /// <summary>
        /// It holds the value of "export_menu".
        /// </summary>
        internal const string EXPORT_MENU_ID = "export_menu";

        /// <summary>
        /// It holds the value of "chart_menu".
        /// </summary>
        internal const string CHART_MENU_ID = "chart_menu";

        /// <summary>
        /// It holds the value of "pdf".
        /// </summary>
        internal const string PDF = "pdf";

        /// <summary>
        /// It holds the value of "excel".
        /// </summary>
        internal const string EXCEL = "excel";

        /// <summary>
        /// It holds the value of "csv".
        /// </summary>
        internal const string CSV = "csv";

        /// <summary>
        /// It holds the value of "subtotal".
        /// </summary>
        internal const string SUBTOTAL = "subtotal";

        /// <summary>
        /// It holds the value of "notsubtotal".
        /// </summary>
        internal const string NOT_SUBTOTAL = "notsubtotal";

        /// <summary>
        /// It holds the value of "subtotalrow".
        /// </summary>
        internal const string SUBTOTAL_ROW = "subtotalrow";

        /// <summary>
        /// It holds the value of "subtotalcolumn".
        /// </summary>
        internal const string SUBTOTAL_COLUMN = "subtotalcolumn";

        /// <summary>
        /// It holds the value of "grandtotal".
        /// </summary>
        internal const string GRANDTOTAL = "grandtotal";

        /// <summary>
        /// It holds the value of "notgrandtotal".
        /// </summary>
        internal const string NOT_GRANDTOTAL = "notgrandtotal";

        /// <summary>
        /// It holds the value of "grandtotalrow".
        /// </summary>
        internal const string GRANDTOTAL_ROW = "grandtotalrow";

        /// <summary>
        /// It holds the value of "grandtotalcolumn".
        /// </summary>
        internal const string GRANDTOTAL_COLUMN = "grandtotalcolumn";

        /// <summary>
        /// It holds the value of "grandtotalbottom".
        /// </summary>
        internal const string GRANDTOTAL_BOTTOM = "grandtotalbottom";

        /// <summary>
        /// It holds the value of "grandtotaltop".
        /// </summary>
        internal const string GRANDTOTAL_TOP = "grandtotaltop";

        /// <summary>
        /// It holds the value of "grandtotalposition".
        /// </summary>
        internal const string GRANDTOTAL_POSITION = "grandtotalposition";

        /// <summary>
        /// It holds the value of "numberFormattingMenu".
        /// </summary>
        internal const string NUMBER_FORMAT_OPTION = "numberFormattingMenu";

        /// <summary>
        /// It holds the value of "conditionalFormattingMenu".
        /// </summary>
        internal const string CONDITIONAL_FORMAT_OPTION = "conditionalFormattingMenu";

        /// <summary>
        /// It holds the value of prefix of date group years.
        /// </summary>
        internal const string DATE_GROUP_YEARS = "_date_group_years";

        /// <summary>
        /// It holds the value of prefix of date group quarters.
        /// </summary>
        internal const string DATE_GROUP_QUARTERS = "_date_group_quarters";

        /// <summary>
        /// It holds the value of prefix of date group QuarterYear.
        /// </summary>
        internal const string DATE_GROUP_QUARTERYEAR = "_date_group_quarterYear";

        /// <summary>
        /// It holds the value of prefix of date group months.
        /// </summary>
        internal const string DATE_GROUP_MONTHS = "_date_group_months";

        /// <summary>
        /// It holds the value of prefix of date group days.
        /// </summary>
        internal const string DATE_GROUP_DAYS = "_date_group_days";

        /// <summary>
        /// It holds the value of prefix of date group hours.
        /// </summary>
        internal const string DATE_GROUP_HOURS = "_date_group_hours";

        /// <summary>
        /// It holds the value of prefix of date group minutes.
        /// </summary>
        internal const string DATE_GROUP_MINUTES = "_date_group_minutes";

        /// <summary>
        /// It holds the value of prefix of date group seconds.
        /// </summary>
        internal const string DATE_GROUP_SECONDS = "_date_group_seconds";

        /// <summary>
        /// It holds the value of prefix of date group.
        /// </summary>
        internal const string DATE_GROUP = "_date_group";

        /// <summary>
        /// It holds the value of custom group prefix.
        /// </summary>
        internal const string CUSTOM_GROUP = "_custom_group";

        /// <summary>
        /// It holds the value of custom ungroup prefix.
        /// </summary>
        internal const string CUSTOM_UNGROUP = "_custom_ungroup";

        /// <summary>
        /// It holds the value of Years.
        /// </summary>
        internal const string YEARS = "Years";

        /// <summary>
        /// It holds the value of Quarters.
        /// </summary>
        internal const string QUARTERS = "Quarters";

        /// <summary>
        /// It holds the value of QuarterYear.
        /// </summary>
        internal const string QUARTERYEAR = "QuarterYear";

        /// <summary>
        /// It holds the value of Months.
        /// </summary>
        internal const string MONTHS = "Months";

        /// <summary>
        /// It holds the value of Days.
        /// </summary>
        internal const string DAYS = "Days";

        /// <summary>
        /// It holds the value of Hours.
        /// </summary>
        internal const string HOURS = "Hours";

        /// <summary>
        /// It holds the value of Minutes.
        /// </summary>
        internal const string MINUTES = "Minutes";

        /// <summary>
        /// It holds the value of Seconds.
        /// </summary>
        internal const string SECONDS = "Seconds";

        /// <summary>
        /// It holds the value of class.
        /// </summary>
        internal const string CLASS = "class";

        /// <summary>
        /// It holds the value of style.
        /// </summary>
        internal const string STYLE = "style";

        /// <summary>
        /// It holds the value of displayed in top.
        /// </summary>
        internal const string VERTICAL_ALIGN_TOP = "vertical-align: top;";

        /// <summary>
        /// It holds the value of display: none.
        /// </summary>
        internal const string DISPLAY_NONE = "display : none;";

        /// <summary>
        /// It holds the value of aria-colspan.
        /// </summary>
        internal const string ARIA_COLSPAN = "aria-colspan";

        /// <summary>
        /// It holds the value of aria-colindex.
        /// </summary>
        internal const string ARIA_COLINDEX = "aria-colindex";

        /// <summary>
        /// It holds the value of aria-rowspan.
        /// </summary>
        internal const string ARIA_ROWSPAN = "aria-rowspan";

        /// <summary>
        /// It holds the value of index.
        /// </summary>
        internal const string ARIA_ROWINDEX = "index";

        /// <summary>
        /// It holds the value of rowspan.
        /// </summary>
        internal const string ROWSPAN = "rowspan";

        /// <summary>
        /// It holds the value of colspan.
        /// </summary>
        internal const string COLSPAN = "colspan";

        /// <summary>
        /// It holds the value of custom.
        /// </summary>
        internal const string CUSTOM = "custom";

        /// <summary>
        /// It holds the value of "All Values".
        /// </summary>
        internal const string ALLVALUES = "All Values";

        /// <summary>
        /// It holds the value of column chooser.
        /// </summary>
        internal const string COLUMNCHOOSER = "ColumnChooser";

        /// <summary>
        /// It holds the value of add.
        /// </summary>
        internal const string ADD = "Add";

        /// <summary>
        /// It holds the value of edit.
        /// </summary>
        internal const string EDIT = "Edit";

        /// <summary>
        /// It holds the value of delete.
        /// </summary>
        internal const string DELETE = "Delete";

        /// <summary>
        /// It holds the value of update.
        /// </summary>
        internal const string UPDATE = "Update";

        /// <summary>
        /// It holds the value of cancel.
        /// </summary>
        internal const string CANCEL = "Cancel";

        /// <summary>
        /// It holds the value of Manage Records.
        /// </summary>
        internal const string MANAGERECORDS = "Manage Records";

        /// <summary>
        /// It holds the value of index.
        /// </summary>
        internal const string INDEX = "__index";

        /// <summary>
        /// It holds the value of _update.
        /// </summary>
        internal const string UPDATE_ITEM = "_update";

        /// <summary>
        /// It holds the value of width.
        /// </summary>
        internal const string WIDTH = "width";

        /// <summary>
        /// It holds the value of height.
        /// </summary>
        internal const string HEIGHT = "height";

        /// <summary>
        /// It holds the value of gridWidth.
        /// </summary>
        internal const string GRID_WIDTH = "gridWidth";

        /// <summary>
        /// It holds NaN value.
        /// </summary>
        internal const string NaN = "NaN";

        /// <summary>
        /// It holds the value of png.
        /// </summary>
        internal const string PNG = "png";

        /// <summary>
        /// It holds the value of jpeg.
        /// </summary>
        internal const string JPEG = "jpeg";

        /// <summary>
        /// It holds the value of svg.
        /// </summary>
        internal const string SVG = "svg";

        /// <summary>
        /// It holds the value of dataCaption.
        /// </summary>
        internal const string DATA_CAPTION = "data-caption";

        /// <summary>
        /// It holds the value of dataType.
        /// </summary>
        internal const string DATA_TYPE = "data-type";

        /// <summary>
        /// It holds the value of attributes.
        /// </summary>
        internal const string ATTRIBUTES = "attributes";

        /// <summary>
        /// It holds the value of dataUid.
        /// </summary>
        internal const string DATA_UID = "data-uid";

        /// <summary>
        /// It holds the value of innerHTML.
        /// </summary>
        internal const string INNER_HTML = "innerHTML";

        /// <summary>
        /// It holds the value of title.
        /// </summary>
        internal const string TITLE = "title";

        /// <summary>
        /// It holds the value of top.
        /// </summary>
        internal const string TOP = "top";

        /// <summary>
        /// It holds the value of left.
        /// </summary>
        internal const string LEFT = "left";

        /// <summary>
        /// It holds the value of toolbar context menu id.
        /// </summary>
        internal const string TOOLBAR_MENU = "e-pivot-toolbar-menu";

        /// <summary>
        /// It holds the value of "Add new report".
        /// </summary>
        internal const string ADD_NEW_REPORT = "Add new report";

        /// <summary>
        /// It holds the value of "Save current report".
        /// </summary>
        internal const string SAVE_CURRENT_REPORT = "Save current report";

        /// <summary>
        /// It holds the value of "Save as current report".
        /// </summary>
        internal const string SAVE_AS_CURRENT_REPORT = "Save as current report";

        /// <summary>
        /// It holds the value of "Rename current report".
        /// </summary>
        internal const string RENAME_CURRENT_REPORT = "Rename current report";

        /// <summary>
        /// It holds the value of "Remove current report".
        /// </summary>
        internal const string REMOVE_CURRENT_REPORT = "Remove current report";

        /// <summary>
        /// It holds the value of "Load current report".
        /// </summary>
        internal const string LOAD_CURRENT_REPORT = "Load current report";

        /// <summary>
        /// It holds the value of "Open conditional formatting dialog".
        /// </summary>
        internal const string OPEN_CONDITIONAL_FORMATTING = "Open conditional formatting dialog";

        /// <summary>
        /// It holds the value of "Open number formatting dialog".
        /// </summary>
        internal const string OPEN_NUMBER_FORMATTING = "Open number formatting dialog";

        /// <summary>
        /// It holds the value of "Conditional formatting menu".
        /// </summary>
        internal const string CONDITIONAL_FORMAT_MENU = "Conditional formatting menu";

        /// <summary>
        /// It holds the value of "Number formatting dialog menu".
        /// </summary>
        internal const string NUMBER_FORMAT_MENU = "Number formatting dialog menu";

        /// <summary>
        /// It holds the value of "MDX Query dialog open".
        /// </summary>
        internal const string MDX_QUERY = "MDX Query dialog open";

        /// <summary>
        /// It holds the value of "Table view".
        /// </summary>
        internal const string TABLE_VIEW = "Table view";

        /// <summary>
        /// It holds the value of "Chart view".
        /// </summary>
        internal const string CHART_VIEW = "Chart view";

        /// <summary>
        /// It holds the value of "Multiple Axis".
        /// </summary>
        internal const string MULTIPLE_AXIS = "Multiple Axis";

        /// <summary>
        /// It holds the value of "Show legend".
        /// </summary>
        internal const string SHOW_LEGEND = "Show legend";

        /// <summary>
        /// It holds the value of "PDF export".
        /// </summary>
        internal const string PDF_EXPORT = "PDF export";

        /// <summary>
        /// It holds the value of "Excel export".
        /// </summary>
        internal const string EXCEL_EXPORT = "Excel export";

        /// <summary>
        /// It holds the value of "CSV export".
        /// </summary>
        internal const string CSV_EXPORT = "CSV export";

        /// <summary>
        /// It holds the value of "PNG export".
        /// </summary>
        internal const string PNG_EXPORT = "PNG export";

        /// <summary>
        /// It holds the value of "JPEG export".
        /// </summary>
        internal const string JPEG_EXPORT = "JPEG export";

        /// <summary>
        /// It holds the value of "SVG export".
        /// </summary>
        internal const string SVG_EXPORT = "SVG export";

        /// <summary>
        /// It holds the value of "Hide subtotals".
        /// </summary>
        internal const string HIDE_SUBTOTALS = "Hide subtotals";

        /// <summary>
        /// It holds the value of "Show row subtotals only".
        /// </summary>
        internal const string SHOW_SUBTOTALS_ROW_ONLY = "Show row subtotals only";

        /// <summary>
        /// It holds the value of "Show column subtotals only".
        /// </summary>
        internal const string SHOW_SUBTOTALS_COLUMN_ONLY = "Show column subtotals only";

        /// <summary>
        /// It holds the value of "Show subtotals".
        /// </summary>
        internal const string SHOW_SUBTOTALS = "Show subtotals";

        /// <summary>
        /// It holds the value of "Hide grandtotals".
        /// </summary>
        internal const string HIDE_GRANDTOTALS = "Hide grandtotals";

        /// <summary>
        /// It holds the value of "Show row grandtotals only".
        /// </summary>
        internal const string SHOW_ROW_GRANDTOTALS_ONLY = "Show row grandtotals only";

        /// <summary>
        /// It holds the value of "Show column grandtotals only".
        /// </summary>
        internal const string SHOW_COLUMN_GRANDTOTALS_ONLY = "Show column grandtotals only";

        /// <summary>
        /// It holds the value of "Show grandtotals".
        /// </summary>
        internal const string SHOW_GRANDTOTALS = "Show grandtotals";

        /// <summary>
        /// It holds the value of "Open fieldlist".
        /// </summary>
        internal const string OPEN_FIELDLIST = "Open fieldlist";

        /// <summary>
        /// It holds the value of "Change report".
        /// </summary>
        internal const string REPORT_CHANGE = "Change report";

        /// <summary>
        /// It holds the value of "Initial Loading".
        /// </summary>
        internal const string INITIAL_LOAD = "Initial Loading";

        /// <summary>
        /// It holds the value of "New report added".
        /// </summary>
        internal const string NEW_REPORT_ADDED = "New report added";

        /// <summary>
        /// It holds the value of "Current report saved".
        /// </summary>
        internal const string CURRENT_REPORT_SAVED = "Current report saved";

        /// <summary>
        /// Holds the past-tense text for a finished save-as, placed among the other
        /// completed-action messages such as CURRENT_REPORT_SAVED. It differs from
        /// SAVE_AS_CURRENT_REPORT, which names the action before it runs, only in its first word,
        /// so it is easy to pick the wrong one of the two.
        /// </summary>
        internal const string SAVED_AS_CURRENT_REPORT = "Saved as current report";

        /// <summary>
        /// It holds the value of "Current report renamed .
        /// </summary>
        internal const string CURRENT_REPORT_RENAMED = "Current report renamed ";

        /// <summary>
        /// It holds the value of "Current report removed".
        /// </summary>
        internal const string CURRENT_REPORT_REMOVED = "Current report removed";

        /// <summary>
        /// It holds the value of "Current report loaded".
        /// </summary>
        internal const string CURRENT_REPORT_LOADED = "Current report loaded";

        /// <summary>
        /// It holds the value of "Conditionally formatted".
        /// </summary>
        internal const string CONDITIONAL_FORMATTED = "Conditionally formatted";

        /// <summary>
        /// It holds the value of "Number formatted".
        /// </summary>
        internal const string NUMBER_FORMATTED = "Number formatted";

        /// <summary>
        /// It holds the value of "MDX query copied".
        /// </summary>
        internal const string MDX_QUERY_COPIED = "MDX query copied";

        /// <summary>
        /// It holds the value of "MDX query dialog closed".
        /// </summary>
        internal const string MDX_QUERY_CLOSED = "MDX query dialog closed";

        /// <summary>
        /// It holds the value of "Table view shown".
        /// </summary>
        internal const string TABLE_VIEW_SHOWN = "Table view shown";

        /// <summary>
        /// It holds the value of "Chart view shown".
        /// </summary>
        internal const string CHART_VIEW_SHOWN = "Chart view shown";

        /// <summary>
        /// It holds the value of "PDF exported".
        /// </summary>
        internal const string PDF_EXPORTED = "PDF exported";

        /// <summary>
        /// It holds the value of "Excel exported".
        /// </summary>
        internal const string EXCEL_EXPORTED = "Excel exported";

        /// <summary>
        /// It holds the value of "CSV exported".
        /// </summary>
        internal const string CSV_EXPORTED = "CSV exported";

        /// <summary>
        /// It holds the value of "PNG exported".
        /// </summary>
        internal const string PNG_EXPORTED = "PNG exported";

        /// <summary>
        /// It holds the value of "JPEG exported".
        /// </summary>
        internal const string JPEG_EXPORTED = "JPEG exported";

        /// <summary>
        /// It holds the value of "SVG exported".
        /// </summary>
        internal const string SVG_EXPORTED = "SVG exported";

        /// <summary>
        /// It holds the value of "Subtotals hidden".
        /// </summary>
        internal const string SUBTOTALS_HIDDEN = "Subtotals hidden";

        /// <summary>
        /// It holds the value of "Row subtotals only shown".
        /// </summary>
        internal const string ROW_SUBTOTALS_ONLY_SHOWN = "Row subtotals only shown";

        /// <summary>
        /// It holds the value of "Column subtotals only shown".
        /// </summary>
        internal const string COLUMN_SUBTOTALS_ONLY_SHOWN = "Column subtotals only shown";

        /// <summary>
        /// It holds the value of "Subtotals shown".
        /// </summary>
        internal const string SUBTOTALS_SHOWN = "Subtotals shown";

        /// <summary>
        /// It holds the value of "Grandtotals hidden".
        /// </summary>
        internal const string GRANDTOTALS_HIDDEN = "Grandtotals hidden";

        /// <summary>
        /// It holds the value of "Row grandtotals only shown".
        /// </summary>
        internal const string ROW_GRANDTOTALS_ONLY_SHOWN = "Row grandtotals only shown";

        /// <summary>
        /// It holds the value of "Column grandtotals only shown".
        /// </summary>
        internal const string COLUMN_GRANDTOTALS_ONLY_SHOWN = "Column grandtotals only shown";

        /// <summary>
        /// It holds the value of "Grandtotals shown".
        /// </summary>
        internal const string GRANDTOTALS_SHOWN = "Grandtotals shown";

        /// <summary>
        /// It holds the value of "Fieldlist closed".
        /// </summary>
        internal const string FIELDLIST_CLOSED = "Fieldlist closed";

        /// <summary>
        /// It holds the value of "Report changed".
        /// </summary>
        internal const string REPORT_CHANGED = "Report changed";

        /// <summary>
        /// It holds the value of "Action dropped".
        /// </summary>
        internal const string ACTION_DROPPED = "Action dropped";
    }
}

/*
 * Holds the worksheet ribbon's default tabs, groups and items, applies a developer's visibility,
 * enabled, caption and order settings to them, and merges developer-supplied custom entries in for
 * rendering. The constructor builds the default lists and the id-keyed dictionaries that point at
 * the same objects, so a change made through a dictionary shows up in the lists. Initialize must
 * apply tab, group and item settings before it places custom entries. Those settings passes record
 * explicit orders, and the order-adjustment pass leaves any recorded entry alone. The retrieval
 * methods merge visible defaults with freshly built entries for the custom templates and sort them
 * all by Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Internal controller that manages ribbon tabs, groups, and items (both default and custom).
    /// 
    /// Architecture:
    /// - Default items are defined in internal Lists for fast lookup and uniform handling
    /// - Custom items are stored in parallel Lists
    /// - Provides unified API for user customizations and rendering
    /// - Handles conflict resolution (swapping) during customizations
    /// - Supports dynamic order calculation for both default and custom items
    /// </summary>
    internal class RibbonCustomizationController
    {
        /// <summary>
        /// Reference to the parent SfSpreadsheet component for accessing localization and other services.
        /// </summary>
        private SfSpreadsheet _parent;

        /// <summary>
        /// Dictionary mapping user-provided ribbon item IDs to internal IDs (case-insensitive).
        /// </summary>
        private static readonly Dictionary<string, string> _defaultRibbonItemIds = new(StringComparer.OrdinalIgnoreCase)
        {
            // Home tab – Undo/Redo
            { "undo", "undoButton" },
            { "redo", "redoButton" },

            // Home tab – Clipboard
            { "cut", "cutbutton" },
            { "copy", "copybutton" },
            { "paste", "pastebutton" },

            // Home tab – Number formatting
            { "numberFormat", "numberFormatbutton" },

            // Home tab – Fonts
            { "fontFamily", "fontFamilybutton" },
            { "fontSize", "fontSizebutton" },
            { "bold", "boldbutton" },
            { "italic", "italicbutton" },
            { "underline", "underlinebutton" },
            { "strikethrough", "strikethroughbutton" },
            { "fontColor", "fontcolor" },

            // Home tab – Borders & colors
            { "borderPicker", "borderpicker" },
            { "colorPicker", "colorpicker" },

            // Home tab – Merge & alignment
            { "mergeCell", "mergecellbutton" },
            { "horizontalAlignment", "horizontalAlignmentGroup" },
            { "verticalAlignment", "verticalAlignmentGroup" },
            { "wrapText", "wraptextbutton" },

            // Home tab – Conditional formatting
            { "conditionalFormat", "conditionalFormattingbutton" },

            // Home tab – Clear, sort, find
            { "clear", "clearbutton" },
            { "sort", "Sortbutton" },
            { "find", "findbutton" },

            // Insert tab – Links, images, charts
            { "link", "linkbutton" },
            { "image", "imagebutton" },
            { "chart", "chartbutton" },

            // Chart Design tab – Chart controls
            { "addChartElement", "addchartelementbutton" },
            { "switchrow", "switchrowbutton" },
            { "theme", "themebutton" },
            { "chartType", "charttypebutton" },

            // Formulas tab – Functions & named ranges
            { "insertFunction", "insertfunction" },
            { "calculationOption", "calculationoption" },
            { "calculateSheet", "calculatesheet" },
            { "calculateWorkbook", "calculateworkbook" },
            { "nameManager", "namemanager" },

            // Data tab – Data validation
            { "dataValidation", "dataValidationbutton" },

            // Review tab – Protection
            { "protectSheet", "protectSheetButton" },
            { "protectWorkbook", "protectWorkbookButton" },

            // View tab – Gridlines
            { "gridlines", "gridlinesButton" }
        };

        
        // ============================================================================
        // LIST STORAGE - Direct members (default items)
        // ============================================================================
        
        /// <summary>
        /// List of default ribbon tabs.
        /// </summary>
        private List<SpreadsheetRibbonTab> _ribbonTabs = new List<SpreadsheetRibbonTab>();
        
        /// <summary>
        /// List of default ribbon groups.
        /// </summary>
        private List<SpreadsheetRibbonGroup> _ribbonGroups = new List<SpreadsheetRibbonGroup>();
        
        /// <summary>
        /// List of default ribbon items.
        /// </summary>
        private List<SpreadsheetRibbonItem> _ribbonItems = new List<SpreadsheetRibbonItem>();

        /// <summary>
        /// List of custom ribbon tabs added via AddTab.
        /// </summary>
        private List<SpreadsheetCustomRibbonTab> _customTabs = new List<SpreadsheetCustomRibbonTab>();

        /// <summary>
        /// List of custom ribbon groups added via AddGroup.
        /// </summary>
        private List<SpreadsheetCustomRibbonGroup> _customGroups = new List<SpreadsheetCustomRibbonGroup>();

        /// <summary>
        /// List of custom ribbon items added via AddItem.
        /// </summary>
        private List<SpreadsheetCustomRibbonItem> _customItems = new List<SpreadsheetCustomRibbonItem>();

        
        // ============================================================================
        // TRACKING HASHSETS
        // ============================================================================
        
        /// <summary>
        /// HashSet of item IDs whose IsEnabled state was explicitly set by the user.
        /// Used to determine if an item should be treated as user-enabled during rendering,
        /// even if it's disabled by a specific context (e.g., empty selection).
        /// </summary>
        private HashSet<string> _itemsWithExplicitEnabled = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// HashSet of tab IDs that were manually changed by the user at least once for visibility.
        /// Used to check if IsVisible should apply for tabs.
        /// </summary>
        private HashSet<string> _tabsManuallyChanged = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// HashSet of item IDs that were manually changed by the user at least once.
        /// Used to check if IsVisible should apply.
        /// </summary>
        private HashSet<string> _itemsManuallyChanged = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// HashSet of tab IDs that were customized with Order.
        /// Used to preserve explicit order positions during index adjustment.
        /// </summary>
        private HashSet<string> _tabsWithExplicitOrder = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// HashSet of group IDs that were customized with Order.
        /// Used to preserve explicit order positions during index adjustment.
        /// </summary>
        private HashSet<string> _groupsWithExplicitOrder = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// HashSet of item IDs that were customized with Order.
        /// Used to preserve explicit order positions during index adjustment.
        /// </summary>
        private HashSet<string> _itemsWithExplicitOrder = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        
        // ============================================================================
        // LOOKUP DICTIONARIES
        // ============================================================================
        
        /// <summary>
        /// Dictionary for fast tab lookup by TabId. Used during customization application.
        /// </summary>
        private Dictionary<string, SpreadsheetRibbonTab> _ribbonTabsById = new Dictionary<string, SpreadsheetRibbonTab>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Dictionary for fast group lookup by GroupId. Used during customization application.
        /// </summary>
        private Dictionary<string, SpreadsheetRibbonGroup> _ribbonGroupsById = new Dictionary<string, SpreadsheetRibbonGroup>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Dictionary for fast item lookup by ItemId. Used during customization application.
        /// </summary>
        private Dictionary<string, SpreadsheetRibbonItem> _ribbonItemsById = new Dictionary<string, SpreadsheetRibbonItem>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Dictionary for groups organized by TabId for collision resolution.
        /// </summary>
        private Dictionary<string, List<SpreadsheetRibbonGroup>> _groupsByTabId = new Dictionary<string, List<SpreadsheetRibbonGroup>>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Dictionary for items organized by GroupId for collision resolution.
        /// </summary>
        private Dictionary<string, List<SpreadsheetRibbonItem>> _itemsByGroupId = new Dictionary<string, List<SpreadsheetRibbonItem>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonCustomizationController"/> class.
        /// </summary>
        internal RibbonCustomizationController(SfSpreadsheet parent)
        {
            // The null check has to come before InitializeDefaultRibbon, which reads the parent's
            // Localizer for tab captions. Once construction ends, the default ribbon and all
            // lookups are ready, before Initialize applies any customization.
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
            InitializeDefaultRibbon();
        }

        /// <summary>
        /// Maps a user-provided item ID to the internal item ID.
        /// Returns the original value if no mapping exists.
        /// </summary>
        internal static string GetItemId(string userProvidedId)
        {
            // Null, empty or whitespace input is returned unchanged rather than looked up, because
            // the dictionary would throw on a null key.
            if (string.IsNullOrWhiteSpace(userProvidedId))
            {
                return userProvidedId;
            }

            // The lookup ignores case, so "Bold", "bold" and "BOLD" all give "boldbutton".
            if (_defaultRibbonItemIds.TryGetValue(userProvidedId, out var internalId))
            {
                return internalId;
            }

            // Unknown ids pass through, so a caller may give either the short public name or the
            // internal id itself. "boldbutton" is not a key, so it comes back as "boldbutton",
            // which the item dictionary then finds.
            return userProvidedId;
        }

        /// <summary>
        /// Releases all references held by the controller.
        /// </summary>
        internal void Dispose()
        {
            // Each collection is emptied and its field set to null, so after Dispose any other
            // member of the controller fails on a null reference. The null-conditional Clear calls
            // let Dispose run a second time without failing.
            _parent = null!;
            _ribbonTabs?.Clear();
            _ribbonTabs = null!;
            _ribbonGroups?.Clear();
            _ribbonGroups = null!;
            _ribbonItems?.Clear();
            _ribbonItems = null!;
            _customTabs?.Clear();
            _customTabs = null!;
            _customGroups?.Clear();
            _customGroups = null!;
            _customItems?.Clear();
            _customItems = null!;
            _itemsWithExplicitEnabled?.Clear();
            _itemsWithExplicitEnabled = null!;
            _tabsManuallyChanged?.Clear();
            _tabsManuallyChanged = null!;
            _itemsManuallyChanged?.Clear();
            _itemsManuallyChanged = null!;
            _ribbonTabsById?.Clear();
            _ribbonTabsById = null!;
            _ribbonGroupsById?.Clear();
            _ribbonGroupsById = null!;
            _ribbonItemsById?.Clear();
            _ribbonItemsById = null!;
            _groupsByTabId?.Clear();
            _groupsByTabId = null!;
            _itemsByGroupId?.Clear();
            _itemsByGroupId = null!;
        }

        
        // ============================================================================
        // INITIALIZATION AND DEFAULT ITEMS
        // ============================================================================
        
        /// <summary>
        /// Initializes the default ribbon structure with all tabs, groups, and items.
        /// This method populates the internal lists with default ribbon components.
        /// </summary>
        private void InitializeDefaultRibbon()
        {
            // Initialize tabs
            _ribbonTabs = new List<SpreadsheetRibbonTab>
            {
                new SpreadsheetRibbonTab
                {
                    // Tabs start with the contiguous orders 0 to 6. Groups number from 0 within
                    // their tab and items from 0 within their group. ShiftOrdersInCollection and
                    // the sliding-window allocation both work on these plain integers.
                    TabId = "homeTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Home),
                    Order = 0
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "insertTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Insert),
                    Order = 1
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "formulasTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Formulas),
                    Order = 2
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "dataTab",
                    HeaderText = "Data",
                    Order = 3
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "reviewTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Review),
                    Order = 4
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "viewTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.View),
                    Order = 5
                },
                new SpreadsheetRibbonTab
                {
                    TabId = "chartDesignTab",
                    HeaderText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ChartDesign),
                    Order = 6
                }
            };

            // Initialize groups
            _ribbonGroups = new List<SpreadsheetRibbonGroup>
            {
                // Home tab groups
                new SpreadsheetRibbonGroup { GroupId = "undoRedoGroup", TabId = "homeTab", Order = 0 },
                new SpreadsheetRibbonGroup { GroupId = "clipboardGroup", TabId = "homeTab", Order = 1 },
                new SpreadsheetRibbonGroup { GroupId = "numberFormatGroup", TabId = "homeTab", Order = 2 },
                new SpreadsheetRibbonGroup { GroupId = "fontFamilyGroup", TabId = "homeTab", Order = 3 },
                new SpreadsheetRibbonGroup { GroupId = "fontSizeGroup", TabId = "homeTab", Order = 4 },
                new SpreadsheetRibbonGroup { GroupId = "fontStyleGroup", TabId = "homeTab", Order = 5 },
                new SpreadsheetRibbonGroup { GroupId = "bordersGroup", TabId = "homeTab", Order = 6 },
                new SpreadsheetRibbonGroup { GroupId = "backgroundColorGroup", TabId = "homeTab", Order = 7 },
                new SpreadsheetRibbonGroup { GroupId = "fontAlignmentGroup", TabId = "homeTab", Order = 8 },
                new SpreadsheetRibbonGroup { GroupId = "conditionalFormattingGroup", TabId = "homeTab", Order = 9 },
                new SpreadsheetRibbonGroup { GroupId = "dataOperationsGroup", TabId = "homeTab", Order = 10 },
                
                // Insert tab groups
                new SpreadsheetRibbonGroup { GroupId = "insertGroup", TabId = "insertTab", Order = 0 },
                new SpreadsheetRibbonGroup { GroupId = "chartGroup", TabId = "insertTab", Order = 1 },
                
                // Formulas tab groups
                new SpreadsheetRibbonGroup { GroupId = "insertFunctionsGroup", TabId = "formulasTab", Order = 0 },
                new SpreadsheetRibbonGroup { GroupId = "calculationOptionGroup", TabId = "formulasTab", Order = 1 },
                new SpreadsheetRibbonGroup { GroupId = "manualCalculationGroup", TabId = "formulasTab", Order = 2 },
                new SpreadsheetRibbonGroup { GroupId = "namedRangesGroup", TabId = "formulasTab", Order = 3 },
                
                // Data tab groups
                new SpreadsheetRibbonGroup { GroupId = "dataValidationGroup", TabId = "dataTab", Order = 0 },
                
                // Review tab groups
                new SpreadsheetRibbonGroup { GroupId = "protectionGroup", TabId = "reviewTab", Order = 0 },
                
                // View tab groups
                new SpreadsheetRibbonGroup { GroupId = "viewGroup", TabId = "viewTab", Order = 0 },
                
                // Chart Design tab groups
                new SpreadsheetRibbonGroup { GroupId = "addchartelementGroup", TabId = "chartDesignTab", Order = 0 },
                new SpreadsheetRibbonGroup { GroupId = "switchrowGroup", TabId = "chartDesignTab", Order = 1 },
                new SpreadsheetRibbonGroup { GroupId = "themeGroup", TabId = "chartDesignTab", Order = 2 },
                new SpreadsheetRibbonGroup { GroupId = "charttypeGroup", TabId = "chartDesignTab", Order = 3 }
            };

            // Initialize items
            _ribbonItems = new List<SpreadsheetRibbonItem>
            {
                // Undo/Redo group
                new SpreadsheetRibbonItem { ItemId = "undoButton", GroupId = "undoRedoGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "redoButton", GroupId = "undoRedoGroup", Order = 1 },
                
                // Clipboard group
                new SpreadsheetRibbonItem { ItemId = "cutbutton", GroupId = "clipboardGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "copybutton", GroupId = "clipboardGroup", Order = 1 },
                new SpreadsheetRibbonItem { ItemId = "pastebutton", GroupId = "clipboardGroup", Order = 2 },
                
                // Number Format group
                new SpreadsheetRibbonItem { ItemId = "numberFormatbutton", GroupId = "numberFormatGroup", Order = 0 },
                
                // Font family group
                new SpreadsheetRibbonItem { ItemId = "fontFamilybutton", GroupId = "fontFamilyGroup", Order = 0 },
                
                // Font size group
                new SpreadsheetRibbonItem { ItemId = "fontSizebutton", GroupId = "fontSizeGroup", Order = 0 },
                
                // Font style group
                new SpreadsheetRibbonItem { ItemId = "boldbutton", GroupId = "fontStyleGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "italicbutton", GroupId = "fontStyleGroup", Order = 1 },
                new SpreadsheetRibbonItem { ItemId = "underlinebutton", GroupId = "fontStyleGroup", Order = 2 },
                new SpreadsheetRibbonItem { ItemId = "strikethroughbutton", GroupId = "fontStyleGroup", Order = 3 },
                new SpreadsheetRibbonItem { ItemId = "fontcolor", GroupId = "fontStyleGroup", Order = 4 },
                
                // Borders group
                new SpreadsheetRibbonItem { ItemId = "borderpicker", GroupId = "bordersGroup", Order = 0 },
                
                // Background color group
                new SpreadsheetRibbonItem { ItemId = "colorpicker", GroupId = "backgroundColorGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "mergecellbutton", GroupId = "backgroundColorGroup", Order = 1 },
                
                // Font alignment group
                new SpreadsheetRibbonItem { ItemId = "horizontalAlignmentGroup", GroupId = "fontAlignmentGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "verticalAlignmentGroup", GroupId = "fontAlignmentGroup", Order = 1 },
                new SpreadsheetRibbonItem { ItemId = "wraptextbutton", GroupId = "fontAlignmentGroup", Order = 2 },
                
                // Conditional formatting group
                new SpreadsheetRibbonItem { ItemId = "conditionalFormattingbutton", GroupId = "conditionalFormattingGroup", Order = 0 },
                
                // Data operations group
                new SpreadsheetRibbonItem { ItemId = "clearbutton", GroupId = "dataOperationsGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "Sortbutton", GroupId = "dataOperationsGroup", Order = 1 },
                new SpreadsheetRibbonItem { ItemId = "findbutton", GroupId = "dataOperationsGroup", Order = 2 },
                
                // Insert group
                new SpreadsheetRibbonItem { ItemId = "linkbutton", GroupId = "insertGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "imagebutton", GroupId = "insertGroup", Order = 1 },
                
                // Chart group
                new SpreadsheetRibbonItem { ItemId = "chartbutton", GroupId = "chartGroup", Order = 0 },
                
                // Insert Functions group
                new SpreadsheetRibbonItem { ItemId = "insertfunction", GroupId = "insertFunctionsGroup", Order = 0 },
                
                // Calculation Option group
                new SpreadsheetRibbonItem { ItemId = "calculationoption", GroupId = "calculationOptionGroup", Order = 0 },
                
                // Manual Calculation group
                new SpreadsheetRibbonItem { ItemId = "calculatesheet", GroupId = "manualCalculationGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "calculateworkbook", GroupId = "manualCalculationGroup", Order = 1 },
                
                // Named Ranges group
                new SpreadsheetRibbonItem { ItemId = "namemanager", GroupId = "namedRangesGroup", Order = 0 },
                
                // Data Validation group
                new SpreadsheetRibbonItem { ItemId = "dataValidationbutton", GroupId = "dataValidationGroup", Order = 0 },
                
                // Protection group
                new SpreadsheetRibbonItem { ItemId = "protectSheetButton", GroupId = "protectionGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "protectWorkbookButton", GroupId = "protectionGroup", Order = 1 },
                
                // View group
                new SpreadsheetRibbonItem { ItemId = "gridlinesButton", GroupId = "viewGroup", Order = 0 },
                
                // Chart Design groups
                new SpreadsheetRibbonItem { ItemId = "addchartelementbutton", GroupId = "addchartelementGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "switchrowbutton", GroupId = "switchRowGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "themeButton", GroupId = "themeGroup", Order = 0 },
                new SpreadsheetRibbonItem { ItemId = "charttypebutton", GroupId = "charttypeGroup", Order = 0 }
            };

            // Initialize custom ribbon items
            _customTabs = new List<SpreadsheetCustomRibbonTab>();
            // The custom lists start empty, so the retrieval methods add nothing until Initialize
            // supplies custom entries.
            _customGroups = new List<SpreadsheetCustomRibbonGroup>();
            _customItems = new List<SpreadsheetCustomRibbonItem>();
            
            // Build lookup dictionaries for performance
            BuildLookupDictionaries();
        }

        /// <summary>
        /// Initializes the ribbon customization with user-provided customizations.
        /// Applies the tab, group and item customizations, then adds the custom tabs, groups and items
        /// and adjusts the orders of the default entries around them.
        /// </summary>
        /// <param name="ribbonTabItems">List of tab customizations to apply.</param>
        /// <param name="ribbonGroupItems">List of group customizations to apply.</param>
        /// <param name="ribbonItems">List of item customizations to apply.</param>
        /// <param name="customTabs">List of custom tabs to add to the ribbon.</param>
        /// <param name="customGroups">List of custom groups to add to the ribbon.</param>
        /// <param name="customItems">List of custom items to add to the ribbon.</param>
        internal void Initialize(
            List<SpreadsheetRibbonTab>? ribbonTabItems = null,
            List<SpreadsheetRibbonGroup>? ribbonGroupItems = null,
            List<SpreadsheetRibbonItem>? ribbonItems = null,
            List<SpreadsheetCustomRibbonTab>? customTabs = null,
            List<SpreadsheetCustomRibbonGroup>? customGroups = null,
            List<SpreadsheetCustomRibbonItem>? customItems = null)
        {
            // Apply customizations to existing items
            if (ribbonTabItems != null)
            {
                // Tab, group and item settings are applied before any custom entry is placed. Each
                // settings pass fills the explicit-order sets, and the order-adjustment methods
                // read those sets to decide which defaults they may renumber.
                ApplyTabCustomizations(ribbonTabItems);
            }

            if (ribbonGroupItems != null)
            {
                ApplyGroupCustomizations(ribbonGroupItems);
            }

            if (ribbonItems != null)
            {
                ApplyItemCustomizations(ribbonItems);
            }

            // Add custom tabs
            if (customTabs != null)
            {
                // The caller's list instance is kept, not copied, so the retrieval methods read
                // whatever it holds later. The default tab orders are adjusted only here, once, so
                // entries added to that list afterwards do not move the default tabs.
                _customTabs = customTabs;
                AdjustTabOrders();
            }

            // Add custom groups
            if (customGroups != null)
            {
                // Custom groups replace any earlier set, and then the default groups of each named
                // tab that have no explicit order are moved off the reserved indexes.
                _customGroups = customGroups;
                AdjustGroupOrders();
            }
            
            // Add custom items
            if (customItems != null)
            {
                // Custom items replace any earlier set, and then the default items of each named
                // group that have no explicit order are moved off the reserved indexes.
                _customItems = customItems;
                AdjustItemOrders();
            }
        }

        /// <summary>
        /// Compares two IDs using case-insensitive comparison.
        /// </summary>
        private static bool AreIdsEqual(string? existingId, string? inputId)
        {
            // Null equals only null; otherwise case is ignored, matching the OrdinalIgnoreCase
            // comparers used by every dictionary and set in the class.
            return string.Equals(existingId, inputId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds lookup dictionaries for O(1) access to ribbon items.
        /// This should be called after all default ribbon items are initialized.
        /// </summary>
        private void BuildLookupDictionaries()
        {
            // Clear existing dictionaries
            _ribbonTabsById.Clear();
            // Clearing first means a rebuild after the lists change starts from scratch instead of
            // keeping entries for ids that no longer exist.
            _ribbonGroupsById.Clear();
            _ribbonItemsById.Clear();
            _groupsByTabId.Clear();
            _itemsByGroupId.Clear();

            // Build tab lookup
            foreach (var tab in _ribbonTabs)
            {
                // Tabs with a blank id are left out of the id lookup. If two tabs share an id, the
                // later one in the list wins because the indexer overwrites.
                if (!string.IsNullOrWhiteSpace(tab.TabId))
                {
                    _ribbonTabsById[tab.TabId] = tab;
                }
            }

            // Build group lookup and group-by-tab index
            foreach (var group in _ribbonGroups)
            {
                if (!string.IsNullOrWhiteSpace(group.GroupId))
                {
                    _ribbonGroupsById[group.GroupId] = group;
                }

                // A group goes into the per-tab index under its TabId even when its own GroupId is
                // blank. These index lists hold the same objects as _ribbonGroups, so reordering
                // through them changes the groups the retrieval methods return.
                if (!string.IsNullOrWhiteSpace(group.TabId))
                {
                    if (!_groupsByTabId.TryGetValue(group.TabId, out var list))
                    {
                        list = new List<SpreadsheetRibbonGroup>();
                        _groupsByTabId[group.TabId] = list;
                    }
                    list.Add(group);
                }
            }

            // Build item lookup and item-by-group index
            foreach (var item in _ribbonItems)
            {
                if (!string.IsNullOrWhiteSpace(item.ItemId))
                {
                    _ribbonItemsById[item.ItemId] = item;
                }

                // Items are indexed by GroupId in list order, and the dictionary ignores case, so
                // GroupIds that differ only in case share one list. ReorderItemsInGroup shifts
                // orders only within one of these lists.
                if (!string.IsNullOrWhiteSpace(item.GroupId))
                {
                    if (!_itemsByGroupId.TryGetValue(item.GroupId, out var list))
                    {
                        list = new List<SpreadsheetRibbonItem>();
                        _itemsByGroupId[item.GroupId] = list;
                    }
                    list.Add(item);
                }
            }
        }

        
        // ============================================================================
        // CUSTOMIZATION APPLICATION
        // ============================================================================

        /// <summary>
        /// Applies user customizations to ribbon tabs.
        /// </summary>
        private void ApplyTabCustomizations(List<SpreadsheetRibbonTab> customizations)
        {
            // Each entry is matched to a default tab by TabId without case. Entries with a blank
            // id, or an id that names no default tab, are skipped silently; custom tabs are not in
            // the dictionary and so are never matched here.
            foreach (var input in customizations)
            {
                if (string.IsNullOrWhiteSpace(input.TabId))
                {
                    continue;
                }

                // Try to find the tab by current TabId using dictionary for O(1) lookup
                if (!_ribbonTabsById.TryGetValue(input.TabId, out var existing))
                {
                    continue;
                }

                // Apply User Customization: Update IsVisible only if the tab has not been manually changed.
                if (!_tabsManuallyChanged.Contains(input.TabId))
                {
                    // IsVisible is copied as given whenever the tab is not in the manually-changed
                    // set. An entry listed only to change Order or HeaderText therefore also sets
                    // visibility. A tab marked through MarkTabAsManuallyChanged before Initialize
                    // keeps its current visibility.
                    existing.IsVisible = input.IsVisible;
                }

                // Handle order update and collision resolution
                if (input.Order.HasValue)
                {
                    // Shifting runs while the tab still holds its old order, which keeps it out of
                    // the shifted range. Moving homeTab from 0 to 2 turns insertTab 1 into 0 and
                    // formulasTab 2 into 1, then homeTab takes 2. Setting the new order first
                    // would shift the moved tab as well. Adding the id to _tabsWithExplicitOrder
                    // makes AdjustTabOrders leave this tab's order in place.
                    int? oldOrder = existing.Order;
                    int newOrder = input.Order.Value;

                    // Resolve collision: shift other affected tabs
                    ReorderTabs(oldOrder, newOrder);

                    // Set the new order for this tab
                    existing.Order = newOrder;
                        
                    // Mark this tab as having an explicitly set order
                    _tabsWithExplicitOrder.Add(input.TabId);
                }

                // Update header text if provided
                existing.HeaderText = string.IsNullOrEmpty(input.HeaderText) ? existing.HeaderText : input.HeaderText;
            }
        }

        /// <summary>
        /// Applies user customizations to ribbon groups.
        /// </summary>
        private void ApplyGroupCustomizations(List<SpreadsheetRibbonGroup> customizations)
        {
            // Groups are matched by GroupId only. The id does not pass through GetItemId, which
            // maps item names alone.
            foreach (var input in customizations)
            {
                if (string.IsNullOrWhiteSpace(input.GroupId))
                {
                    continue;
                }

                // Try to find the group by current GroupId using dictionary for O(1) lookup
                if (!_ribbonGroupsById.TryGetValue(input.GroupId, out var existing))
                {
                    continue;
                }

                // Apply User Customization: Always update IsVisible as groups don't have manual changes tracking.
                existing.IsVisible = input.IsVisible;

                // Handle order update and collision resolution
                if (input.Order.HasValue)
                {
                    // Groups have no manually-changed set, so their visibility always comes from
                    // the input entry. Orders shift only among groups with the same TabId. Moving
                    // fontStyleGroup from 5 to 1 in homeTab turns orders 1 to 4 into 2 to 5, and
                    // then the group takes 1.
                    int? oldOrder = existing.Order;
                    int newOrder = input.Order.Value;

                    // Resolve collision: shift other affected groups in the same tab
                    ReorderGroupsInTab(existing.TabId, input.GroupId, oldOrder, newOrder);

                    // Set the new order for this group
                    existing.Order = newOrder;

                    // Mark this group as having an explicitly set order
                    _groupsWithExplicitOrder.Add(input.GroupId);
                }
            }
        }

        /// <summary>
        /// Applies user customizations to ribbon items.
        /// </summary>
        private void ApplyItemCustomizations(List<SpreadsheetRibbonItem> customizations)
        {
            // Item entries may use short public names such as "bold". GetItemId turns them into
            // internal ids, and every later lookup and set entry for the item uses that internal
            // id.
            foreach (var input in customizations)
            {
                if (string.IsNullOrWhiteSpace(input.ItemId))
                {
                    continue;
                }

                // Map user-provided ID to internal ID and lookup using dictionary for O(1) access
                string itemId = GetItemId(input.ItemId);
                // Ids that match no default item are skipped, custom items included, since only
                // default items are in the dictionary.
                if (!_ribbonItemsById.TryGetValue(itemId, out var existing))
                {
                    continue;
                }

                // Apply User Customization: Update IsVisible only if the item has not been manually changed.
                if (!_itemsManuallyChanged.Contains(itemId))
                {
                    // As with tabs, IsVisible is copied from every listed entry unless
                    // UpdateItemVisibility or MarkItemAsManuallyChanged already recorded this
                    // internal id.
                    existing.IsVisible = input.IsVisible;
                }

                // Apply User Customization: Always update IsEnabled when explicitly provided (even if ManuallyChanged has been changed).
                if (input.IsEnabled.HasValue)
                {
                    // IsEnabled is nullable, so only entries that give a value change it. A false
                    // value counts as explicit just as true does: either one adds the internal id
                    // to _itemsWithExplicitEnabled.
                    existing.IsEnabled = input.IsEnabled;
                    _itemsWithExplicitEnabled.Add(itemId);
                }

                // Handle order update and collision resolution
                if (input.Order.HasValue)
                {
                    // Items shift only within their own group's index list, by the same rule as
                    // tabs. Moving italicbutton from 1 to 3 in fontStyleGroup turns
                    // underlinebutton 2 and strikethroughbutton 3 into 1 and 2, and italicbutton
                    // takes 3.
                    int? oldOrder = existing.Order;
                    int newOrder = input.Order.Value;

                    // Resolve collision: shift other affected items in the same group
                    ReorderItemsInGroup(existing.GroupId, itemId, oldOrder, newOrder);

                    // Set the new order for this item
                    existing.Order = newOrder;

                    // Mark this item as having an explicitly set order
                    _itemsWithExplicitOrder.Add(itemId);
                }
            }
        }
        
        /// <summary>
        /// Shifts orders for items in a collection based on a reordering operation.
        /// Items with order values in the range affected by the change are shifted by ±1.
        /// </summary>
        /// <typeparam name="T">Type of items in the collection.</typeparam>
        /// <param name="collection">Collection of items to reorder.</param>
        /// <param name="getOrder">Function to get the order of an item.</param>
        /// <param name="setOrder">Action to set the order of an item.</param>
        /// <param name="oldOrder">Old order position.</param>
        /// <param name="newOrder">New order position.</param>
        private static void ShiftOrdersInCollection<T>(
            List<T> collection,
            Func<T, int?> getOrder,
            Action<T, int> setOrder,
            int? oldOrder,
            int newOrder)
        {
            // Handle the case where the item is not being moved
            if (oldOrder == newOrder)
            {
                // No movement, no shifting needed
                return;
            }

            // With a null oldOrder, both lifted comparisons yield false, so control reaches the
            // else branch, whose range test then fails for every entry. Nothing shifts, and the
            // caller simply assigns the new order. Entries whose own order is null never match
            // either range.
            if (newOrder < oldOrder)
            {
                // Moving left (to a lower index): shift items in range [newOrder, oldOrder) to the right
                foreach (var item in collection
                    .Where(item => getOrder(item) >= newOrder && getOrder(item) < oldOrder)
                    .ToList())
                {
                    // The range [newOrder, oldOrder) excludes the moving entry itself, whose order
                    // is still oldOrder. Moving from 3 to 1 turns 1 and 2 into 2 and 3, leaving
                    // slot 1 for the caller. ToList fixes the matching set before any order is
                    // written, so each match changes exactly once.
                    int? currentOrder = getOrder(item);
                    if (currentOrder.HasValue)
                    {
                        setOrder(item, currentOrder.Value + 1);
                    }
                }
            }
            else
            {
                // Moving right (to a higher index): shift items in range (oldOrder, newOrder] to the left
                foreach (var item in collection
                    .Where(item => getOrder(item) > oldOrder && getOrder(item) <= newOrder)
                    .ToList())
                {
                    // The range (oldOrder, newOrder] likewise excludes the moving entry, so moving
                    // from 1 to 3 turns 2 and 3 into 1 and 2. Orders outside the bounds, and any
                    // gaps, stay as they are, so the result is contiguous only if the input was.
                    int? currentOrder = getOrder(item);
                    if (currentOrder.HasValue)
                    {
                        setOrder(item, currentOrder.Value - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Reorders tabs based on a new order value.
        /// Shifts other tabs to accommodate the reordered tab.
        /// </summary>
        private void ReorderTabs(int? oldOrder, int newOrder)
        {
            // All default tabs share one order space. Custom tabs are not in _ribbonTabs and are
            // never shifted, so a custom tab with the same index as a moved default tab keeps that
            // index. The tie is then settled by the sort in GetAllTabs.
            ShiftOrdersInCollection(
                _ribbonTabs,
                tab => tab.Order,
                (tab, order) => tab.Order = order,
                oldOrder,
                newOrder);
        }

        /// <summary>
        /// Reorders groups within a tab based on a new order value.
        /// Shifts other groups in the same tab to accommodate the reordered group.
        /// </summary>
        private void ReorderGroupsInTab(string? tabId, string? groupId, int? oldOrder, int newOrder)
        {
            // Returning here skips both the shift and the recording below.
            // ApplyGroupCustomizations records the group anyway, so a group given its current
            // order still counts as explicitly ordered.
            if (oldOrder == newOrder || string.IsNullOrWhiteSpace(tabId))
            {
                return;
            }

            // Get all groups in the same tab from dictionary for O(1) lookup
            if (!_groupsByTabId.TryGetValue(tabId, out var groupsInTab))
            {
                // A TabId with no default groups has no index list, so there is nothing to shift.
                return;
            }

            // groupsInTab holds the same objects as _ribbonGroups, so the shifted orders reach
            // GetAllGroups and AdjustGroupOrders without copying back.
            ShiftOrdersInCollection(
                groupsInTab,
                group => group.Order,
                (group, order) => group.Order = order,
                oldOrder,
                newOrder);

            // Mark this group as having an explicitly set order
            if (!string.IsNullOrWhiteSpace(groupId))
            {
                _groupsWithExplicitOrder.Add(groupId);
            }
        }

        /// <summary>
        /// Reorders items within a group based on a new order value.
        /// Shifts other items in the same group to accommodate the reordered item.
        /// </summary>
        private void ReorderItemsInGroup(string? groupId, string? itemId, int? oldOrder, int newOrder)
        {
            // As with groups, no move or a blank group skips the shift here, while
            // ApplyItemCustomizations still records the item.
            if (oldOrder == newOrder || string.IsNullOrWhiteSpace(groupId))
            {
                return;
            }

            // Get all items in the same group from dictionary for O(1) lookup
            if (!_itemsByGroupId.TryGetValue(groupId, out var itemsInGroup))
            {
                return;
            }

            // itemsInGroup shares its objects with _ribbonItems, so the shift updates what
            // GetVisibleItems returns.
            ShiftOrdersInCollection(
                itemsInGroup,
                item => item.Order,
                (item, order) => item.Order = order,
                oldOrder,
                newOrder);

            // Mark this item as having an explicitly set order
            if (!string.IsNullOrWhiteSpace(itemId))
            {
                _itemsWithExplicitOrder.Add(itemId);
            }
        }

        
        // ============================================================================
        // RETRIEVAL METHODS
        // ============================================================================

        /// <summary>
        /// Retrieves all visible tabs including custom tabs, ordered by their Order property.
        /// </summary>
        internal List<SpreadsheetRibbonTab> GetAllTabs()
        {
            // Get visible default tabs from the main list
            var visibleTabs = new List<SpreadsheetRibbonTab>(_ribbonTabs.Count);
            // Default tabs hidden through IsVisible are dropped here but keep their stored orders,
            // so the visible tabs can have gaps in their orders. The sort below needs only
            // relative order.
            for (int i = 0, count = _ribbonTabs.Count; i < count; i++)
            {
                if (_ribbonTabs[i].IsVisible)
                {
                    visibleTabs.Add(_ribbonTabs[i]);
                }
            }

            // Add custom tabs
            var customTabs = new List<SpreadsheetRibbonTab>(_customTabs.Count);
            // Custom tabs are always visible and come after the defaults in the concatenation.
            // Because OrderBy is stable, a custom tab with the same order as a default tab appears
            // after it, and a null order sorts first.
            for (int i = 0, count = _customTabs.Count; i < count; i++)
            {
                // A new tab object is built for each custom tab on every call, with no TabId, so
                // changes made to these objects are not kept. A custom tab without a non-negative
                // Index gets 1000 plus its position in _customTabs, for example 1002 for the third
                // one.
                customTabs.Add(new SpreadsheetRibbonTab
                {
                    HeaderText = string.Empty, // Header text is not used for custom tabs, content is rendered from template
                    Order = _customTabs[i].Index >= 0 ? _customTabs[i].Index : 1000 + i, // Use index or a large number for default order
                    IsVisible = true,
                    IsBuiltIn = false,
                    Template = _customTabs[i].Template
                });
            }

            // Merge and sort by Order
            return visibleTabs.Concat(customTabs).OrderBy(tab => tab.Order).ToList();
        }

        /// <summary>
        /// Retrieves all visible groups for a tab including custom groups, ordered by their Order property.
        /// </summary>
        internal List<SpreadsheetRibbonGroup> GetAllGroups(string? tabId)
        {
            // A blank tab id yields an empty list instead of matching groups whose TabId is also
            // blank or null.
            if (string.IsNullOrWhiteSpace(tabId))
            {
                return new List<SpreadsheetRibbonGroup>();
            }

            // Get visible default groups for this tab
            var defaultGroups = new List<SpreadsheetRibbonGroup>(_ribbonGroups.Count);
            for (int i = 0, count = _ribbonGroups.Count; i < count; i++)
            {
                var group = _ribbonGroups[i];
                // Only visible default groups of the requested tab are kept, with tab ids compared
                // without case.
                if (group.IsVisible && AreIdsEqual(group.TabId, tabId))
                {
                    defaultGroups.Add(group);
                }
            }

            // Add custom groups for this tab
            var customGroups = new List<SpreadsheetRibbonGroup>(_customGroups.Count);
            for (int i = 0, count = _customGroups.Count; i < count; i++)
            {
                var group = _customGroups[i];
                // Custom groups have no visibility setting and are always included. The fallback
                // order 1000 + i counts positions in the whole _customGroups list. With a homeTab
                // group first and an insertTab group second, neither with an index, the insertTab
                // group gets 1001.
                if (AreIdsEqual(group.TabId, tabId))
                {
                    customGroups.Add(new SpreadsheetRibbonGroup
                    {
                        TabId = group.TabId,
                        Order = group.Index >= 0 ? group.Index : 1000 + i, // Use index or a large number for default order
                        IsVisible = true,
                        IsBuiltIn = false,
                        Template = group.Template
                    });
                }
            }

            // Merge and sort by Order
            return defaultGroups.Concat(customGroups).OrderBy(group => group.Order).ToList();
        }

        /// <summary>
        /// Retrieves all items for a group including custom items, ordered by their Order property.
        /// </summary>
        internal List<SpreadsheetRibbonItem> GetVisibleItems(string? groupId)
        {
            if (string.IsNullOrWhiteSpace(groupId))
            {
                return new List<SpreadsheetRibbonItem>();
            }

            // Get default items for this group
            var defaultItems = new List<SpreadsheetRibbonItem>(_ribbonItems.Count);
            for (int i = 0, count = _ribbonItems.Count; i < count; i++)
            {
                // Default items are matched by GroupId without case and returned as the stored
                // objects, so their IsVisible and IsEnabled values travel with them.
                if (AreIdsEqual(_ribbonItems[i].GroupId, groupId) )
                {
                    defaultItems.Add(_ribbonItems[i]);
                }
            }

            // Get custom items for this group
            var customItems = new List<SpreadsheetRibbonItem>(_customItems.Count);
            for (int i = 0, count = _customItems.Count; i < count; i++)
            {
                var item = _customItems[i];
                if (AreIdsEqual(item.GroupId, groupId) )
                {
                    // Each custom item is wrapped in a new object that is visible and enabled,
                    // with Order taken from Index or from 1000 plus its place in _customItems. The
                    // wrapper carries no ItemId, so GetItemById, IsItemEnabledByUser and the item
                    // customizations never reach it.
                    customItems.Add(new SpreadsheetRibbonItem
                    {
                        GroupId = item.GroupId,
                        Order = item.Index >= 0 ? item.Index : 1000 + i, // Use index or a large number for default order
                        IsVisible = true,
                        IsEnabled = true,
                        IsBuiltIn = false,
                        Template = item.Template
                    });
                }
            }

            // Merge and sort by Order
            return defaultItems.Concat(customItems).OrderBy(item => item.Order).ToList();
        }


        /// <summary>
        /// Checks if an item's IsEnabled state was explicitly set by the user.
        /// Used to determine if an item should be treated as user-enabled during rendering,
        /// even if it's disabled by a specific context (e.g., empty selection).
        /// </summary>
        internal bool IsItemEnabledByUser(string itemId)
        {
            // This expects the internal id, because ApplyItemCustomizations records ids after
            // GetItemId mapping. A short name such as "bold" returns false even when "boldbutton"
            // was set.
            if (string.IsNullOrWhiteSpace(itemId))
            {
                return false;
            }

            return _itemsWithExplicitEnabled.Contains(itemId);
        }

        /// <summary>
        /// Retrieves an item by its current ID (includes any applied customizations).
        /// </summary>
        /// <param name="itemId">The current ID of the item.</param>
        /// <returns>The item or null if not found.</returns>
        internal SpreadsheetRibbonItem? GetItemById(string? itemId)
        {
            // Only default items are found, by internal id; short public names are not mapped
            // here.
            if (string.IsNullOrWhiteSpace(itemId))
            {
                return null;
            }

            _ribbonItemsById.TryGetValue(itemId, out var item);
            return item;
        }

        /// <summary>
        /// Updates an item's visibility and marks it as manually changed to prevent overwriting.
        /// </summary>
        /// <param name="itemId">The ID of the item to update.</param>
        /// <param name="isVisible">New visibility state.</param>
        internal void UpdateItemVisibility(string itemId, bool isVisible)
        {
            // The given id is used directly, both for the lookup and for the manually-changed set
            // that ApplyItemCustomizations checks with internal ids. An id that matches nothing
            // changes nothing and is not recorded.
            var item = GetItemById(itemId);
            if (item != null)
            {
                item.IsVisible = isVisible;
                MarkItemAsManuallyChanged(itemId);
            }
        }

        /// <summary>
        /// Retrieves a tab by its current ID.
        /// </summary>
        /// <param name="tabId">The tab ID.</param>
        /// <returns>The tab or null if not found.</returns>
        internal SpreadsheetRibbonTab? GetTabById(string? tabId)
        {
            // The same tab object held in _ribbonTabs is returned, so changes to it affect
            // GetAllTabs. Custom tabs are never found.
            if (string.IsNullOrWhiteSpace(tabId))
            {
                return null;
            }

            _ribbonTabsById.TryGetValue(tabId, out var tab);
            return tab;
        }

        /// <summary>
        /// Finds a tab ID by tab ID or header text.
        /// </summary>
        /// <param name="nameOrId">Tab header text or ID to search for.</param>
        /// <returns>Tab ID or null if not found.</returns>
        internal string? FindTabIdByNameOrId(string? nameOrId)
        {
            if (string.IsNullOrWhiteSpace(nameOrId))
            {
                return null;
            }

            // Check if it's already a TabId using dictionary for O(1) lookup
            if (_ribbonTabsById.TryGetValue(nameOrId, out var tabById))
    {
                // An id match, ignoring case, wins before any caption is compared. The stored
                // TabId is returned with its own casing.
                return tabById.TabId;
            }

            // Search by HeaderText (linear search as no dictionary exists for HeaderText)
            for (int i = 0, count = _ribbonTabs.Count; i < count; i++)
            {
                // Captions are compared against the current HeaderText, localized or customized,
                // without case, and the first tab in list order wins. With the default captions,
                // "data" matches the dataTab caption "Data".
                if (AreIdsEqual(_ribbonTabs[i].HeaderText, nameOrId))
                {
                    return _ribbonTabs[i].TabId;
                }
            }

            return null;
        }

        /// <summary>
        /// Marks a tab as manually changed to prevent user customizations from overwriting it.
        /// Once a tab is marked as ManuallyChanged, user tab visibility customizations will not affect it.
        /// </summary>
        /// <param name="tabId">The tab ID to mark as manually changed.</param>
        internal void MarkTabAsManuallyChanged(string tabId)
        {
            // Marking affects only later ApplyTabCustomizations calls, so it must happen before
            // Initialize to protect a tab's visibility. Blank ids are ignored.
            if (!string.IsNullOrWhiteSpace(tabId))
            {
                _tabsManuallyChanged.Add(tabId);
            }
        }

        /// <summary>
        /// Marks an item as manually changed to prevent user customizations from overwriting it.
        /// Once an item is marked as ManuallyChanged, user item visibility customizations will not affect it.
        /// </summary>
        /// <param name="itemId">The item ID to mark as manually changed.</param>
        internal void MarkItemAsManuallyChanged(string itemId)
        {
            // Ids are stored as given, but ApplyItemCustomizations checks mapped internal ids. The
            // internal form, such as "boldbutton", is therefore the one that protects an item's
            // visibility.
            if (!string.IsNullOrWhiteSpace(itemId))
            {
                _itemsManuallyChanged.Add(itemId);
            }
        }
        
        // ============================================================================
        // DYNAMIC ORDER ADJUSTMENT
        // ============================================================================

        /// <summary>
        /// Adjusts orders of existing tabs to accommodate custom tabs.
        /// This method is called after custom tabs are added.
        /// 
        /// Strategy:
        /// - Identifies order positions already occupied by custom tabs (explicit user orders)
        /// - Allocates adjustable tabs into sequential positions, skipping any occupied by custom indexes
        /// - This ensures custom indexes are always preserved exactly as specified by the user
        /// </summary>
        private void AdjustTabOrders()
        {
            // Only custom tabs with a non-negative Index reserve a slot. The list is sorted
            // ascending, which ApplySlidingWindowAllocation needs in order to walk it with a
            // single pointer.
            var occupiedIndices = _customTabs
                .Where(customTab => customTab.Index >= 0)
                .OrderBy(customTab => customTab.Index)
                .Select(customTab => customTab.Index)
                .OrderBy(index => index)
                .ToList();

            // With no reserved slots, the default orders, including any customized ones, are left
            // untouched.
            if (occupiedIndices.Count == 0)
            {
                return;
            }

            // Default tabs without an explicit order, hidden ones included, are renumbered from 0
            // upward around the reserved slots in their current relative order. Explicitly ordered
            // tabs keep their value even if it equals a reserved slot. With custom indexes 1 and 3
            // and no explicit orders, homeTab through chartDesignTab become 0, 2, 4, 5, 6, 7, 8.
            var adjustableTabs = _ribbonTabs
                .Where(tab => !_tabsWithExplicitOrder.Contains(tab.TabId!))
                .OrderBy(tab => tab.Order)
                .ToList();

            ApplySlidingWindowAllocation(adjustableTabs.Count, occupiedIndices, 
                (idx, order) => adjustableTabs[idx].Order = order);
        }

        /// <summary>
        /// Adjusts orders of existing groups in each tab to accommodate custom groups.
        /// Similar to AdjustTabOrders but scoped per tab.
        /// </summary>
        private void AdjustGroupOrders()
        {
            // Reserved indexes are collected per TabId from custom groups that name a tab and have
            // a non-negative Index, and each tab's list is sorted ascending. Tabs with no such
            // custom group keep their group orders.
            var occupiedIndicesByTabId = _customGroups
                .Where(customGroup => !string.IsNullOrWhiteSpace(customGroup.TabId) && customGroup.Index >= 0)
                .GroupBy(customGroup => customGroup.TabId!)
                .ToDictionary(
                    group => group.Key,
                    group => group.OrderBy(customGroup => customGroup.Index).Select(customGroup => customGroup.Index).OrderBy(index => index).ToList()
                );

            foreach (var kvp in occupiedIndicesByTabId)
            {
                var tabId = kvp.Key;
                var occupiedIndices = kvp.Value;
                if (occupiedIndices.Count == 0)
                {
                    continue;
                }

                // Within one tab, default groups without an explicit order are renumbered around
                // that tab's reserved indexes. A custom group at 0 in insertTab turns insertGroup
                // 0 and chartGroup 1 into 1 and 2.
                var adjustableGroups = _ribbonGroups
                    .Where(group => AreIdsEqual(group.TabId!, tabId) && !_groupsWithExplicitOrder.Contains(group.GroupId!))
                    .OrderBy(group => group.Order)
                    .ToList();

                ApplySlidingWindowAllocation(adjustableGroups.Count, occupiedIndices, 
                    (idx, order) => adjustableGroups[idx].Order = order);
            }
        }

        /// <summary>
        /// Adjusts orders of existing items in each group to accommodate custom items.
        /// Similar to AdjustTabOrders but scoped per group.
        /// </summary>
        private void AdjustItemOrders()
        {
            // Reserved indexes are collected per GroupId from custom items that name a group and
            // have a non-negative Index. Groups with no such custom item keep their item orders.
            var occupiedIndicesByGroupId = _customItems
                .Where(customItem => !string.IsNullOrWhiteSpace(customItem.GroupId) && customItem.Index >= 0)
                .GroupBy(customItem => customItem.GroupId!)
                .ToDictionary(
                    group => group.Key,
                    group => group.OrderBy(customItem => customItem.Index).Select(customItem => customItem.Index).OrderBy(index => index).ToList()
                );

            foreach (var kvp in occupiedIndicesByGroupId)
            {
                var groupId = kvp.Key;
                var occupiedIndices = kvp.Value;
                if (occupiedIndices.Count == 0)
                {
                    continue;
                }

                // A custom item at index 1 in clipboardGroup leaves cutbutton at 0 and moves
                // copybutton and pastebutton to 2 and 3.
                var adjustableItems = _ribbonItems
                    .Where(item => AreIdsEqual(item.GroupId!, groupId) && !_itemsWithExplicitOrder.Contains(item.ItemId!))
                    .OrderBy(item => item.Order)
                    .ToList();

                ApplySlidingWindowAllocation(adjustableItems.Count, occupiedIndices, 
                    (idx, order) => adjustableItems[idx].Order = order);
            }
        }

        /// <summary>
        /// Performs standard index allocation using a sliding window that avoids collisions 
        /// with pre-allocated occupied indices from custom indices.
        /// </summary>
        private static void ApplySlidingWindowAllocation(int itemCount, List<int> occupiedIndices, Action<int, int> setOrder)
        {
            // adjustableIndex walks the entries being renumbered, occupiedPtr walks the sorted
            // reserved slots, and currentOrder is the next candidate order. All three only grow,
            // so each loop makes a single pass.
            int adjustableIndex = 0;
            int occupiedPtr = 0;
            int currentOrder = 0;

            while (adjustableIndex < itemCount)
            {
                // The inner loop steps over a run of consecutive reserved slots, so reserved 1 and
                // 2 together push the next entry from 1 to 3. Reserved slots past the last
                // assigned order are never reached and stay free for the custom entries.
                while (occupiedPtr < occupiedIndices.Count && currentOrder == occupiedIndices[occupiedPtr])
                {
                    currentOrder++;
                    occupiedPtr++;
                }

                // Trace with three entries and reserved [0, 2]. Order 0 is reserved, so entry 0
                // gets 1. Order 2 is reserved, so entry 1 gets 3, and entry 2 gets 4. The custom
                // entries then sort into 0 and 2.
                setOrder(adjustableIndex, currentOrder);

                currentOrder++;
                adjustableIndex++;
            }
        }
    }
}

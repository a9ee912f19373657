/*
 * Holds the Ribbon's bridge to the browser: the props dictionary sent to the script, local storage
 * persistence of the layout, overflow popup event handling, and the JSInvokable callbacks the
 * script uses after it measures the ribbon. The callbacks find tabs, groups, collections and items
 * by ID, through GetItem or by walking Tabs, and set their overflow, shrink, size or collapsed
 * flags. They add keytips for content that moved into overflow and then either push the keytip
 * data back or re-render through RefreshComponent. Bulk callbacks put off the re-render until one
 * call at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Ribbon.Internal;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// The Ribbon component displays over the top of an application window, separated into tabs and groups with a collection of related commands.
    /// 
    /// Allowing developers to arrange many user interface controls in a compact area to keep the minimum space for the contents on screen.
    /// </summary>
    /// <example>
    /// <code lang="render">
    /// <![CDATA[
    /// @using Syncfusion.Blazor.Ribbon;
    /// @using Syncfusion.Blazor.SplitButtons;
    /// <SfRibbon>
    ///     <RibbonTabs>
    ///         <RibbonTab Id="hometab" HeaderText="HOME">
    ///             <RibbonGroups>
    ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
    ///                     <RibbonCollections>
    ///                         <RibbonCollection>
    ///                             <RibbonItems>
    ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
    ///                             </RibbonItems>
    ///                         </RibbonCollection>
    ///                     </RibbonCollections>
    ///                 </RibbonGroup>
    ///             </RibbonGroups>
    ///         </RibbonTab>
    ///     </RibbonTabs>
    /// </SfRibbon>
    /// @code {
    ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
    ///         Content = "Paste",
    ///         IconCss = "e-icons e-paste-2",
    ///         Items = new List<ItemModel>()
    ///         {
    ///             new ItemModel(){Text="Keep Source Format"},
    ///             new ItemModel(){Text="Merge Format"},
    ///             new ItemModel(){Text="Keep Text Only"},
    ///         }
    ///     };
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public partial class SfRibbon : SfBaseComponent
    {
        /// <summary>
        /// To handle layout switcher keydown event.
        /// </summary>
        /// <param name="e">Keyboard event args.</param>
        private async Task HandleLayoutSwitcherKeyDown(KeyboardEventArgs e)
        {
            // Only Enter toggles from the keyboard. The switcher span has tabindex 0 and role
            // button, so it can take focus.
            if (e.Key == "Enter")
            {
                await ToggleLayout().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Collects the Ribbon properties that are passed to the client side.
        /// </summary>
        /// <returns>Returns the Ribbon client properties.</returns>
        internal Dictionary<string, object> GetRibbonProps()
        {
            // Builds the full client state. An empty RibbonTab stands for an out-of-range
            // selection, so the script always receives an object for the tab.
            RibbonTab? tab = Tabs.Count > 0 && SelectedTab >= 0 && SelectedTab < Tabs.Count ? Tabs[SelectedTab] : null;
            return new Dictionary<string, object>() {
                {"dataId", dataId ?? string.Empty },
                {"activeLayout", ActiveLayout.ToString() },
                {"tab", tab ?? new RibbonTab() },
                {"selectedTab", SelectedTab },
                {"tabsLength", Tabs.Count },
                {"enableRtl", SyncfusionService.options.EnableRtl },
                {"directKeyTips", DirectKeyTips },
                {"tabIndexBasedKeyTips", TabIndexBasedKeyTips },
                {"enableKeyTips", EnableKeyTips }
            };
        }
        /// <summary>
        /// To update DirectKeyTips and TabIndexBasedKeyTips data.
        /// </summary>
        internal async Task UpdateKeyTipData()
        {
            // Sends only the keytip dictionaries, used after ToggleOverflowDropDown has added
            // overflow keytips.
            await UpdateRibbonClientProps(new Dictionary<string, object>() {
               {"dataId", dataId ?? string.Empty },
               {"directKeyTips", DirectKeyTips},
                {"tabIndexBasedKeyTips", TabIndexBasedKeyTips },
            }).ConfigureAwait(true);
        }
        /// <summary>
        /// Trigger while property changes.
        /// </summary>
        internal async Task OnPropertyChangeHandler()
        {
            // Only an ActiveLayout change reacts here, by resetting overflow flags and switching
            // item sizes.
            if (((Dictionary<string, object>)PropertyChanges).ContainsKey(nameof(ActiveLayout)) && Tabs != null)
            {
                await HandleLayoutClick(true).ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Used to pass dataId and active layout to JS.
        /// </summary>
        internal async Task UpdatePersistData()
        {
            // The stored value is a map with one entry, serialized as {"activeLayout":"Classic"}
            // under the ribbon ID.
            Dictionary<string, string> data = new Dictionary<string, string> {
                { "activeLayout", this.ActiveLayout.ToString() }
                };
            await SetLocalStorage(ID, data).ConfigureAwait(true);
        }

        /// <summary>
        /// Retrieves and deserializes an object from the browser's local storage using the specified key.
        /// </summary>
        /// <typeparam name="T">The expected return type.</typeparam>
        /// <param name="persistId">The key to retrieve the item from local storage.</param>
        /// <returns>The deserialized object of type <typeparamref name="T"/>, or <c>default</c> if item is missing or invalid.</returns>
        internal async Task<T?> GetLocalStorage<T>(string persistId)
        {
            try
            {
                // Reads the raw string through the script's localStorage. Missing or empty values
                // return default, which HandlePersistence treats as first use.
                string? storedValue = await InvokeMethod<string?>("localStorage.getItem", false, new object[] { persistId }).ConfigureAwait(true);

                if (string.IsNullOrEmpty(storedValue))
                {
                    return default;
                }

                // Deserializes with default options, which match the ones SetLocalStorage
                // serializes with.
                return JsonSerializer.Deserialize<T>(storedValue);
            }
            catch (JsonException ex)
            {
                // Bad JSON is logged and treated as missing, so initialization continues with the
                // current layout.
                Console.WriteLine($"[Warning] Failed to deserialize local storage value for key '{persistId}': {ex.Message}");
                return default;
            }
            catch (ArgumentNullException ex)
            {
                Console.WriteLine($"[Error] Invalid argument passed: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Serializes an object to JSON and stores it in the browser's local storage.
        /// </summary>
        /// <param name="persistId">The key to store the item in local storage.</param>
        /// <param name="value">The object to serialize and store.</param>
        internal async Task SetLocalStorage(string persistId, object value)
        {
            // Serialized with default options, so the keys keep their exact casing.
            string serializedValue = JsonSerializer.Serialize(value);
            await InvokeMethod("window.localStorage.setItem", new object[] { persistId, serializedValue }).ConfigureAwait(true);
        }
        #region Event
        /// <summary>
        /// Used to handle `OverflowPopupOpening` and `OverflowPopupClosing` events.
        /// </summary>
        /// <param name="args">Allows to cancel the popup opening and closing event.</param>
        /// <param name="callback">The event callback that needs to be triggered.</param>
        /// <param name="canOverflowDDBClose">If it is true, then dropdwon won't close on document click.</param>
        internal async static Task HandleOverflowPopupBeforeOpenClose(BeforeOpenCloseMenuEventArgs args, EventCallback<OverflowPopupEventArgs> callback, bool canOverflowDDBClose = false)
        {
            // Without a handler the outcome depends only on canOverflowDDBClose.
            bool isCancel = false;

            if (callback.HasDelegate)
            {
                var overflowEventArgs = new OverflowPopupEventArgs
                {
                    Cancel = false
                };

                await callback.InvokeAsync(overflowEventArgs).ConfigureAwait(true);
                isCancel = overflowEventArgs.Cancel;
            }

            // A handler's Cancel wins; otherwise canOverflowDDBClose decides. For example, a
            // handler that leaves Cancel false with the flag true gives Cancel true and the popup
            // stays; no handler with the flag false lets the popup proceed.
            args.Cancel = isCancel ? isCancel : canOverflowDDBClose;
        }
        /// <summary>
        /// To bind or unbind document click for popup closing.
        /// </summary>
        /// <param name="targetId">Need dropdown instance id.</param>
        /// <param name="popupId">Need dropdown popup id.</param>
        /// <param name="shouldRemoveListener">Boolean value to unbind document click.</param>
        internal async Task HandleDocClickListenerForOverflowPopup(string targetId, string popupId, bool shouldRemoveListener = false)
        {
            // The script adds or removes a document click listener tied to the target and popup
            // IDs, according to shouldRemoveListener.
            await InvokeMethod("sfBlazor.Ribbon.bindOrUnbindOverflowClick", new object[] { new Dictionary<string, object>() {
                              {"dataId", dataId ?? string.Empty },
                               { "shouldRemoveListener", shouldRemoveListener},
                               { "popupId", popupId},
                               {"targetId",targetId }
                            }
            }).ConfigureAwait(true);
        }
        /// <summary>
        /// To bind or unbind document keyDown for popup control handling.
        /// </summary>
        /// <param name="shouldRemoveListener">Boolean value to unbind document click.</param>
        /// <param name="isFilemenu">Specifies whether its filemenu or not.</param>
        internal async Task ControlPopupKeyboardEvent(bool shouldRemoveListener = false, bool isFilemenu = false)
        {
            // Does the same for keyboard handling while a popup is open, and tells the script
            // whether the popup is the file menu.
            await InvokeMethod("sfBlazor.Ribbon.bindOrUnbindOverflowKeyDown", new object[] { new Dictionary<string, object>() {
                              {"dataId", dataId ?? string.Empty },
                               { "shouldRemoveListener", shouldRemoveListener},
                               { "isFilemenu", isFilemenu },
                            }
            }).ConfigureAwait(true);
        }
        #endregion

        /// <summary>
        /// To update the given ribbon items & collection as shrinkable item using ID in JS
        /// </summary>
        /// <param name="isShrinkable">Enable/Disable shrink behavior for Collection/Item</param>
        /// <param name="itemIds">Id of items that requires shrinking</param>
        /// <param name="collectionId">Id of collection that Require shrinking</param>
        /// <returns></returns>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task UpdateShrinkable(bool isShrinkable, List<string>? itemIds, List<string>? collectionId)
        {
            // Item IDs take priority: collection IDs are used only when no item IDs are given.
            // Unknown IDs are skipped.
            if(itemIds != null && itemIds.Count > 0)
            {
                foreach (var itemId in itemIds)
                {
                    RibbonItem? item = GetItem(itemId);
                    if (item != null)
                    {
                        item.IsShrinkableItem = isShrinkable;
                    }
                }
            }
            else if(collectionId != null && collectionId.Count > 0)
            {
                foreach(var collectionIds in collectionId)
                {
                    var (collection, _, _) = GetCollectionHierarchy(collectionIds);
                    if (collection != null)
                    {
                        collection.IsShrinkableCollection = isShrinkable;
                    }
                }
            }
        }
        /// <summary>
        /// To update item size in JS.
        /// </summary>
        /// <param name="itemIds">Item ids that needs to be updated.</param>
        /// <param name="size">Current item size.</param>
        /// <returns></returns>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task UpdateItemSize(List<string> itemIds, RibbonItemSize size)
        {
            // An empty or null list does nothing. Otherwise the resize flag and the cleared
            // visited set make the next tab change show the skeleton, since the stored sizes have
            // changed.
            if (itemIds == null || itemIds.Count == 0)
            {
                return;
            }
            isItemsResized = true;
            VisitedTabs.Clear(); //CLears visited tabs to render skeleton if tab change
            foreach (var item in itemIds)
            {
                RibbonItem? resizeItem = GetItem(item);
                if(resizeItem != null)
                {
                    resizeItem.UpdateItemSize(size);
                }
            }
        }

        /// <summary>
        /// Updates the hidden items in gallery popup.
        /// </summary>
        /// <param name="galleryItemIds">Contains list of hidden items ID.</param>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void UpdateGalleryHiddenItems(List<string> galleryItemIds)
        {
            // Replaces the whole list with the one the script reports.
            this.hiddenGalleryItems = galleryItemIds;
        }
        /// <summary>
        /// Invokes the popup event callback to trigger `PopupClosing` event.
        /// </summary>
        /// <param name="args">Document click event args.</param>
        /// <param name="itemId">Gallery item ID.</param>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task<bool> GalleryPopupDocumentClickHandler(MouseEventArgs args, string itemId)
        {
            // Returns the PopupClosing handler's Cancel value to the script. It is false when the
            // item or the handler is missing. Unless cancelled, the script closes the popup, and
            // the gallery is told so.
            var item = GetItem(itemId);
            if (item == null)
            {
                return false;
            }
            var popupClosing = item.GallerySettings.PopupClosing;
            if (popupClosing.HasDelegate)
            {
                var popupEventArgs = new GalleryPopupCloseEventArgs
                {
                    Cancel = false
                };
                await popupClosing.InvokeAsync(popupEventArgs).ConfigureAwait(true);
                if (popupEventArgs.Cancel)
                {
                    return true;
                }
            }
            OnGalleryPopupCloseFromDocumentClick?.Invoke(itemId);
            return false;
        }
        /// <summary>
        /// Updates the loading state based on active tab change.
        /// </summary>
        /// <param name="isLoad">Boolean value to enable/disable loading state.</param>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task UpdateLoadingState(bool isLoad)
        {
            // The script drives the overlay here. When loading ends, the current tab is marked
            // visited, so returning to it skips the skeleton.
            this.IsLoading = isLoad;
            if (!isLoad && SelectedTab >= 0 && SelectedTab < Tabs.Count) { VisitedTabs.Add(SelectedTab); }
            await RefreshComponent().ConfigureAwait(true);
        }

        /// <summary>
        /// Updates the `IsBackstageVisible` property when document click occurs.
        /// </summary>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async void UpdateBackstageClosingState()
        {
            // Passes the document click on to whoever subscribed to
            // OnBackstageCloseFromDocumentClick; nothing happens without a subscriber.
            this.OnBackstageCloseFromDocumentClick?.Invoke();
        }

        /// <summary>
        /// Updates the dropdown popup closing state when document click occurs.
        /// </summary>
        /// <param name="targetId">Dropdown ID</param>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async void UpdateDropdownPopupClosingState(string targetId)
        {
            // Looks up the dropdown in group overflow, then overall overflow, then the classic
            // group dropdowns of the current content. It is toggled only when its popup is
            // rendered, so a closed popup is not opened.
            if (groupOverflowDdbRefs.TryGetValue(targetId, out var sfDropDownButton)
                || overallOverflowDdbRefs.TryGetValue(targetId, out sfDropDownButton)
                || (ribbonContent != null && ribbonContent.classicGroupDDBRefs.TryGetValue(targetId, out sfDropDownButton)))
            {
                if (sfDropDownButton != null && sfDropDownButton.renderPopup)
                {
                    sfDropDownButton.Toggle();
                }
            }
        }
        /// <summary>
        /// Toggles the given overflow dropdowns in bulk
        /// </summary>
        /// <param name="overflowDropdownParamsJson">Contains OverflowDropdownParams as json string</param>
        /// <returns></returns>
        [JSInvokable]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task ToggleOverflowDropdownsInBulk(string overflowDropdownParamsJson)
        {
            // An empty payload throws rather than being ignored.
            if (string.IsNullOrEmpty(overflowDropdownParamsJson))
            {
                throw new ArgumentNullException(nameof(overflowDropdownParamsJson), "The parameter cannot be null or empty.");
            }

            // The JSON is read case-insensitively into a list of value, group, item and isItem
            // entries. An empty list throws. Each entry is applied without its own refresh, and
            // one render follows at the end.
            var overflowParamsList = JsonSerializer.Deserialize<List<OverflowDropdownParams>>(overflowDropdownParamsJson, SerializingOptions);

            if (overflowParamsList == null || overflowParamsList.Count == 0)
            {
                throw new InvalidOperationException("Deserialization failed or the list is empty.");
            }
            foreach (var item in overflowParamsList)
            {
                await ToggleOverflowDropDown(item.Value, item.GroupId, item.ItemId, item.IsItem, isBulkUpdate: true).ConfigureAwait(true);
            }
            await RefreshComponent().ConfigureAwait(true);
        }


        /// <summary>
        /// Toggles the overflow dropdown based on the passed parameters.
        /// </summary>
        /// <param name="value">Contains the value whether isCollapsed or overflow item.</param>
        /// <param name="groupId">Contains group ID.</param>
        /// <param name="itemId">Contains item ID.</param>
        /// <param name="isItem">Defines weather the value is either isOverflowItem or iscolapsed.</param>
        /// <param name="isBulkUpdate">If the value is true the component wont refresh.</param>
        /// <returns></returns>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task ToggleOverflowDropDown(bool value, string groupId, string itemId, bool isItem, bool isBulkUpdate)
        {
            // Walks every tab and group looking for groupId. A non-empty itemId means an item
            // moved into or out of overflow; an empty one means the group's collapsed state
            // changed.
            for (int i = 0; i < Tabs.Count; i++)
            {
                // Equals i for distinct tab instances, and is used as the keytip tab index.
                int currentTabIndex = Tabs.IndexOf(Tabs[i]);

                for (int j = 0; j < Tabs[i].Groups.Count; j++)
                {
                    if (Tabs[i].Groups[j].ID == groupId)
                    {
                        if (!string.IsNullOrEmpty(itemId))
                        {
                            // For a group with its own overflow, the flags go on the group and on
                            // the item. In the simplified layout, keytips are added for the
                            // group's overflow button and, when the item has a keytip, for the
                            // item inside that popup.
                            if (Tabs[i].Groups[j].EnableGroupOverflow)///IF Specific group overflow is enabled then this method will be triggered
                            {
                                Tabs[i].Groups[j].IsGroupOverflow = value;
                                Tabs[i].Groups[j].isOverflowItem = isItem;
                                var item = GetItem(itemId);
                                // An unknown item ends the call without sending keytips or
                                // rendering again.
                                if (item == null) { return; }
                                item.IsGroupOverflowItem = value;
                                if (ActiveLayout == RibbonLayout.Simplified & value)
                                {
                                    // The overflow button keytip is "0" plus the group's 1-based
                                    // position; for example, the third group gives "03" and the
                                    // tenth gives "010".
                                    string id = "0" + (Tabs[i].Groups.IndexOf(Tabs[i].Groups[j]) + 1).ToString();
                                    AddKeyTip(currentTabIndex, new KeyTipDataType
                                    { Id = Tabs[i].Groups[j].ID + "_sim_grp_overflow", KeyTip = id, Type = "grpofbtn" },
                                    "grpofbtn");

                                    //To update item popup keytip
                                    if (item.IsGroupOverflowItem && !string.IsNullOrEmpty(item.KeyTip))
                                    {
                                        AddKeyTip(currentTabIndex, new KeyTipDataType
                                        { Id = item.ID, KeyTip = item.KeyTip, Type = "popupitem" },
                                        "popupitem");
                                    }
                                }
                            }
                            else///Added to work with OverallOverflow
                            {
                                // Without group overflow, the item goes to the tab-wide overall
                                // overflow. The overflow button keytip is a fixed "00", added once
                                // for the whole ribbon.
                                Tabs[i].isOverallOverflow = value;
                                Tabs[i].isOverflowItem = isItem;
                                var item = GetItem(itemId);
                                if (item == null) { return; }
                                item.IsOverallOverflowItem = value;
                                if (ActiveLayout == RibbonLayout.Simplified & value && !isOverallOverflowKeytipAdded)
                                {
                                    AddKeyTipData("overflowbtn", new KeyTipDataType
                                    { Id = $"{ID}_tab_sim_ovrl_overflow", KeyTip = "00", Type = "overflowbtn" });
                                    isOverallOverflowKeytipAdded = true;
                                }
                            }
                        }
                        else
                        {
                            ///IsCollapsed change
                            Tabs[i].Groups[j].UpdateIsCollapsed(value);
                            //To update popup keytip
                            if (!string.IsNullOrEmpty(Tabs[i].Groups[j].KeyTip))
                            {
                                // When the group changes its collapsed state, its keytip is added
                                // again for the group's overflow dropdown ID, and every item and
                                // group button inside gets a keytip of the popup category.
                                AddKeyTip(currentTabIndex, new KeyTipDataType
                                { Id = Tabs[i].Groups[j].ID + "_overflow_dropdown", KeyTip = Tabs[i].Groups[j].KeyTip, Type = "grpoverflow" },
                                "grpoverflow");
                            }

                            for (int c = 0; c < Tabs[i].Groups[j].Collections.Count; c++)
                            {
                                for (int k = 0; k < Tabs[i].Groups[j].Collections[c].Items.Count; k++)
                                {
                                    var ribbonItem = Tabs[i].Groups[j].Collections[c].Items[k];
                                    //To update item popup keytip
                                    if (ribbonItem.Type == RibbonItemType.GroupButton)
                                    {
                                        ribbonItem.GroupButtonSettings.Items?.ForEach(item =>
                                        {
                                            if (!string.IsNullOrEmpty(item.KeyTip))
                                            {
                                                // Builds the same button ID as CollectKeyTips: item
                                                // ID, "_grpbtn", then the button's position.
                                                string id = $"{ribbonItem.ID}{"_grpbtn"}{ribbonItem.GroupButtonSettings.Items.IndexOf(item)}";
                                                AddKeyTip(currentTabIndex, new KeyTipDataType
                                                { Id = id, KeyTip = item.KeyTip, Type = "grpoverflowpopup" },
                                                "grpoverflowpopup");
                                            }
                                        });
                                    }
                                    if (!string.IsNullOrEmpty(ribbonItem.KeyTip))
                                    {
                                        AddKeyTip(currentTabIndex, new KeyTipDataType
                                        { Id = ribbonItem.ID, KeyTip = ribbonItem.KeyTip, Type = "grpoverflowpopup" },
                                        "grpoverflowpopup");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Keytips go to the script on every call. The render happens only for single calls,
            // because bulk updates render once at the end.
            await UpdateKeyTipData().ConfigureAwait(true);
            ///This method triggered by both drop down and JS
            ///The statechange needs to be refreshed only while the method is triggered by JS
            ///While triggering the method from dropdown the client side will handle it
            ///For OverallOverflow from JS we need to trigger a refresh
            if (!isBulkUpdate)
            {
                await RefreshComponent().ConfigureAwait(true);
            }
        }
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task UpdateDataAttribute(string id, string width, bool isSimplifiedWidth)
        {
            // Only simplified widths are kept; other reports are ignored.
            if(isSimplifiedWidth)
            {
                simplifiedDataWidths[id] = width;
            }
        }

        /// <summary>
        /// To create/remove shrink button while shrink 
        /// </summary>
        /// <param name="start">Actual start width of the container</param>
        /// <param name="end">Actual end width of the container</param>
        /// <param name="largeWidth">Popup width of the shrink button</param>
        /// <param name="collectionId">Collection Id of the container</param>
        /// <param name="groupId">Group id of the container</param>
        /// <param name="isRemove">Boolean value to define To remove shrink button or not</param>
        [JSInvokable][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task CreateShrinkContainer(string start, string end, string largeWidth, string collectionId, string groupId, bool isRemove = false)
        {
            // Searches all tabs. Within a tab, a matching group ID takes the data and stops that
            // tab's group loop; otherwise collections are checked, stopping at the first match in
            // each group. isRemove clears the data. For example, an empty groupId with
            // collectionId "c1" gives only collection c1 a shrink button.
            ShrinkData data = new ShrinkData {  Start = start, End = end, LargeWidth = largeWidth };
            foreach (RibbonTab tab in Tabs)
            {
                foreach (RibbonGroup group in tab.Groups)
                {
                    if (!string.IsNullOrEmpty(groupId) && group.ID == groupId)
                    {
                        group.shouldCreateShrink = !isRemove;
                        group.shrinkData = isRemove ? null : data;
                        break;
                    }
                    else
                    {
                        foreach (RibbonCollection collection in group.Collections)
                        {
                            if (!string.IsNullOrEmpty(collectionId) && collection.ID == collectionId)
                            {
                                collection.shouldCreateShrink = !isRemove;
                                collection.shrinkData = isRemove ? null : data;
                                break;
                            }
                        }
                    }
                }
            }
            // Always renders again so the shrink button appears or disappears.
            await RefreshComponent().ConfigureAwait(true);
        }
    }
}

/*
 * The shell's logic. The menu is kept in the tab's MainMenuModel as groups (Pid empty, Group true)
 * and items (Pid = group id); each item's Name is what SelectingMenuItem carries and maps to a
 * ContianerPage sub page. SelectingMenuItem, ExpandMenuGroup, CollectMenuGroup, ConnectionClosed,
 * NewConnectionEstablished, NewEncoderInformation and the back-button events are taken only when
 * their Id is this tab's client id. Special names: "AutoConnect" tries to connect the single encoder
 * and lands on Position or Connection, "Exit" disconnects and goes home, "Profile" opens the
 * profile choice. The first run shows Welcome, then InternetApproval, which hands on to the
 * profile or to AutoConnect.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using NLog;
using Shared.Enums;
using Shared.Models;
using Shared.Records;

namespace Frontend.Web.Components.Pages.MainComponents
{
    public partial class MainPage : IDisposable
    {
        private const string AppearanceSubPage = "Appearance";

        /// <summary>
        /// Every event handler compares the event's Id with this, so events for other tabs are
        /// ignored.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";

        [Inject] private EventNotification EventNotification { get; set; } = null!;
        [Inject] private MainMenuModel MainMenuModel { get; set; } = null!;
        [Inject] private ConfigService ConfigService { get; set; } = null!;
        [Inject] private UIApparence UIApparence { get; set; } = null!;
        [Inject] private TabTitleState TabTitleState { get; set; } = null!;
        [Inject] private NCPClient NCPClient { get; set; } = null!;
        [Inject] private ToastNotification ToastNotification { get; set; } = null!;
        [Inject] private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;
        [Inject] private ManagerConnectionInformation ManagerConnectionInformation { get; set; } = null!;
        [Inject] private ConnectionAutoConnector ConnectionAutoConnector { get; set; } = null!;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private string subPage = "Welcome";
        private string subPageTitle = "Welcome";
        /// <summary>
        /// Holds one level only; because ShowSubPage records the page being left, pressing back
        /// twice returns to where it started.
        /// </summary>
        private string? previousSubPage;
        private bool showBackButton;
        // The page that asked for the back button; only its own hide request hides it again.
        private string? backButtonOwner;
        private bool showWelcome;
        /// <summary>
        /// Drives IsDisabled, GoHome and whether encoder pages may stay open.
        /// </summary>
        private bool connected;
        private string catalogNumberTitle = "";
        private string serialNumberTitle = "";
        private string catalogNumber = "";

        /// <summary>Menu entries: name (what SelectingMenuItem carries), shown text, sub page, group, needs an encoder.</summary>
        private static readonly (string Name, string Display, string SubPage, string Group, bool NeedsEncoder)[] MenuEntries =
        {
            ("Home", "Home", "Home", "", false),
            ("Connection", "Connection", "UpdateConnection", "", false),
            ("Position", "Position", "Position", "", true),
            ("Description", "Description", "Description", "Encoder Information", true),
            ("Specification", "Specification", "Specification", "Encoder Information", true),
            ("Product Guide", "Product Guide", "ProductGuide", "Encoder Information", true),
            ("Mechanical Drawings", "Mechanical Drawings", "MechanicalDrawings", "Encoder Information", true),
            ("ATR", "ATR", "ATR", "Encoder Information", true),
            ("Parameters", "Parameters", "Constants", "Encoder Information", true),
            ("Evaluation Options", "Evaluation Options", "Evaluation Options", "Encoder Information", true),
            ("Signal Analyzer", "Signal Analyzer", "Signal Analyzer", "Analysis", true),
            ("Signal Verification", "Signal Verification", "Signal Verification", "Analysis", true),
            ("Recording Tool", "Recording Tool", "Recording Tool", "Analysis", false),
            ("Calibration", "Auto Calibration", "Calibration", "Calibration", true),
            ("Angle Conversion", "Angle Conversion", "AngleConversion", "Tools", false),
            ("Ordering Code Generator", "Ordering Code Generator", "OrderingCodeGenerator", "Tools", false),
            ("Appearance", "Appearance", AppearanceSubPage, "Settings", false),
            ("InternetConnection", "Internet Connection", "InternetConnection", "Settings", false),
            ("Profile", "Profile", "Profile", "Settings", false),
            ("Application Data Folder", "Application Data Folder", "ApplicationDataFolder", "Settings", false),
            ("Factory Reset", "Factory Reset", "FactoryReset", "Settings", false),
            ("User Manual", "User Manual", "UserManual", "Help", false),
            ("Release Notes", "Release Notes", "ReleaseNotes", "Help", false),
            ("Report an Issue", "Report an Issue", "ReportIssue", "Help", false),
            ("About", "About", "About", "Help", false),
            ("Exit", "Exit", "", "", false),
        };

        // Group ids follow MainMenuModel's numbering; "Analysis" has none there and gets 10.
        private static readonly string[] Groups = { "Encoder Information", "Analysis", "Calibration", "Tools", "Settings", "Help" };

        protected override void OnInitialized()
        {
            // The menu must exist before ShowEncoder or ShowSubPage runs, because ShowSubPage
            // marks the selected items in this list.
            BuildMenu();

            EventNotification.SelectingMenuItem += OnSelectingMenuItem;
            EventNotification.ExpandMenuGroup += OnExpandMenuGroup;
            EventNotification.CollectMenuGroup += OnCollectMenuGroup;
            EventNotification.ConnectionClosed += OnConnectionClosed;
            EventNotification.NewConnectionEstablished += OnNewConnectionEstablished;
            EventNotification.NewEncoderInformation += OnNewEncoderInformation;
            EventNotification.ShowBackButton += OnShowBackButton;
            EventNotification.HideBackButton += OnHideBackButton;

            // Counts as connected only when the manager has an entry for this client and that
            // entry's status is StatusOk.
            connected = ManagerConnectionInformation.IsConnectionInformationExist(ClientID)
                        && ManagerConnectionInformation.Dic[ClientID].ConnectionStatus == STATUS.StatusOk;
            // A reloaded tab keeps its client id and its connection: show the encoder it has.
            if (connected && ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
                ShowEncoder(ManagerEncoderInformation.Dic[ClientID]);

            // First run: the welcome screen (unless switched off), then internet approval, which
            // hands on to the profile choice or to auto-connect by itself.
            if (ConfigService.Load().DisableAutoStart == 2)
                StartFlow();
            else
                showWelcome = true;
        }

        private void BuildMenu()
        {
            // The list lives in the injected MainMenuModel, so it is cleared first to avoid
            // duplicate entries when the page is built again.
            MainMenuModel.MainMenuItemsList.Clear();
            // Only Home, Connection and Position sit at the top level; Exit is held back and
            // appended after the separator.
            foreach (var entry in MenuEntries.Where(e => e.Group == "" && e.Name != "Exit"))
                MainMenuModel.MainMenuItemsList.Add(new MainMenuItem { Id = entry.Name, Name = entry.Name, DisplayName = entry.Display });
            foreach (string group in Groups)
            {
                // GetMenuGroupIdByName must return an integer string, because child ids are
                // computed from it with int.Parse.
                string groupId = group == "Analysis" ? "10" : MainMenuModel.GetMenuGroupIdByName(group);
                MainMenuModel.MainMenuItemsList.Add(new MainMenuItem { Id = groupId, Name = group, DisplayName = group, Group = true, HasChild = true });
                int index = 1;
                foreach (var entry in MenuEntries.Where(e => e.Group == group))
                    MainMenuModel.MainMenuItemsList.Add(new MainMenuItem { Id = (int.Parse(groupId) + index++).ToString(), Pid = groupId, Name = entry.Name, DisplayName = entry.Display });
            }
            MainMenuModel.MainMenuItemsList.Add(new MainMenuItem { Id = "separator", Separator = true });
            MainMenuModel.MainMenuItemsList.Add(new MainMenuItem { Id = "Exit", Name = "Exit", DisplayName = "Exit" });
        }

        /// <summary>
        /// Groups, the separator and Exit match no entry that needs an encoder, so they are never
        /// disabled.
        /// </summary>
        private bool IsDisabled(MainMenuItem item) =>
            !connected && MenuEntries.Any(e => e.Name == item.Name && e.NeedsEncoder);

        private async Task OnWelcomeComplete()
        {
            showWelcome = false;
            StartFlow();
            await InvokeAsync(StateHasChanged);
        }

        private void StartFlow()
        {
            // No menu entry has the sub page "InternetApproval", so showing it clears every menu
            // selection.
            ShowSubPage("InternetApproval", "Internet Connection");
        }

        private Task SelectMenuItem(string name) => HandleMenuItemAsync(name);

        /// <summary>
        /// This is an event handler, so it cannot return a Task. InvokeAsync moves the work onto
        /// the component's renderer context, and empty names are dropped.
        /// </summary>
        private async void OnSelectingMenuItem(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID || string.IsNullOrEmpty(value.Data))
                return;
            await InvokeAsync(() => HandleMenuItemAsync(value.Data));
        }

        private async Task HandleMenuItemAsync(string name)
        {
            logger.Debug($"{ClientID}: menu item '{name}'");
            switch (name)
            {
                case StartupProfile.AUTO_CONNECT_TARGET:
                    await AutoConnectAsync();
                    return;
                case "Exit":
                    await ExitAsync();
                    return;
            }

            // A missing match returns the default tuple, whose Name is null. Lookup is by Name
            // first, then by SubPage: "UpdateConnection" matches no Name but resolves by SubPage
            // to the Connection entry, titled "Connection".
            var entry = MenuEntries.FirstOrDefault(e => e.Name == name);
            if (entry.Name == null)
                entry = MenuEntries.FirstOrDefault(e => e.SubPage == name);
            if (entry.Name != null)
            {
                // Opens the entry's group so the chosen item is visible in the menu.
                if (entry.Group != "")
                    SetGroupExpanded(entry.Group, true);
                ShowSubPage(entry.SubPage, entry.Display);
            }
            else
            {
                // A sub page named directly (for example "Connection" or a return target).
                ShowSubPage(name, name);
            }
            StateHasChanged();
        }

        private async Task AutoConnectAsync()
        {
            bool autoConnected = false;
            try
            {
                // A thrown exception is logged and treated the same as a failed attempt.
                autoConnected = await ConnectionAutoConnector.TryAutoConnectSingleEncoderAsync(ClientID);
            }
            catch (Exception e)
            {
                logger.Warn($"{ClientID}: auto-connect failed: {e.Message}");
            }
            if (autoConnected)
                ShowSubPage("Position", "Position");
            else
                ShowSubPage("Connection", "Connection");
            StateHasChanged();
        }

        private async Task ExitAsync()
        {
            try
            {
                // A disconnect failure is only logged; the closed notification and the move to
                // Home still happen.
                await NCPClient.DisconnectAsync(ClientID);
            }
            catch (Exception e)
            {
                logger.Warn($"{ClientID}: disconnect on exit failed: {e.Message}");
            }
            // The record carries this tab's id, so this page's OnConnectionClosed accepts it and
            // resets the connection state and titles.
            EventNotification.NotifyOn_ConnectionClosed(new PairRecord<string> { Id = ClientID, Data = "Exit" });
            ShowSubPage("Home", "Home");
            StateHasChanged();
        }

        private void ShowSubPage(string page, string title)
        {
            // Re-showing the current page leaves the back target unchanged.
            if (page != subPage)
                previousSubPage = subPage;
            subPage = page;
            subPageTitle = title;
            foreach (MainMenuItem item in MainMenuModel.MainMenuItemsList)
                item.Selected = MenuEntries.Any(e => e.Name == item.Name && e.SubPage == page);
        }

        private Task GoBack()
        {
            if (previousSubPage != null)
            {
                var entry = MenuEntries.FirstOrDefault(e => e.SubPage == previousSubPage);
                // Known sub pages get their entry's display text as the title; any other page uses
                // its own name.
                ShowSubPage(previousSubPage, entry.Name != null ? entry.Display : previousSubPage);
            }
            return Task.CompletedTask;
        }

        private Task GoHome()
        {
            // Connected tabs land on Position, the others on Home.
            ShowSubPage(connected ? "Position" : "Home", connected ? "Position" : "Home");
            return Task.CompletedTask;
        }

        private void ToggleGroup(MainMenuItem group)
        {
            group.Expanded = !group.Expanded;
        }

        private void SetGroupExpanded(string groupName, bool expanded)
        {
            MainMenuItem? group = MainMenuModel.MainMenuItemsList.FirstOrDefault(i => i.Group && i.Name == groupName);
            // An unknown group name is ignored.
            if (group != null)
                group.Expanded = expanded;
        }

        private async void OnExpandMenuGroup(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
                return;
            // The event's Data is the group's name.
            SetGroupExpanded(value.Data, true);
            await InvokeAsync(StateHasChanged);
        }

        private async void OnCollectMenuGroup(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
                return;
            SetGroupExpanded(value.Data, false);
            await InvokeAsync(StateHasChanged);
        }

        private async void OnNewConnectionEstablished(object? sender, PairRecord<NCPTYPE> value)
        {
            if (value.Id != ClientID)
                return;
            // Only the flag changes here; the titles arrive separately through
            // NewEncoderInformation.
            connected = true;
            await InvokeAsync(StateHasChanged);
        }

        private async void OnConnectionClosed(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
                return;
            connected = false;
            // Clears the titles together with the tab family so no stale encoder stays on screen.
            catalogNumberTitle = serialNumberTitle = catalogNumber = "";
            TabTitleState.SetFamily(null);
            await InvokeAsync(() =>
            {
                // A page that needs the encoder cannot stay open without one.
                if (MenuEntries.Any(e => e.SubPage == subPage && e.NeedsEncoder))
                    ShowSubPage("Connection", "Connection");
                StateHasChanged();
            });
        }

        private async void OnNewEncoderInformation(object? sender, EncoderInformationModel value)
        {
            bool mine = value.Id == ClientID
                        || (ManagerEncoderInformation.Dic.TryGetValue(ClientID, out var stored) && ReferenceEquals(stored, value));
            if (!mine)
                return;
            ShowEncoder(value);
            await InvokeAsync(StateHasChanged);
        }

        private void ShowEncoder(EncoderInformationModel value)
        {
            // Null fields become empty strings, so the titles never hold null.
            catalogNumberTitle = value.Family ?? "";
            serialNumberTitle = value.SerialNumber ?? "";
            catalogNumber = value.CatalogNumber ?? "";
            TabTitleState.SetFamily(value.Family);
        }

        private async void OnShowBackButton(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
                return;
            showBackButton = true;
            // The most recent request sets the owner, replacing any earlier one.
            backButtonOwner = value.Data;
            await InvokeAsync(StateHasChanged);
        }

        private async void OnHideBackButton(object? sender, PairRecord<string> value)
        {
            // If page "A" showed the button, a hide request from "B" is ignored.
            if (value.Id != ClientID || value.Data != backButtonOwner)
                return;
            showBackButton = false;
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            // Each subscription made in OnInitialized is removed here; a handler left attached
            // would keep this instance reachable from EventNotification and keep receiving events.
            EventNotification.SelectingMenuItem -= OnSelectingMenuItem;
            EventNotification.ExpandMenuGroup -= OnExpandMenuGroup;
            EventNotification.CollectMenuGroup -= OnCollectMenuGroup;
            EventNotification.ConnectionClosed -= OnConnectionClosed;
            EventNotification.NewConnectionEstablished -= OnNewConnectionEstablished;
            EventNotification.NewEncoderInformation -= OnNewEncoderInformation;
            EventNotification.ShowBackButton -= OnShowBackButton;
            EventNotification.HideBackButton -= OnHideBackButton;
        }
    }
}

/*
 * Builds a flat node list of the application data folder and every folder beneath it for the
 * page's tree view, and opens the chosen folder in Explorer. On initialization the component gets
 * its client id, sends the show-Home-button notification, reads the folder path from the saved
 * configuration and builds the tree. LoadFolderTree also serves as the Refresh handler. It walks
 * the disk through AddChildFolders and keeps selectedFolder pointing at an existing node. Dispose
 * sends the hide notification with the same client id, so it relies on OnInitializedAsync having
 * set clientId.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using System.Diagnostics;

namespace Frontend.Web.Components.Pages.SoftwareSettings
{
	public partial class Settings_ApplicationDataFolder : ComponentBase, IDisposable
	{
		[Inject] private UIApparence UIApparence { get; set; } = default!;
		[Inject] private ToastNotification ToastNotification { get; set; } = default!;
		[Inject] private ConfigService ConfigService { get; set; } = default!;
		[Inject] private EventNotification EventNotification { get; set; } = default!;
		[Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;

		private string clientId = "";

		// The Encoder Studio application data folder.
		private string dataFolder = "";
		// The folder selected in the tree (defaults to the application data folder itself).
		private string selectedFolder = "";

		// Flat node list the TreeView binds to (hierarchy is expressed through Pid).
		private List<FolderNode> folderNodes = new();
		private int treeVersion;

		// Purpose of each sub folder, shown as tooltip.
		private static readonly Dictionary<string, string> FolderDescriptions
			= new(StringComparer.OrdinalIgnoreCase)
		{
			["SW_Logs"] = "Software log files of the Encoder Studio backend and frontend",
			["Position_Logs"] = "Position recordings saved from the Position and Position Recording screens",
			["Capture_Screens"] = "Screen captures (PNG) taken with the screen capture button",
			["Capture_Videos"] = "Screen recordings (AVI) taken with the screen recorder",
			["Problem_Reports"] = "Problem reports created with Help > Report an Issue",
			["PDF_Files"] = "PDF exports from the Position Recording, Signal Analyzer and Parameters screens",
			["Excel_Files"] = "Excel exports from the Parameters screen",
			["Config"] = "Encoder Studio configuration files"
		};

		protected override async Task OnInitializedAsync()
		{
			// Identify this client (component instance) and ask to show the Home button.
			clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
			EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string> { Id = clientId, Data = "ApplicationDataFolder" });

			// Any failure while loading the configuration falls back to the default OutputFolder
			// of a new AppConfig.
			try
			{
				dataFolder = (await ConfigService.LoadAsync()).OutputFolder;
			}
			catch
			{
				dataFolder = new AppConfig().OutputFolder;
			}

			LoadFolderTree();
		}

		// The folder whose content is displayed: the selection, otherwise the root application data folder.
		private string SelectedOrRootFolder => string.IsNullOrWhiteSpace(selectedFolder) ? dataFolder : selectedFolder;

		// Build the folder tree: application data folder as root, all sub folders as hierarchy.
		private void LoadFolderTree()
		{
			List<FolderNode> nodes = new();

			// A blank or missing folder leaves the list empty, so the page shows the empty-folder
			// text and selectedFolder becomes an empty string.
			if (!string.IsNullOrWhiteSpace(dataFolder) && Directory.Exists(dataFolder))
			{
				// Encoder Studio root folder node
				DirectoryInfo? root = new DirectoryInfo(dataFolder);
				nodes.Add(new FolderNode
				{
					Id = root.FullName,
					Pid = null,
					Name = root.Name,
					Expanded = true,
					Description = "Encoder Studio application data folder"
				});

				AddChildFolders(root, nodes);
			}

			// Keep showing the previously selected folder after a refresh; fall back to the root node.
			if (string.IsNullOrWhiteSpace(selectedFolder) || !nodes.Any(n => n.Id == selectedFolder))
			{
				// If the remembered folder has disappeared since the last build, selection falls
				// back to the root, which is always the first node added.
				selectedFolder = nodes.FirstOrDefault()?.Id ?? "";
			}
			// Every node's flag is rewritten, so only the node matching selectedFolder is marked
			// as selected after a rebuild.
			foreach (FolderNode node in nodes)
			{
				node.Selected = node.Id == selectedFolder;
			}

			folderNodes = nodes;
			treeVersion++;
		}

		// Recursively add all sub folders of a parent folder as flat nodes linked through Pid.
		private static void AddChildFolders(DirectoryInfo parent, List<FolderNode> nodes)
		{
			DirectoryInfo[] subFolders;
			try
			{
				// Case-insensitive sorting by name keeps sibling order stable across refreshes,
				// whatever order the file system returns.
				subFolders = parent.GetDirectories().OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).ToArray();
			}
			catch (Exception ex) when (ex is UnauthorizedAccessException or IOException)
			{
				// An unreadable folder keeps its node but gets no children, and its HasChild stays
				// false.
				return;
			}

			// The parent is already in the list: the root is added before the first call, and each
			// sub folder is added just before the recursion into it.
			FolderNode parentNode = nodes.First(n => n.Id == parent.FullName);
			parentNode.HasChild = subFolders.Length > 0;

			foreach (DirectoryInfo subFolder in subFolders)
			{
				nodes.Add(new FolderNode
				{
					Id = subFolder.FullName,
					Pid = parent.FullName,
					Name = subFolder.Name,
					Description = GetFolderDescription(subFolder)
				});

				// Depth-first recursion places each folder's whole subtree directly after its own
				// node.
				AddChildFolders(subFolder, nodes);
			}
		}

		private static string GetFolderDescription(DirectoryInfo folder)
		{
			// Only the folder's own name is matched, ignoring case, so a nested folder named
			// config also gets the Config text; unknown names show their full path.
			if (FolderDescriptions.TryGetValue(folder.Name, out string? description))
			{
				return description;
			}

			return folder.FullName;
		}

		// Remember the selected folder so refreshes keep the same selection.
		private void OnNodeSelected(NodeSelectEventArgs args)
		{
			// Null node data clears the selection, which makes SelectedOrRootFolder fall back to
			// the root.
			selectedFolder = args.NodeData?.Id ?? "";
		}

		// Open the application data folder, or the selected sub folder, in Windows Explorer.
		private void OnOpenFolder()
		{
			try
			{
				// CreateDirectory also creates missing parents and does nothing if the folder
				// already exists.
				string folderToOpen = SelectedOrRootFolder;

				// Make sure the root folder is displayed even if it has not been created yet.
				Directory.CreateDirectory(folderToOpen);
				// The tree is rebuilt only when it was empty, so a newly created root appears; an
				// existing tree is not refreshed here.
				if (folderNodes.Count == 0)
				{
					LoadFolderTree();
				}

				Process.Start(new ProcessStartInfo
				{
					FileName = "explorer.exe",
					Arguments = $"\"{folderToOpen}\"",
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
				// Failures from creating the folder or starting Explorer are shown as a danger
				// toast with the exception type and message.
				ToastNotification.ToastMsg = new ToastData
				{
					Title = "Could not open the folder",
					Content = $"{ex.GetType().Name}: {ex.Message}",
					TimeOut = 10000,
					CssClass = "e-toast-danger e-toast-title",
					Icon = "e-error toast-icons"
				};
			}
		}

		// One node of the folder tree.
		private class FolderNode
		{
			public string Id { get; set; } = "";
			/// <summary>
			/// Null marks the root; otherwise it holds the parent's full path, which equals the
			/// parent's Id.
			/// </summary>
			public string? Pid { get; set; }
			public string Name { get; set; } = "";
			public bool HasChild { get; set; }
			public bool Expanded { get; set; }
			public bool Selected { get; set; }
			public string Description { get; set; } = "";
		}

		// Tell that this Client has left the page; only then is the Home button hidden.
		public void Dispose()
		{
			EventNotification.NotifyOn_HideHomeButton(new PairRecord<string> { Id = clientId, Data = "ApplicationDataFolder" });
		}
	}
}

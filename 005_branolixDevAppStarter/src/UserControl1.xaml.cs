/*
 * Shows one WPF list box that can hold the user's favorite apps grouped by category, the host's
 * app list, or browsable Start Menu, Desktop and user-profile folders. For the folder views, the
 * common and per-user locations are merged into one list. ShowStartMenu, ShowDesktopMenu and
 * ShowMyDocumentsMenu set the static roots FullPublicPath and FullUserPath, then call ShowMenu,
 * which fills Menu through ShowPath; folder and back entries feed relative paths back into these
 * methods. Categories are a static collection read from and written to user settings as
 * "ID|Name|Icon" strings and bound to both category lists. Favorite editing keeps the chosen item
 * in fav between the item buttons and the dialog buttons, moves it within
 * AppStarter.CategorizedApps and saves through the host. The static appStarter set in the
 * constructor must exist before LoadCategories or SaveCategories run.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Windows.Threading;

using branolix.m.Sdk;
using branolix.m.Messages;
using System.Runtime.InteropServices;
using branolix.m.Native;
using branolix.m.Common;

namespace branolix.Dev.AppStarter
{
	/// <summary>
	/// Interaction logic for UserControl1.xaml
	/// </summary>
	public partial class UserControl1 : UserControl
	{
		/// <summary>
		/// Combined in GetLocalizedPath so the module named by the shell is mapped only to read its
		/// string resources, without running its entry point or loading the modules it references.
		/// </summary>
		internal const uint DONT_RESOLVE_DLL_REFERENCES = 0x00000001;
		internal const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;

		/// <summary>
		/// Static, so LoadCategories, SaveCategories and every instance share it; constructing
		/// another control replaces it.
		/// </summary>
		public static AppStarter appStarter;

		public UserControl1(AppStarter AppStarter)
		{
			InitializeComponent();

			appStarter = AppStarter;

			// When ShowCategories is set, the category-edit and edit-favorites buttons are hidden;
			// Hidden keeps their layout space, unlike Collapsed.
			if (appStarter.Settings.DefaultSettings["ShowCategories"].GetValue(false))
			{
				btnOpenCategoriesEdit.Visibility = Visibility.Hidden;
				btnEditFavorites.Visibility = Visibility.Hidden;
			}

			// These three flags decide which location the Windows button opens first and which
			// filter radio buttons are collapsed; see btnWindowsStartMenu_Click.
			displayStartMenu = appStarter.Settings.DefaultSettings["CombineStartMenus"].GetValue(false);
			displayDesktop = appStarter.Settings.DefaultSettings["DisplayDesktopAsStartMenu"].GetValue(false);
			displaMyDocumentsForWin8 = appStarter.Settings.DefaultSettings["DisplayMyDocumentsAsStartMenu"].GetValue(false);

			// The Windows button is removed from layout only when all three settings are on.
			if (displayDesktop && displayStartMenu && displaMyDocumentsForWin8)
			{
				btnWindowsStartMenu.Visibility = Visibility.Collapsed;
			}

			// appRepos may still be null at this point; OnAppsLoaded repeats the store check once
			// the apps have arrived.
			if (appStarter.appRepos != null)
			{
				if (appStarter.appRepos.FindAppByApplicationID("branolix.Dev.App.AppStore") == null)
				{
					btnAppStore.Visibility = Visibility.Collapsed;
				}
			}

			// Kept so each MenuBack created in ShowMenu can receive it.
			dispatcher = Dispatcher.CurrentDispatcher;

			// Static handle to the most recently constructed instance.
			UserControl = this;
			// Categories are filled before binding, and both lists get the same static collection,
			// so later changes to it appear in both.
			LoadCategories();
			lbCategories.ItemsSource = Categories;
			cbCategories.ItemsSource = Categories;

			// Only the first Loaded event selects the first category, because ContainerFromIndex
			// returns null until the category containers are generated; later Loaded events just
			// refresh the displayed items.
			this.Loaded += new RoutedEventHandler((s, e) =>
			{
				if (categoryFirstLoaded)
				{
					OnMyFavoritesClick();
				}
				categoryFirstLoaded = false;

				listBox1.Items.Refresh();
			});

		}

		/// <summary>
		/// For the Start Menu, the all-users programs folder is the public side and the current
		/// user's programs folder the user side; path is relative below both.
		/// </summary>
		public void ShowStartMenu(string path, string fullpath = "")
		{
			FullPublicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
			FullUserPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);

			ShowMenu(path, MenuType.StartMenu, fullpath);
		}

		/// <summary>
		/// Rebuilds the list: clears Menu, rebinds listBox1 if a category view replaced its source,
		/// adds a back entry for non-root paths, lists the folder contents, and updates the host
		/// title.
		/// </summary>
		public void ShowMenu(string path, MenuType type, string fullpath = "")
		{
			Menu.Clear();
			if (listBox1.ItemsSource != Menu)
			{
				listBox1.ItemsSource = Menu;
			}

			// The parent is everything before the last backslash, so "Accessories\System Tools"
			// gives "Accessories", and "Accessories" gives the empty root path.
			if (path != string.Empty)
			{
				string parentPath = path;

				int idx = parentPath.LastIndexOf("\\");

				if (idx != -1)
				{
					parentPath = parentPath.Remove(idx, parentPath.Length - idx);
				}
				else
				{
					parentPath = string.Empty;
				}

				// The back entry's label is read from the assembly's localized resources.
				var rm = new System.Resources.ResourceManager("branolix.Dev.AppStarter.Properties.Resources", this.GetType().Assembly);
				var m = new MenuBack(rm.GetString("Back"), parentPath, fullpath, dispatcher);
				m.Type = type;
				Menu.Insert(0, m);
			}

			// Uses the static roots as last set by a Show*Menu caller, so calling ShowMenu
			// directly reuses whatever roots were set last.
			ShowPath(path, FullPublicPath, FullUserPath, type);
			if (path != string.Empty)
			{
				// A sub-folder path is shown in the title, for example "Name - Accessories ...".
				appStarter.Title = appStarter.AppInfo.Name + " - " + path + " ...";
			}
			else
			{
				appStarter.Title = appStarter.AppInfo.Name;
			}
		}

		public void ShowDesktopMenu(string path, string fullpath = "")
		{
			FullPublicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
			FullUserPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

			ShowMenu(path, MenuType.Desktop, fullpath);

		}

        public void ShowMyDocumentsMenu(string path, string fullpath = "")
        {
            // No common folder is paired with the user profile; the public side is left empty.
            FullPublicPath = string.Empty;
            FullUserPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            ShowMenu(path, MenuType.Documents, fullpath);

        }

        public void ShowMyFavorites()
		{
		}

		public static UserControl1 UserControl = null;

		/// <summary>
		/// Source for the folder views; ShowMenu rebinds listBox1 to it because category views swap
		/// in other collections.
		/// </summary>
		private ObservableCollection<MenuItem> Menu = new ObservableCollection<MenuItem>();

		/// <summary>
		/// Roots of the current folder view, set by the Show*Menu methods; FullPublicPath stays
		/// null until one of them runs.
		/// </summary>
		public static string FullPublicPath;
		public static string FullUserPath = string.Empty;

		/// <summary>
		/// Static, so it is shared by all instances and bound to both lbCategories and
		/// cbCategories.
		/// </summary>
		public static ObservableCollection<Category> Categories = new ObservableCollection<Category>();

		/// <summary>
		/// Each setting entry is split into at most three parts, so a pipe inside the icon stays
		/// part of the icon; entries with fewer parts are skipped. "c1|Games|g.png" gives ID c1,
		/// Name Games, Icon g.png. A missing setting leaves the collection unchanged instead of
		/// clearing it.
		/// </summary>
		public static void LoadCategories()
		{
			var categories = appStarter.Settings.UserSettings["Categories"].GetValue<List<string>>(null);
			if (categories != null)
			{
				Categories.Clear();
				foreach (var category in categories)
				{
					string[] parts = category.Split(new string[] { "|" }, 3, StringSplitOptions.None);
					if (parts.Length == 3)
					{
						Categories.Add(new Category() { ID = parts[0], Name = parts[1], Icon = parts[2], });
					}
				}
			}

		}

		/// <summary>
		/// Writes the inverse of LoadCategories' format; for the round trip to hold, ID and Name
		/// must not contain a pipe.
		/// </summary>
		public static void SaveCategories()
		{
			List<string> categories = new List<string>();

			foreach (var category in Categories)
			{
				categories.Add(category.ID + "|" + category.Name + "|" + category.Icon);
			}

			appStarter.Settings.UserSettings["Categories"].SetValue(categories);
		}

		/// <summary>
		/// Returns a display name. After Windows XP, it asks the shell for the resource module and
		/// string ID of the localized name, expands environment variables in the module path, loads
		/// the module as data and reads the string. If any step fails, the original path is kept.
		/// The result is then cut to its last segment: "...\Accessories" gives "Accessories",
		/// "...\Notepad.lnk" gives "Notepad".
		/// </summary>
		public static string GetLocalizedPath(string path)
		{
			var result = path;
			if (Windows.Version > Windows.WindowsVersion.WinXP)
			{
				// size is a character count passed by reference; SHGetLocalizedName returns 0
				// (S_OK) on success.
				int size = 500;
				StringBuilder lpBuff = new StringBuilder(size);

				int id;
				int result2 = SHGetLocalizedName(path, lpBuff, ref size, out id);
				if (result2 == 0)
				{
					// The module path can contain variables such as %SystemRoot%, so they are
					// expanded back into lpBuff before loading.
					var p = ExpandEnvironmentStrings(lpBuff.ToString(), lpBuff, lpBuff.Capacity);

					var h = LoadLibraryEx(lpBuff.ToString(), IntPtr.Zero, DONT_RESOLVE_DLL_REFERENCES | LOAD_LIBRARY_AS_DATAFILE);
					if (h != IntPtr.Zero)
					{
						// LoadString returns the number of characters copied, or 0 when the string
						// is absent; the module is freed in both cases.
						if (LoadString(h, id, lpBuff, lpBuff.Capacity) != 0)
						{
							result = lpBuff.ToString();
						}
						int r = FreeLibrary(h);
					}
				}
			}

			// An existing directory keeps its full name; anything else loses its extension.
			if (Directory.Exists(result))
			{
				var di = new DirectoryInfo(result);
				return di.Name;
			}

			return Path.GetFileNameWithoutExtension(result);
		}

		/// <summary>
		/// Declared with the Unicode character set to match the wide-character Win32 functions that
		/// fill the StringBuilder buffers.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		static extern int SHGetLocalizedName(string pszPath, System.Text.StringBuilder pszResModule, ref int cch, out int pidsRes);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern int LoadString(IntPtr hInstance, int uId, System.Text.StringBuilder lpBuffer, int nBufferMax);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, uint dwFlags);

		[DllImport("kernel32.dll")]
		static extern int FreeLibrary(IntPtr hModule);

		[DllImport("kernel32.dll", CharSet=CharSet.Unicode)]
		extern static uint ExpandEnvironmentStrings(string lpSrc, StringBuilder lpDst, int nSize);


		/// <summary>
		/// Lists files first and folders second, each sorted by localized name. A per-user entry
		/// whose file name matches a common entry is dropped, so the common one is listed. Hidden
		/// or system items are skipped.
		/// </summary>
		private void ShowPath(string subPath, string publicPath, string userPath, MenuType type)
		{
			// Rooted sub-paths are reset to the root because Path.Combine returns a rooted second
			// argument unchanged, which would drop the base folder.
			if ((subPath == "\\") || (subPath == string.Empty) || Path.IsPathRooted(subPath))
			{
				subPath = string.Empty;
			}

			string publicSearchPath = Path.Combine(publicPath, subPath);
			string userSearchPath = Path.Combine(userPath, subPath);

			List<string> publicFiles, publicDirs;
			if (!string.IsNullOrEmpty(publicSearchPath) && Directory.Exists(publicSearchPath))
			{
				publicFiles = Directory.EnumerateFiles(publicSearchPath).ToList();
			}
			else
			{
				publicFiles = new List<string>();
			}
			if (!string.IsNullOrEmpty(publicSearchPath) && Directory.Exists(publicSearchPath))
			{
				publicDirs = Directory.EnumerateDirectories(publicSearchPath).ToList();
			}
			else
			{
				publicDirs = new List<string>();
			}

			var publicFileList = publicFiles.ToList();

			List<string> privateFiles;
			if (!string.IsNullOrEmpty(userSearchPath) && Directory.Exists(userSearchPath))
			{
				privateFiles = Directory.EnumerateFiles(userSearchPath).ToList();
			}
			else
			{
				privateFiles = new List<string>();
			}
			// Entries are matched by file name with an ordinal, case-sensitive comparison: if both
			// sides have "Word.lnk", only the public one is listed.
			foreach (var privateFile in privateFiles)
			{
				var c = publicFiles.Where(_ => Path.GetFileName(_) == Path.GetFileName(privateFile)).FirstOrDefault();
				if (c == null)
				{
					publicFileList.Add(privateFile);
				}
			}

			List<PathInfo> pathInfoFileList = new List<PathInfo>();
			foreach (var file in publicFileList)
			{
				pathInfoFileList.Add(new PathInfo() { Path = file, LocalizedPath = GetLocalizedPath(file) });
			}
			// Sorting uses a culture-sensitive CompareTo on the last segment of the display names,
			// which GetLocalizedPath already reduced to bare names.
			pathInfoFileList.Sort((o1, o2) => Path.GetFileName(o1.LocalizedPath).CompareTo(Path.GetFileName(o2.LocalizedPath)));

			foreach (var pathInfoFile in pathInfoFileList)
			{
				// Attributes are read from the real path, not the display name.
				var attributes = File.GetAttributes(pathInfoFile.Path);
				if (!attributes.HasFlag(System.IO.FileAttributes.Hidden) &&
					!attributes.HasFlag(System.IO.FileAttributes.System))
				{
					var m = new MenuLink(pathInfoFile.LocalizedPath, pathInfoFile.Path);
					m.Type = type;
					Menu.Add(m);
				}
			}



			List<string> privateDirs;
			if (!string.IsNullOrEmpty(userSearchPath) && Directory.Exists(userSearchPath))
			{
				privateDirs = Directory.EnumerateDirectories(userSearchPath).ToList();
			}
			else
			{
				privateDirs = new List<string>();
			}

			var publicDirList = publicDirs.ToList();
			// The same merge applies to folders: a folder present on both sides appears once,
			// carrying the common path.
			foreach (var privateDir in privateDirs)
			{
				var c = publicDirs.Where(_ => Path.GetFileName(_) == Path.GetFileName(privateDir)).FirstOrDefault();
				if (c == null)
				{
					publicDirList.Add(privateDir);
				}
			}

			List<PathInfo> pathInfoDirList = new List<PathInfo>();
			foreach (var dir in publicDirList)
			{
				pathInfoDirList.Add(new PathInfo() { Path = dir, LocalizedPath = GetLocalizedPath(dir) });
			}
			pathInfoDirList.Sort((o1, o2) => Path.GetFileName(o1.LocalizedPath).CompareTo(Path.GetFileName(o2.LocalizedPath)));

			foreach (var pathInfoDir in pathInfoDirList)
			{
				var di = new DirectoryInfo(pathInfoDir.Path);
				if ((di.Attributes & FileAttributes.Hidden) == 0 &&
					(di.Attributes & FileAttributes.System) == 0)
				{
					var m = new MenuFolder(pathInfoDir.LocalizedPath, pathInfoDir.Path);
					m.Type = type;
					Menu.Add(m);
				}
			}
		}

		/// <summary>
		/// Marking boundary feedback handled stops touch panning past the list's end from shifting
		/// the whole window.
		/// </summary>
		private void listBox1_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Recently used buttons carry their AppData as DataContext; events from any other source
		/// are ignored.
		/// </summary>
		private void btnRecentlyUsedApp_Click(object sender, RoutedEventArgs e)
		{
			if (!(e.Source is Button))
				return;

			var button = e.Source as Button;

			if (!(button.DataContext is AppStarter.AppData))
				return;

			var appData = button.DataContext as AppStarter.AppData;
			appStarter.OpenRecentlyUsedApp(appData);

		}

		void ClearDragResizePanel()
		{
			DragResizePanel.Children.Clear();
		}

		/// <summary>
		/// Opens the Start Menu unless CombineStartMenus is set; otherwise the Desktop unless
		/// DisplayDesktopAsStartMenu is set; otherwise the profile folder. Drag and drop is turned
		/// off for folder views; UpdateDragDrop turns it on only for category views in edit mode.
		/// </summary>
		private void btnWindowsStartMenu_Click(object sender, RoutedEventArgs e)
		{
			ClearDragResizePanel();
			DragDropHelper.SetIsDragSource(listBox1, false);
			DragDropHelper.SetIsDropTarget(listBox1, false);

			if (!displayStartMenu)
			{
				ShowStartMenu(string.Empty);
			}
			else
			{
				if (!displayDesktop)
				{
					ShowDesktopMenu(string.Empty);
				}
				else
				{
					ShowMyDocumentsMenu(string.Empty);
				}
			}

			// The filter panel is created once and reused; radio buttons are collapsed for
			// locations that the settings already cover.
			if (windowsFilter == null)
			{
				windowsFilter = new WindowsFilter(this);
                if (displayDesktop)
                {
                    windowsFilter.rbDesktop.Visibility = Visibility.Collapsed;
                }
                if (displayStartMenu)
                {
                    windowsFilter.rbStartMenu.Visibility = Visibility.Collapsed;
                }
                if (displaMyDocumentsForWin8)
                {
                    windowsFilter.rbMyDocuments.Visibility = Visibility.Collapsed;
                }
			}

			// The panel was cleared above, so the filter is its only child.
			int r = DragResizePanel.Children.Add(windowsFilter);

			btnCheckBoxClick(btnWindowsStartMenu);
		}

		private void btnCatAll_Click(object sender, RoutedEventArgs e)
		{
			ShowAllApps();
		}

		/// <summary>
		/// The host's ShowApps gets an empty string; then All becomes the only checked toggle.
		/// </summary>
		public void ShowAllApps()
		{
			ClearDragResizePanel();
			DragDropHelper.SetIsDragSource(listBox1, false);
			DragDropHelper.SetIsDropTarget(listBox1, false);
			appStarter.ShowApps("");

			btnCheckBoxClick(btnCatAll);
		}

		/// <summary>
		/// The list box is detached from its source, items and binding before the CategoryData with
		/// the same ID is bound. With no categorized data, it falls back to all apps. If data
		/// exists but no ID matches, the list stays empty and the toggles keep their states.
		/// </summary>
		private void btnCategory_Click(object sender, RoutedEventArgs e)
		{
			ClearDragResizePanel();
			var category = (e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton).DataContext;
			if (category is Category)
			{
				listBox1.ItemsSource = null;
				// The items can be cleared only after ItemsSource is null, since WPF rejects
				// direct item changes while a source is set.
				listBox1.Items.Clear();
				BindingOperations.ClearBinding(listBox1, ItemsControl.ItemsSourceProperty);
				if (AppStarter.CategorizedApps.Count > 0)
				{
					foreach (var cat in AppStarter.CategorizedApps)
					{
						if (cat.ID == (category as Category).ID)
						{
							listBox1.ItemsSource = cat.Apps;
							btnCheckBoxClick(e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton);

							UpdateDragDrop();
							break;
						}
					}
				}
				else
				{
					ShowAllApps();
				}
			}

		}

		private void btnMyFavorites_Click(object sender, RoutedEventArgs e)
		{
			OnMyFavoritesClick();
		}

		/// <summary>
		/// True until the first Loaded event has run.
		/// </summary>
		bool categoryFirstLoaded = true;

		/// <summary>
		/// The shell has handed over its apps: the store button and the first view follow them.
		/// </summary>
		public void OnAppsLoaded()
		{
			// Unlike the constructor, this check needs appRepos to be non-null.
			if (appStarter.appRepos.FindAppByApplicationID("branolix.Dev.App.AppStore") == null)
				btnAppStore.Visibility = Visibility.Collapsed;
			OnMyFavoritesClick();
		}

		/// <summary>
		/// Clicks the first category in code: it takes the container at index 0, its
		/// ContentPresenter and the "btCategory" toggle from the template, then raises Click with
		/// that toggle as source. If the container isn't generated yet, nothing happens; with no
		/// categories, all apps are shown.
		/// </summary>
		public void OnMyFavoritesClick()
		{
			ClearDragResizePanel();
			if (lbCategories.Items.Count > 0)
			{
				var item = (ListBoxItem)this.lbCategories.ItemContainerGenerator.ContainerFromIndex(0);


				if (item != null)
				{
					ContentPresenter itemContentPresenter = FindVisualChild<ContentPresenter>(item);

					DataTemplate dataTemplate = itemContentPresenter.ContentTemplate;

					System.Windows.Controls.Primitives.ToggleButton tb = (System.Windows.Controls.Primitives.ToggleButton)dataTemplate.FindName("btCategory", itemContentPresenter);

					btnCategory_Click(null, new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, tb));
				}
			}
			else
			{
				ShowAllApps();
			}
		}

		/// <summary>
		/// Works like a radio group: All, Windows and each generated category toggle are unchecked,
		/// then only tb is checked. Categories without a container are skipped.
		/// </summary>
		private void btnCheckBoxClick(System.Windows.Controls.Primitives.ToggleButton tb)
		{
			btnCatAll.IsChecked = false;
			btnWindowsStartMenu.IsChecked = false;

			foreach (var c in lbCategories.Items)
			{
				var item = (ListBoxItem)this.lbCategories.ItemContainerGenerator.ContainerFromItem(c);
				if (item != null)
				{
					ContentPresenter itemContentPresenter = FindVisualChild<ContentPresenter>(item);

					DataTemplate dataTemplate = itemContentPresenter.ContentTemplate;

					System.Windows.Controls.Primitives.ToggleButton tb2 = (System.Windows.Controls.Primitives.ToggleButton)dataTemplate.FindName("btCategory", itemContentPresenter);
					if (tb2 != null)
					{
						tb2.IsChecked = false;
					}
				}
			}

			tb.IsChecked = true;
		}


		/// <summary>
		/// Searches depth-first, testing each child before its descendants, and returns the first
		/// element of type T or null.
		/// </summary>
		private T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
				if (child != null && child is T)
				{
					return (T)child;
				}

				T childOfChild = FindVisualChild<T>(child);
				if (childOfChild != null)
					return childOfChild;
			}
			return null;
		}
		/// <summary>
		/// Item picked by the add or remove buttons; OK and remove-from-category use it and reset
		/// it to null, while Cancel leaves it set.
		/// </summary>
		object fav;
		/// <summary>
		/// Only AppInfo and MenuLink items can become favorites; folder and back entries are
		/// ignored.
		/// </summary>
		private void btnAddToFavorites_Click(object sender, RoutedEventArgs e)
		{
			if (e.Source is Button)
			{
				var btn = e.Source as Button;

				if (btn.DataContext is AppInfo || btn.DataContext is MenuLink)
				{
					fav = btn.DataContext;

					VisualStateManager.GoToElementState(dp, "AddToFavorites", true);
					listBox1.Items.Refresh();
				}
			}
		}

		/// <summary>
		/// Preselects in cbCategories the first category whose Apps contains the item by Equals;
		/// with no match, the selection is left as it was.
		/// </summary>
		private void btnRemoveFromFavorites_Click(object sender, RoutedEventArgs e)
		{
			if (e.Source is Button)
			{
				var btn = e.Source as Button;

				if (btn.DataContext is AppInfo || btn.DataContext is MenuLink)
				{
					fav = btn.DataContext;

					foreach (var cat in AppStarter.CategorizedApps)
					{
						bool selected = false;
						foreach (var app in cat.Apps)
						{
							if (Equals(app, btn.DataContext))
							{
								foreach (var c3 in cbCategories.Items)
								{
									if ((c3 as Category).ID == cat.ID)
									{
										cbCategories.SelectedIndex = cbCategories.Items.IndexOf(c3);
										selected = true;
										break;
									}
								}

							}
							if (selected)
								break;
						}
						if (selected)
							break;
					}

					VisualStateManager.GoToElementState(dp, "RemoveFromFavorites", true);
					listBox1.Items.Refresh();
				}
			}
		}

		/// <summary>
		/// Static, so all instances share it; it toggles on each edit-button click.
		/// </summary>
		public static bool EditFavoritesMode = false;



		/// <summary>
		/// Entering edit mode saves the button background for later restore, switches to the
		/// "BackDark" resource, shows "Done" and tints the control. Leaving restores the button,
		/// shows "Edit", saves favorites through the host and clears the tint.
		/// </summary>
		private void btnEditFavorites_Click(object sender, RoutedEventArgs e)
		{
			EditFavoritesMode = !EditFavoritesMode;

			var rm = new System.Resources.ResourceManager("branolix.Dev.AppStarter.Properties.Resources", this.GetType().Assembly);

			if (EditFavoritesMode)
			{
				bgEditFavorites = btnEditFavorites.Background;
				btnEditFavorites.SetResourceReference(Control.BackgroundProperty, "BackDark");
				this.btnEditFavorites.Content = rm.GetString("Done");

				this.Background = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#b3b3b3"));
			}
			else
			{
				btnEditFavorites.Background = bgEditFavorites;
				btnEditFavorites.Content = rm.GetString("Edit");

				appStarter.SaveMyFavorites();

				this.Background = null;
			}
			UpdateDragDrop();
			listBox1.Items.Refresh();

		}

		/// <summary>
		/// Drag and drop is on only in edit mode while a category view is shown, meaning neither
		/// Windows nor All is checked. Otherwise the panel is cleared, which also removes the
		/// filter panel.
		/// </summary>
		private void UpdateDragDrop()
		{
			if (EditFavoritesMode && btnWindowsStartMenu.IsChecked == false && btnCatAll.IsChecked == false)
			{
				DragDropHelper.SetIsDragSource(listBox1, true);
				DragDropHelper.SetIsDropTarget(listBox1, true);
				int r = DragResizePanel.Children.Add(dragDropInfoText);
				return;
			}

			DragDropHelper.SetIsDragSource(listBox1, false);
			DragDropHelper.SetIsDropTarget(listBox1, false);
			ClearDragResizePanel();
		}

		/// <summary>
		/// Button background saved on entering edit mode and restored on leaving.
		/// </summary>
		System.Windows.Media.Brush bgEditFavorites;

		/// <summary>
		/// One instance, reused each time edit mode shows drag hints.
		/// </summary>
		DragDropInfoText dragDropInfoText = new DragDropInfoText();

		/// <summary>
		/// Created on the first Windows button click.
		/// </summary>
		WindowsFilter windowsFilter;

		/// <summary>
		/// Slides from location1 to location2 with the ContentTransition resource and swaps the
		/// list for the category editor; btnCloseCategoriesEdit_Click reverses this.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var transition = (branolix.m.Gui.FluidKit.Controls.Transition)this.FindResource("ContentTransition");
			transitionPresenter.Transition = transition;
			transitionPresenter.ApplyTransition(location1, location2);

			ucEditCategories.Visibility = Visibility.Visible;
			listBox1.Visibility = Visibility.Collapsed;
		}


		private void btnCloseCategoriesEdit_Click(object sender, RoutedEventArgs e)
		{
			var transition = (branolix.m.Gui.FluidKit.Controls.Transition)this.FindResource("ContentTransition1");
			transitionPresenter.Transition = transition;
			transitionPresenter.ApplyTransition(location2, location1);

			ucEditCategories.Visibility = Visibility.Collapsed;
			listBox1.Visibility = Visibility.Visible;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			VisualStateManager.GoToElementState(dp, "Normal", true);
		}

		/// <summary>
		/// Looks for fav in CategorizedApps and for the destination by the selected category ID. It
		/// adds fav if absent, or moves it if it sits in another category; for example, an app in
		/// category 2 with category 0 selected is removed from 2 and appended to 0. The same
		/// category leaves it in place. The combobox reset and the return to Normal always happen.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (cbCategories.SelectedItem != null)
			{
				object foundApp = null;
				int foundIndex = -1;
				foreach (var cat in AppStarter.CategorizedApps)
				{
					foreach (var app in cat.Apps)
					{
						// Apps are matched by reference, links by their file.
						if (Equals(app, fav))
						{
							foundApp = app;
							foundIndex = AppStarter.CategorizedApps.IndexOf(cat);
							break;
						}
					}
					if (foundApp != null)
						break;
				}
				int destinationIndex = -1;
				foreach (var cat in AppStarter.CategorizedApps)
				{
					if (cat.ID == (cbCategories.SelectedItem as Category).ID)
					{
						destinationIndex = AppStarter.CategorizedApps.IndexOf(cat);
						break;
					}
				}

				// The chosen category may have no CategoryData yet, for example a category with no
				// apps so far, so an empty entry is appended.
				if (destinationIndex == -1)
				{
					var newCatgoryData = new AppStarter.CategoryData();
					newCatgoryData.Apps = new ObservableCollection<object>();
					newCatgoryData.ID = (cbCategories.SelectedItem as Category).ID;
					AppStarter.CategorizedApps.Add(newCatgoryData);
					destinationIndex = AppStarter.CategorizedApps.IndexOf(newCatgoryData);
				}
				

				if (foundApp == null)
				{
				
					AppStarter.CategorizedApps[destinationIndex].Apps.Add(fav);
				}
				else
				{
					if (AppStarter.CategorizedApps[foundIndex].ID != (cbCategories.SelectedItem as Category).ID)
					{
						var removed = AppStarter.CategorizedApps[foundIndex].Apps.Remove(foundApp);
						// The stored instance is moved rather than fav, so the entry that was
						// found keeps its identity.
						AppStarter.CategorizedApps[destinationIndex].Apps.Add(foundApp);
					}
					
				}
				fav = null;

				appStarter.SaveMyFavorites();
			}

			cbCategories.SelectedIndex = 0;

			listBox1.Items.Refresh();
			VisualStateManager.GoToElementState(dp, "Normal", true);
		}

		/// <summary>
		/// Contains uses Equals, so links match by file as in btnOK_Click. Only the first holding
		/// category loses the item; if fav is null or not found, nothing is removed, but favorites
		/// are still saved.
		/// </summary>
		private void btnRemoveFromCategory_Click(object sender, RoutedEventArgs e)
		{

			foreach (var cat in AppStarter.CategorizedApps)
			{
				if (cat.Apps.Contains(fav))
				{
					var removed = cat.Apps.Remove(fav);
					break;
				}
			}
			fav = null;

			appStarter.SaveMyFavorites();

			cbCategories.SelectedIndex = 0;

			listBox1.Items.Refresh();

			VisualStateManager.GoToElementState(dp, "Normal", true);
		}

		private void btnEditCategories_Click(object sender, RoutedEventArgs e)
		{
			btnEditCategories.IsChecked = true;
		}

		/// <summary>
		/// With an empty AuthenticationCode, an ExecuteApplication message starts the store app;
		/// with a stored code, the localized NoInternet warning is shown.
		/// </summary>
		private void btnAppStore_Click(object sender, RoutedEventArgs e)
		{
			if (Settings.Applications["branolix.Dev.App.AppStore"].UserSettings["AuthenticationCode"].GetValue(string.Empty) == string.Empty)
			{
				appStarter.SendMessage(MessageTypes.ExecuteApplication, "branolix.Dev.App.AppStarter", "branolix.Dev.App.AppStore");
			}
			else
			{
				var rm = new System.Resources.ResourceManager("branolix.Dev.AppStarter.Properties.Resources", this.GetType().Assembly);

				var result = MessageBox.Show(rm.GetString("NoInternetLabel"), rm.GetString("NoInternetTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Dispatches on the button's DataContext. An AppInfo hides the host, sends StartApp with
		/// its id and records it. A MenuLink is launched. A MenuFolder opens its relative path in
		/// the same kind of view. A MenuBack opens its parent FolderPath, passing it as fullpath
		/// too.
		/// </summary>
		private void btnApp_Click(object sender, RoutedEventArgs e)
		{
			var b = e.Source as Button;
			var menu = b.DataContext;

			if (menu is AppInfo)
			{
				appStarter.Hide();
				var info = menu as AppInfo;
				var m = new branolix.m.Sdk.Message();
				m.Receiver = "branolix.Dev.App.AppStarter";
				m.Type = "StartApp";
				m.Content = info.ApplicationId;
				appStarter.SendMessage(m);
				appStarter.AddToRecentlyUsedApps(info.ApplicationId, "Application");
			}
			else if (menu is MenuLink)
			{
				try
				{
					// If anything in this launch path throws past the inner handlers, the outer
					// catch shows the host window again.
					appStarter.Hide();
					// Links whose name contains "Remote", or whose target path contains "remote",
					// start mstsc instead. On XP nothing is started.
					if (((menu as MenuLink).Name.Contains("Remote") || (((menu as MenuLink).ShellShortcut != null) && (menu as MenuLink).ShellShortcut.Path.Contains("remote"))))
					{
						if (Windows.Version != Windows.WindowsVersion.WinXP)
						{
							// ExpandEnvironmentVariables resolves %SystemRoot%, for example to
							// C:\Windows\system32\mstsc.exe.
							string p = System.Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\mstsc.exe");
							appStarter.StartProcess(p, "", "", false, false);
						}
					}
					else
					{
						var ml = menu as MenuLink;
						if (ml != null)
						{
							if (ml.ShellShortcut != null)
							{
								try
								{
									// Library files are started directly with Process.Start rather
									// than through the host's StartProcess.
									if (ml.ShellShortcut.Path.EndsWith(".library-ms"))
									{
										ProcessStartInfo proc = new ProcessStartInfo(ml.ShellShortcut.Path);
										proc.UseShellExecute = false;
										Process.Start(proc);
									}
									else
									{
										appStarter.StartProcess(ml.ShellShortcut.Path, ml.ShellShortcut.Arguments, ml.ShellShortcut.WorkingDirectory, true, false);
									}
									
								}
								catch (Exception ex)
								{
									// Fallback order: a shortcut with an IconPath and an empty
									// target starts the IconPath. Otherwise the .lnk file itself
									// is started, and if that throws, the file is tried once more
									// with the last flag set.
									Trace.WriteLine("Could not start from AppStarter: " + ex.ToString());

									try
									{
										if (!string.IsNullOrEmpty(ml.ShellShortcut.IconPath))
										{
											if (string.IsNullOrEmpty(ml.ShellShortcut.Path))
											{
												appStarter.StartProcess(ml.ShellShortcut.IconPath, "", "", false, true);
											}
											else
											{
												appStarter.StartProcess((menu as MenuLink).FilePath, "", "", true, false);
											}
										}
										else
										{
											appStarter.StartProcess((menu as MenuLink).FilePath, "", "", true, false);
										}
									}
									catch
									{
										appStarter.StartProcess((menu as MenuLink).FilePath, "", "", true, true);
									}
								}
							}
							else
							{
								appStarter.StartProcess((menu as MenuLink).FilePath, "", "", true, false);
							}
						}
						// Recorded by the link file path, and reached only when no launch attempt
						// threw; Remote links are never recorded.
						appStarter.AddToRecentlyUsedApps((menu as MenuLink).FilePath, "Link");
					}
				}
				catch
				{
					appStarter.Show();
				}
			}
			else if (menu is MenuFolder)
			{
				// The folder's Type selects the pair of roots used for the next view.
				if ((menu as MenuFolder).Type == MenuType.StartMenu)
					ShowStartMenu((menu as MenuFolder).GetRelativeFolderPath());
				else if ((menu as MenuFolder).Type == MenuType.Desktop)
					ShowDesktopMenu((menu as MenuFolder).GetRelativeFolderPath());
                else if ((menu as MenuFolder).Type == MenuType.Documents)
                    ShowMyDocumentsMenu((menu as MenuFolder).GetRelativeFolderPath());
            }
			else if (menu is MenuBack)
			{
				// FolderPath is the parent computed in ShowMenu; empty means the root.
				if ((menu as MenuBack).Type == MenuType.StartMenu)
					ShowStartMenu((menu as MenuBack).FolderPath, (menu as MenuBack).FolderPath);
				else if ((menu as MenuBack).Type == MenuType.Desktop)
					ShowDesktopMenu((menu as MenuBack).FolderPath, (menu as MenuBack).FolderPath);
                else if ((menu as MenuBack).Type == MenuType.Documents)
                    ShowMyDocumentsMenu((menu as MenuBack).FolderPath, (menu as MenuBack).FolderPath);
            }

		}


		/// <summary>
		/// Taken in the constructor and handed to MenuBack entries.
		/// </summary>
		Dispatcher dispatcher;

		public enum AppType
		{
			NETSDK,
			Win32,
			Silverlight,
			XNA
		}

		/// <summary>
		/// Read once from default settings in the constructor.
		/// </summary>
		bool displayStartMenu;
		bool displayDesktop;
        bool displaMyDocumentsForWin8;
    }

}

using branolix.m.Applications;
using branolix.m.Messages;
using branolix.m.Sdk;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// The app launcher: the shell's apps, the user's categories of apps and links (kept in the
    /// user setting "Favorites" as "category|kind|id") and the recently used apps and links.
    /// </summary>
    public class AppStarter : branolix.m.Sdk.App
    {
        private const int RecentlyUsedCount = 5;

        public AppRepository appRepos;

        public static ObservableCollection<CategoryData> CategorizedApps = new ObservableCollection<CategoryData>();

        public ObservableCollection<AppData> RecentlyUsedApps = new ObservableCollection<AppData>();

        private UserControl1 userInterface;

        public AppStarter()
        {
            Result += AppStarter_Result;
        }

        public override void Main(object args)
        {
            SendQuery(Queries.AppRepository);
        }

        /// <summary>
        /// The favourites and recently used entries are read once the shell has handed over its
        /// apps, so that they hold the same AppInfo objects as the repository.
        /// </summary>
        private void AppStarter_Result(object sender, QueryEventArgs e)
        {
            if (e.Query != Queries.AppRepository.ToString())
                return;
            appRepos = e.Result as AppRepository;

            CategorizedApps.Clear();
            foreach (var entry in Settings.UserSettings["Favorites"].GetValue(new List<string>()))
            {
                string[] parts = entry.Split(new[] { '|' }, 3);
                object item = parts.Length == 3 ? FindItem(parts[1], parts[2]) : null;
                if (item == null)
                    continue;
                var category = CategorizedApps.FirstOrDefault(c => c.ID == parts[0]);
                if (category == null)
                    CategorizedApps.Add(category = new CategoryData { ID = parts[0], Apps = new ObservableCollection<object>() });
                category.Apps.Add(item);
            }

            RecentlyUsedApps.Clear();
            foreach (var entry in Settings.UserSettings["RecentlyUsedApps"].GetValue(new List<string>()))
            {
                string[] parts = entry.Split(new[] { '|' }, 2);
                AppData appData = parts.Length == 2 ? NewAppData(parts[0], parts[1]) : null;
                if (appData != null)
                    RecentlyUsedApps.Add(appData);
            }

            // The screen may already show its first view, built before the apps were known.
            if (userInterface != null)
                userInterface.OnAppsLoaded();
        }

        public override FrameworkElement GetUserInterface()
        {
            if (userInterface == null)
            {
                userInterface = new UserControl1(this);
                userInterface.lbRecentlyUsedApps.ItemsSource = RecentlyUsedApps;
            }
            return userInterface;
        }

        /// <summary>
        /// Lists the visible apps of the given category, all of them for "".
        /// </summary>
        public void ShowApps(string category)
        {
            if (appRepos != null)
                userInterface.listBox1.ItemsSource = appRepos.Apps.Where(a => !a.Hidden && (category == "" || a.Category == category)).ToList();
        }

        public void SaveMyFavorites()
        {
            Settings.UserSettings["Favorites"].SetValue(CategorizedApps.SelectMany(c => c.Apps.Select(a => c.ID + "|" +
                (a is AppInfo ? "Application|" + ((AppInfo)a).ApplicationId : "Link|" + ((MenuLink)a).FilePath))).ToList());
        }

        /// <summary>
        /// Puts an app (by its id) or a link (by its file) first in the recently used list.
        /// </summary>
        public void AddToRecentlyUsedApps(string id, string kind)
        {
            AppData appData = NewAppData(kind, id);
            if (appData == null)
                return;
            foreach (var old in RecentlyUsedApps.Where(a => a.ID == id).ToList())
                RecentlyUsedApps.Remove(old);
            RecentlyUsedApps.Insert(0, appData);
            while (RecentlyUsedApps.Count > RecentlyUsedCount)
                RecentlyUsedApps.RemoveAt(RecentlyUsedCount);
            Settings.UserSettings["RecentlyUsedApps"].SetValue(RecentlyUsedApps.Select(a => a.Kind + "|" + a.ID).ToList());
        }

        public void OpenRecentlyUsedApp(AppData appData)
        {
            Hide();
            if (appData.Kind == "Application")
                SendMessage("StartApp", "branolix.Dev.App.AppStarter", appData.ID);
            else
                StartProcess(appData.ID, "", "", true);
            AddToRecentlyUsedApps(appData.ID, appData.Kind);
        }

        private AppData NewAppData(string kind, string id)
        {
            object item = FindItem(kind, id);
            if (item == null)
                return null;
            return new AppData { ID = id, Kind = kind, Name = item is AppInfo ? ((AppInfo)item).Name : ((MenuLink)item).Name };
        }

        /// <summary>
        /// The app of the repository with the id, or a link to the file; null when gone.
        /// </summary>
        private object FindItem(string kind, string id)
        {
            if (kind == "Application")
                return appRepos == null ? null : appRepos.FindAppByApplicationID(id);
            return File.Exists(id) ? new MenuLink(UserControl1.GetLocalizedPath(id), id) : null;
        }

        /// <summary>
        /// The apps and links the user put into one category.
        /// </summary>
        public class CategoryData
        {
            public string ID { get; set; }

            public ObservableCollection<object> Apps { get; set; }
        }

        /// <summary>
        /// A recently used app ("Application", by its id) or link ("Link", by its file).
        /// </summary>
        public class AppData
        {
            public string Name { get; set; }

            public string Kind { get; set; }

            public string ID { get; set; }
        }
    }
}

/*
 * Builds a menu tree from a directory tree in which each folder name holds an optional numeric
 * index, a display name and an optional background color, separated by "--", as in
 * "03--Games--Red". GetItems lists a folder's subfolders, turns each into a MenuItem through
 * GetItem, and sorts them by index, falling back to name. GetItem takes its background color and
 * wallpaper from the parent folder by calling itself on that parent, climbing until it reaches the
 * root path. IsIndexUsed, AddIndexToItems, RefreshItemsNames and Rename rewrite folder names on
 * disk to add, renumber or change these segments, and ReplaceFirst does the in-name substitution
 * for them. IsSelected and IsExpanded hold tree view state and raise change notifications.
 */
namespace branolix.m.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Assemblies;
    using Color = System.Windows.Media.Color;
    using Colors = System.Windows.Media.Colors;
    using SearchOption = System.IO.SearchOption;

    /// <summary>
    /// Class that represents a single item or folder displayed to the user.
    /// </summary>
    public class MenuItem : BaseMenuItem
    {
        /// <summary>
        /// Mutable static read by the constructor, so changing it affects only items created
        /// afterwards; GetItem replaces it whenever a folder or one of its ancestors names a color.
        /// </summary>
        public static Color DefaultBackgroundColor = Colors.Navy;

        /// <summary>
        /// Name, that is skipped when listing folders
        /// </summary>
        public static string IGNORE_PATH = "ignore.txt";

        /// <summary>
        /// Name, that is skipped when listing folders
        /// </summary>
        public static string LANG_PATH = "lang.txt";

        /// <summary>
        /// Private backing field
        /// </summary>
        private ObservableCollection<MenuItem> _subItems;

        /// <summary>
        /// Private backing field
        /// </summary>
        private MenuItem _parent;

        /// <summary>
        /// Private backing field
        /// </summary>
        private static Comparison<MenuItem> _sort;

        /// <summary>
        /// Private backing field
        /// </summary>
        private bool _selected = false;

        /// <summary>
        /// Private backing field
        /// </summary>
        private bool _expanded = false;

        /// <summary>
        /// An Index of int.MaxValue marks an item whose folder name carries no parsable index,
        /// which makes the sort in GetItems place it after every indexed item.
        /// </summary>
        public MenuItem()
        {
            Index = int.MaxValue;
            int index = Index;
            IndexString = index.ToString();
            BackgroundColor = DefaultBackgroundColor;
            SubItems = new ObservableCollection<MenuItem>();
        }

        /// <summary>
        /// The items contained in this menu item
        /// </summary>
        public ObservableCollection<MenuItem> SubItems
        {
            get { return _subItems; }
            set { _subItems = value; }
        }

        /// <summary>
        /// A flag indicating whether or not this menu item is currently selected
        /// </summary>
        public bool IsSelected
        {
            get { return _selected; }
            set
            {
                // Notification is raised only on an actual change, so setting the same value again
                // does not re-trigger bound views.
                if (value != _selected)
                {
                    _selected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// A flage indicating whether or not the children of this menu item are currently displayed to the user
        /// </summary>
        public bool IsExpanded
        {
            get { return _expanded; }
            set
            {
                if (value != _expanded)
                {
                    _expanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// The parent menu item
        /// </summary>
        public MenuItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Find the path of the folder with the specified name
        /// </summary>
        /// <param name="name">The name of the folder to search for (w/o index or custom color)</param>
        /// <param name="rootPath">The folder where the search begins</param>
        /// <returns>The path of the specified folder or null, if no folder was found</returns>
        public static string FindPath(string name, string rootPath)
        {
            var folders = Directory.EnumerateDirectories(rootPath, "*.*", SearchOption.TopDirectoryOnly);
            foreach (var folder in folders)
            {
                string folderName = Path.GetFileName(folder);
                // The comparison is case-insensitive and checks every "--" segment, so for
                // "03--Games--Red" the names "games", "03" and "red" all match, and the first
                // matching folder in enumeration order is returned.
                string[] parts = folderName.ToLower().Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts != null && parts.Contains(name.ToLower()))
                    return folder;
            }
            return null;
        }
        /// <summary>
        /// Refresh the indecies of all items in the root parth
        /// </summary>
        /// <param name="rootPath">The path to refresh the items in</param>
        public static void RefreshItemsNames(string rootPath)
        {
            // Renumbering only happens when at least one folder already has a numeric index; a
            // folder set without indexes is left for AddIndexToItems.
            var hasIndecies = IsIndexUsed(rootPath);
            if (hasIndecies)
            {
                var folders = Directory.EnumerateDirectories(rootPath, "*.*", SearchOption.TopDirectoryOnly);
                // The first pass finds the highest existing index and counts folders with fewer
                // than two segments, so that the padding width can cover the indexes handed out
                // later.
                int greatest = -1;
                int unindexed = 0;
                foreach (var folder in folders)
                {
                    string folderName = Path.GetFileName(folder);
                    if (folderName.ToLower() != LANG_PATH && folderName.ToLower() != IGNORE_PATH)
                    {
                        var parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (parts == null || parts.Count() <= 1)
                            unindexed++;
                        else
                        {
                            int index = -1;
                            var success = int.TryParse(parts[0], out index);
                            if (success && index > greatest)
                                greatest = index;
                        }
                    }
                }
                // Reached only with some index of 0 or more, which IsIndexUsed already guarantees
                // unless the only numeric prefixes are negative.
                if (greatest > -1)
                {
                    //Resorting
                    int total = greatest + unindexed;
                    // Worked example: with a greatest index of 9 and 2 unindexed folders, total is
                    // 11, digits is 2, and the two unindexed folders become 10 and 11.
                    int digits = total.ToString().Length;
                    int next = greatest;
                    // The folders sequence is lazy, so this second pass enumerates the directory
                    // again rather than reusing the first pass's results.
                    foreach (var folder in folders)
                    {
                        string folderName = Path.GetFileName(folder);
                        if (folderName.ToLower() != LANG_PATH && folderName.ToLower() != IGNORE_PATH)
                        {
                            var parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                            if (parts == null || parts.Count() <= 1)
                            {
                                // An unindexed folder gets the next number after the current
                                // greatest, and the name is split again so that parts[0] is the
                                // new index.
                                next += 1;
                                folderName = next + "--" + folderName;
                                parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                            }
                            int index = -1;
                            var success = int.TryParse(parts[0], out index);
                            // Covers folders such as "Games--Red", which have two segments but no
                            // numeric prefix; they are counted as indexed in the first pass but
                            // still receive a new number here.
                            if (!success)
                            {
                                next += 1;
                                folderName = next + "--" + folderName;
                                parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                            }
                            success = int.TryParse(parts[0], out index);
                            if (success)
                            {
                                // The index is re-rendered with the format built from
                                // StringResolver.Get(53) and the digit count, so existing and new
                                // indexes share one width.
                                var nameIndex = index.ToString(string.Format(StringResolver.Get(53), digits));
                                var parentFolder = Path.GetDirectoryName(folder);
                                // Only the leading occurrence of the old index text in the name
                                // is replaced.
                                var newFolder = Path.Combine(parentFolder, ReplaceFirst(folderName, parts[0], nameIndex));
                                // A rename that fails, for example because the target name already
                                // exists, is silently skipped and the loop continues with the next
                                // folder.
                                try
                                {
                                    if (folder != newFolder)
                                        Directory.Move(folder, newFolder);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Add an index to all items in the root parth
        /// </summary>
        /// <param name="rootPath">The path to add the indecies in</param>
        public static void AddIndexToItems(string rootPath)
        {
            // Unlike RefreshItemsNames, this prefixes every folder, whether or not it already has
            // an index.
            var folders = Directory.EnumerateDirectories(rootPath, "*.*", SearchOption.TopDirectoryOnly);
            int nextIndex = 0;
            // The count includes the ignore and lang entries, so the digit width is derived from
            // all subfolders: 12 folders give a width of 2.
            int greatest = folders.Count();
            int digits = greatest.ToString().Length;
            foreach (var folder in folders)
            {
                string folderName = Path.GetFileName(folder);
                if (folderName.ToLower() != LANG_PATH && folderName.ToLower() != IGNORE_PATH)
                {
                    // Numbering starts at 1 and follows directory enumeration order, and each
                    // folder becomes "index--originalName".
                    nextIndex += 1;
                    var nameIndex = nextIndex.ToString(string.Format(StringResolver.Get(53), digits));
                    try
                    {
                        Directory.Move(folder, Path.Combine(Path.GetDirectoryName(folder), nameIndex + "--" + folderName));
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Determines wether or not the items contained in this menu item have indecies
        /// </summary>
        /// <returns></returns>
        public static bool IsIndexUsed(string rootPath)
        {
            var folders = Directory.EnumerateDirectories(rootPath, "*.*", SearchOption.TopDirectoryOnly);
            foreach (var folder in folders)
            {
                string folderName = Path.GetFileName(folder);
                if (folderName.ToLower() != LANG_PATH && folderName.ToLower() != IGNORE_PATH)
                {
                    var parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Names with a single segment cannot carry an index, so "5" alone does not
                    // count while "5--Games" does.
                    if (parts == null || parts.Count() <= 1)
                        continue;
                    int index = -1;
                    var success = int.TryParse(parts[0], out index);
                    if (success)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Changes any of the index, name and color segments of a folder, renames it on disk and
        /// returns the new full path. A null or empty argument leaves that segment unchanged,
        /// except that an empty newColor removes the color. Example: "03--Games" with newIndex "04"
        /// and newColor "Red" becomes "04--Games" and then "04--Games--Red".
        /// </summary>
        public static string Rename(string folderPath, string newIndex, string newName, string newColor)
        {
            var folder = Path.GetFileName(folderPath);
            string[] parts = folder.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts == null || parts.Length < 1)
                return null;
            // Names with a leading or trailing "--" are not treated as structured, so no index is
            // added to them.
            if (!string.IsNullOrEmpty(newIndex) && !folder.StartsWith("--") && !folder.EndsWith("--"))
            {

                if (parts.Length == 1)
                {
                    folder = newIndex + "--" + folder;
                }
                else
                {
                    int index = -1;
                    bool success = int.TryParse(parts[0], out index);
                    if (success)
                    {
                        folder = ReplaceFirst(folder, parts[0], newIndex);
                    }
                    else
                    {
                        folder = newIndex + "--" + folder;
                    }
                }
            }
            // The name is split again because the index step may have changed the segments.
            if (!string.IsNullOrEmpty(newName))
            {
                parts = folder.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts == null || parts.Length < 1)
                    return null;
                // A single-segment or malformed name is replaced whole, which also drops anything
                // that was attached to it.
                if (parts.Length == 1 || folder.StartsWith("--") || folder.EndsWith("--"))
                {
                    folder = newName;
                }
                else
                {
                    int index = -1;
                    bool success = int.TryParse(parts[0], out index);
                    if (success)
                    {
                        if (parts.Length > 1)
                            folder = ReplaceFirst(folder, parts[1], newName);
                    }
                    else
                    {
                        folder = ReplaceFirst(folder, parts[0], newName);
                    }
                }
            }
            // A null newColor means "leave the color alone", while an empty string means "remove
            // it".
            if (newColor != null && !folder.StartsWith("--") && !folder.EndsWith("--"))
            {
                parts = folder.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts == null || parts.Length < 1)
                    return null;
                // With two segments and a numeric first one, the name is "index--name" and has no
                // color to remove, so nothing changes.
                if (string.Equals(newColor, string.Empty))
                {
                    if (parts.Length == 2)
                    {
                        int index = -1;
                        bool success = int.TryParse(parts[0], out index);
                        if (success)
                        {
                        }
                        else
                        {
                            folder = ReplaceFirst(folder, "--" + parts[1], string.Empty);
                        }
                    }
                    else if (parts.Length == 3)
                    {
                        // Cuts the last segment plus its "--" separator: "03--Games--Red" becomes
                        // "03--Games".
                        folder = folder.Substring(0, folder.Length - parts[2].Length - 2);
                    }
                }
                else
                {
                    if (parts.Length == 1)
                    {
                        folder = folder + "--" + newColor;
                    }
                    else if (parts.Length == 2)
                    {
                        int index = -1;
                        bool success = int.TryParse(parts[0], out index);
                        if (success)
                        {
                            folder = folder + "--" + newColor;
                        }
                        else
                        {
                            // Here the two segments are "name--color", so the old color text at
                            // the end is replaced in place.
                            folder = folder.Substring(0, folder.Length - parts[1].Length) + newColor;
                        }
                    }
                    else if (parts.Length == 3)
                    {
                        folder = folder.Substring(0, folder.Length - parts[2].Length) + newColor;
                    }
                }

            }
            // When the name is unchanged no move is attempted, and the computed path is still
            // returned; errors from Directory.Move propagate to the caller.
            try
            {
                var fullPath = Path.Combine(Path.GetDirectoryName(folderPath), folder);
                if (!string.Equals(folderPath, fullPath))
                    Directory.Move(folderPath, fullPath);
                return fullPath;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replaces only the first occurrence of search in text and returns text unchanged when it
        /// is not found; for example ReplaceFirst("3--Games", "3", "03") gives "03--Games".
        /// </summary>
        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Retrieves the items of all folders of a given folder
        /// </summary>
        /// <param name="folderPath">The folder to search in</param>
        /// <returns></returns>
        public static List<MenuItem> GetItems(string folderPath, string rootPath)
        {
            // Returns null rather than an empty list for a missing folder, so callers must
            // distinguish the two cases.
            if (!Directory.Exists(folderPath))
                return null;
            List<MenuItem> items = new List<MenuItem>();
            var folders = Directory.EnumerateDirectories(folderPath);
            foreach (var folder in folders)
            {
                string folderName = Path.GetFileName(folder);
                // These checks compare names exactly, while the indexing methods compare
                // lowercased names.
                if (folderName == LANG_PATH || folderName == IGNORE_PATH)
                    continue;
                var item = GetItem(folder, rootPath);
                items.Add(item);
            }
            // The comparison is created once and kept in the static _sort field for all later
            // calls. Two unindexed items are ordered by name, and every other pair by Index, so
            // unindexed items (int.MaxValue) come after indexed ones.
            items.Sort(_sort ?? (_sort = (mI1, mI2) =>
            {
                if (mI1.Index == int.MaxValue && mI2.Index == int.MaxValue)
                    return mI1.Name.CompareTo(mI2.Name);
                else
                {
                    var index = mI1.Index;
                    return index.CompareTo(mI2.Index);
                }
            }));
            return items;
        }

        /// <summary>
        /// Ready and create a menu item from a folder
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static MenuItem GetItem(string folder, string rootPath)
        {
            // A null result here means the folder was empty, the root was empty or the directory
            // does not exist.
            if (string.IsNullOrEmpty(folder))
                return null;
            if (string.IsNullOrEmpty(rootPath))
                return null;
            if (!Directory.Exists(folder))
                return null;
            MenuItem item = new MenuItem();
            item.FolderPath = folder;
            string folderName = Path.GetFileName(folder);
            // The segment count decides the layout: three segments are index, name and color; two
            // are either index and name or name and color; any other count makes the whole folder
            // name the display name.
            string[] parts = folderName.Split(new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
            bool customColor = false;
            if (parts.Length == 3)
            {
                int index = 0;
                bool success = int.TryParse(parts[0], out index);
                if (success)
                {
                    item.Index = index;
                    item.IndexString = parts[0];
                }
                item.Name = parts[1];
                try
                {
                    item.BackgroundColor = (Color)ColorConverter.ConvertFromString(parts[2]);
                    customColor = true;
                }
                catch
                {
                    success = false;
                }
                // If either the index or the color fails to parse, the display name falls back to
                // the full folder name, although a parsed index or color is still kept.
                if (!success)
                {
                    item.Name = folderName;
                }
            }
            else if (parts.Length == 2)
            {
                // A numeric first segment means "index--name"; otherwise the pair is read as
                // "name--color", and a color that cannot be parsed makes the whole folder name the
                // display name.
                int index = 0;
                bool success = int.TryParse(parts[0], out index);
                if (success)
                {
                    item.Index = index;
                    item.IndexString = parts[0];
                    item.Name = parts[1];
                }
                else
                {
                    item.Name = parts[0];
                    try
                    {
                        item.BackgroundColor = (Color)ColorConverter.ConvertFromString(parts[1]);
                        customColor = true;
                    }
                    catch
                    {
                        item.Name = folderName;
                    }
                }
            }
            else
                item.Name = folderName;
            // Without its own color, a folder takes its parent's color by building the parent's
            // item through this same method, so the color is resolved up the chain to the nearest
            // colored ancestor or to the root. The chain stops where the path equals rootPath
            // exactly, or where GetParent returns null.
            if (!customColor && folder != rootPath)
            {
                var parent = Directory.GetParent(folder);
                if (parent != null)
                {
                    var parentItem = GetItem(parent.FullName, rootPath);
                    item.BackgroundColor = parentItem.BackgroundColor;
                    item.HasCustomColor = false;
                }
            }
            else
            {
                // The root never reports a custom color, even when its own name contains one.
                if (customColor && folder != rootPath)
                    item.HasCustomColor = true;
                else item.HasCustomColor = false;
            }
            // A folder's own back.png is used first; otherwise the wallpaper is inherited from the
            // nearest ancestor up to the root, and a root without back.png leaves it unset.
            string backgroundFile = Path.Combine(folder, "back.png");
            if (File.Exists(backgroundFile))
            {
                item.WallpaperPath = backgroundFile;
            }
            else
            {
                // Each inheritance step calls GetItem on the parent, which repeats the name
                // parsing and the color lookup for every ancestor as well.
                if (folder != rootPath)
                {
                    var parent = Directory.GetParent(folder);
                    if (parent != null)
                    {
                        var parentItem = GetItem(parent.FullName, rootPath);
                        item.WallpaperPath = parentItem.WallpaperPath;
                    }
                }
            }
            string iconFile = Path.Combine(folder, "icon.png");
            if (File.Exists(iconFile))
            {
                item.IconPath = iconFile;
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be closed
                    // immediately afterwards without the bitmap still needing the file.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    FileStream stream = new FileStream(iconFile, FileMode.Open, FileAccess.Read);
                    image.StreamSource = stream;
                    image.EndInit();
                    // The stream is closed right after decoding so that icon.png is not held open;
                    // if loading throws, the error is ignored and Icon stays unset while IconPath
                    // is already assigned.
                    image.StreamSource.Close();
                    image.StreamSource.Dispose();
                    item.Icon = image;
                }
                catch { }
            }
            return item;
        }
    }
}

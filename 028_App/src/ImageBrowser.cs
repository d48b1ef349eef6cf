/*
 * Browses a folder of image files inside a WPF control. Files that match an extension filter are
 * listed as thumbnails and subfolders as buttons, and copy, cut, paste, delete and import run
 * through the Windows shell. Assigning SelectedPath reloads both lists through LoadDirectory.
 * Scroll events restart a timer whose ticks, once scrolling pauses, call LoadVisibleThumbnails, so
 * only realized, on-screen items load their thumbnail. Opening an item shows its preview in an
 * overlay or a full-size viewer, and keys, buttons and swipes step through the list by raising the
 * previous and next buttons' Click events.
 */
using System.Linq;

namespace App
{
    public partial class ImageBrowser : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// SHFileOperation
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHFileOperation", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int SHFileOperation(ref ShellFileOperation fileOperation);

        /// <summary>
        /// Managed layout of the shell's file-operation structure passed by reference to
        /// SHFileOperation; the field order must stay as declared because it is marshaled
        /// sequentially.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public struct ShellFileOperation
        {
            /// <summary>
            /// Zero, the default here, gives the shell's dialogs no owner window.
            /// </summary>
            public System.IntPtr OwnerWindow;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public int Operation;
            /// <summary>
            /// One or more paths, each ending in a null character, with one extra null closing the
            /// list, as built by the paste, delete and import handlers.
            /// </summary>
            public string SourcePaths;
            /// <summary>
            /// Destination folder in the same double-null form; not used by a delete.
            /// </summary>
            public string TargetPaths;
            /// <summary>
            /// A short, so only constant flag combinations that fit 16 bits can be assigned: 0x40 |
            /// 0x4000 is 0x4040, which is 16448.
            /// </summary>
            public short Flags;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            public bool OperationsAborted;
            /// <summary>
            /// Zero here; the handlers read back no rename mappings.
            /// </summary>
            public System.IntPtr NameMappings;
            /// <summary>
            /// Zero here; the handlers set no progress-dialog title.
            /// </summary>
            public string ProgressTitle;
        };

        /// <summary>
        /// Shell operation codes stored in ShellFileOperation.Operation.
        /// </summary>
        private const int FO_MOVE = 1;
        private const int FO_COPY = 2;
        private const int FO_DELETE = 3;
        /// <summary>
        /// Moves deleted files to the Recycle Bin where possible instead of removing them at once.
        /// </summary>
        private const int FOF_ALLOWUNDO = 0x40;
        private const int FOF_NOCONFIRMATION = 16;
        /// <summary>
        /// Warns before a file would be deleted permanently rather than recycled.
        /// </summary>
        private const int FOF_WANTNUKEWARNING = 16384;

        /// <summary>
        /// Counts timer ticks since the last scroll event; reset to zero on every scroll so loading
        /// waits for a pause.
        /// </summary>
        int scrollTickCount;
        /// <summary>
        /// The element that last raised ScrollChanged; LoadVisibleThumbnails measures visibility
        /// against it.
        /// </summary>
        object lastScrollSource;

        /// <summary>
        /// Navigation upper bound: the level-up button never leaves a path starting with this
        /// value.
        /// </summary>
        private string rootPath;
        /// <summary>
        /// Lowercased list of extensions that LoadDirectory splits and compares against each file's
        /// extension.
        /// </summary>
        private string filterString;
        /// <summary>
        /// Last folder chosen in the import dialog, offered again next time.
        /// </summary>
        private string importTargetDir;

        /// <summary>
        /// Touch position from the last TouchDown, relative to this control; null until the first
        /// touch.
        /// </summary>
        protected System.Windows.Input.TouchPoint touchStartPoint;
        /// <summary>
        /// Set once a swipe has fired, so one gesture triggers at most until the finger lifts.
        /// </summary>
        bool swipeHandled;

        /// <summary>
        /// The property name comes from resource string 414; the default value is an empty string.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedPathProperty = System.Windows.DependencyProperty.Register(StringResources.Get(414), typeof(string), typeof(ImageBrowser), new System.Windows.PropertyMetadata(""));

        /// <summary>
        /// Observable so the bound lists update as LoadDirectory clears and fills them; FileItem
        /// instances are added here and cast back from the selection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ThumbnailItem> thumbItems = new System.Collections.ObjectModel.ObservableCollection<ThumbnailItem>();
        private System.Collections.ObjectModel.ObservableCollection<string> folderItems = new System.Collections.ObjectModel.ObservableCollection<string>();
        /// <summary>
        /// Ticks every 100 ms while running; see delayedScrollTimer_Tick for when loading happens.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer delayedScrollTimer = new System.Windows.Threading.DispatcherTimer();

        public ImageBrowser()
        {
            InitializeComponent();

            // Turns off stylus press-and-hold, flicks and tap feedback, so touch input reaches the
            // handlers below directly.
            System.Windows.Input.Stylus.SetIsPressAndHoldEnabled(this, false);
            System.Windows.Input.Stylus.SetIsFlicksEnabled(this, false);
            System.Windows.Input.Stylus.SetIsTapFeedbackEnabled(this, false);

            // Lists are bound before any folder is loaded, so the first LoadDirectory fills
            // visible controls.
            thumbList.ItemsSource = thumbItems;
            folderList.ItemsSource = folderItems;

            delayedScrollTimer.Interval = System.TimeSpan.FromMilliseconds(100);
            delayedScrollTimer.Tick += delayedScrollTimer_Tick;

            // Must be set before RootPath: the RootPath setter loads a folder and LoadDirectory
            // splits filterString inside its try, so a null filter would leave both lists empty.
            filterString = StringResources.Get(42);

            // Starts at the root of the drive holding the Windows folder, for example "C:\\".
            RootPath = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows));
            ImportTargetDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        }

        /// <summary>
        /// Puts the paths on the clipboard as a file drop with a four-byte drop-effect value, 2 for
        /// cut and 5 for copy. btnActionPaste_Click reads the first byte back. A null array does
        /// nothing; an empty one still replaces the clipboard.
        /// </summary>
        void CopyFilesToClipboard(bool cut, string[] files)
        {
            if (files != null)
            {
                System.Windows.IDataObject dataObject;
                System.IO.MemoryStream dropEffectStream;
                byte[] dropEffectBytes;
                byte[] dropEffect = cut ? new byte[] { 2, 0, 0, 0 } : new byte[] { 5, 0, 0, 0 };

                dataObject = new System.Windows.DataObject(System.Windows.DataFormats.FileDrop, files);
                dropEffectStream = new System.IO.MemoryStream(4);
                dropEffectBytes = dropEffect;
                dropEffectStream.Write(dropEffectBytes, 0, dropEffectBytes.Length);

                dataObject.SetData(StringResources.Get(1), dropEffectStream);
                System.Windows.Clipboard.SetDataObject(dataObject);
            }
        }

        /// <summary>
        /// Setter normalizes the value with GetFullPath and keeps it only if that directory exists;
        /// otherwise the old root stays. A null or empty value makes GetFullPath throw.
        /// </summary>
        public string RootPath
        {
            get
            {
                return rootPath;
            }
            set
            {
                string fullPath = null;

                fullPath = System.IO.Path.GetFullPath(value);
                if (System.IO.Directory.Exists(fullPath))
                {
                    rootPath = fullPath;
                    // Also navigates to the new root, which reloads the lists.
                    SelectedPath = fullPath;
                }
            }
        }

        public string ImportTargetDir
        {
            get
            {
                return importTargetDir;
            }
            set
            {
                importTargetDir = value;
            }
        }

        public string FilterString
        {
            get
            {
                return filterString;
            }
            set
            {
                // Lowercased so it matches the lowercased file extensions in LoadDirectory. A null
                // value throws here before anything reloads.
                filterString = value.ToLower();
                RefreshCurrentDir();
            }
        }

        /// <summary>
        /// Only assignments through this wrapper reload the folder; WPF bindings and direct
        /// SetValue calls write the dependency property without calling LoadDirectory.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                return (string)GetValue(SelectedPathProperty);
            }
            set
            {
                SetValue(SelectedPathProperty, value);
                LoadDirectory(value);
            }
        }

        /// <summary>
        /// Reloads the current folder, then loads thumbnails for items visible in the last scrolled
        /// element.
        /// </summary>
        void RefreshCurrentDir()
        {
            LoadDirectory(SelectedPath);
            LoadVisibleThumbnails(lastScrollSource);
        }

        void SetLoading(bool isLoading)
        {
            if (isLoading)
            {
                loadingProgressBar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed, so the bar keeps its layout space.
                loadingProgressBar.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears both lists first, so a missing path leaves them empty. Files come from a
        /// non-recursive enumeration and pass only if their lowercased extension, including its dot
        /// (".JPG" becomes ".jpg"), is among the filter entries. When filterString equals resource
        /// string 52, every file passes. Enumeration is lazy, so an error part way through is
        /// caught and keeps the items added so far.
        /// </summary>
        void LoadDirectory(string path)
        {
            System.Collections.Generic.IEnumerable<string> files;
            System.Collections.Generic.IEnumerable<string> directories;
            string[] extensions;
            FileItem fileItem;

            SetLoading(true);

            thumbItems.Clear();
            folderItems.Clear();

            try
            {
                if (System.IO.Directory.Exists(path))
                {
                    files = System.IO.Directory.EnumerateFiles(path, StringResources.Get(42), System.IO.SearchOption.TopDirectoryOnly);
                    directories = System.IO.Directory.EnumerateDirectories(path);
                    extensions = filterString.Split(StringResources.Get(49).ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

                    foreach (var file in files)
                    {
                        if (filterString == StringResources.Get(52) || extensions.Contains(System.IO.Path.GetExtension(file).ToLower()))
                        {
                            fileItem = new FileItem(file);
                            thumbItems.Add(fileItem);
                        }
                    }

                    foreach (var directory in directories)
                    {
                        folderItems.Add(directory);
                    }
                }
            }
            catch
            {
            }

            if (folderItems.Count > 0)
            {
                // Scrolls the folder list back to its first entry after each load.
                folderList.ScrollIntoView(folderItems.First());
            }

            SetLoading(false);
        }

        /// <summary>
        /// Each scroll resets the tick count and starts the timer, so loading is deferred until
        /// scrolling pauses.
        /// </summary>
        void lbThumbList_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            lastScrollSource = sender;
            scrollTickCount = 0;
            delayedScrollTimer.Start();
        }

        /// <summary>
        /// Loads only on the sixth tick with no scroll in between. Scrolling at 0 ms gives ticks at
        /// about 100 to 600 ms, and the tick at 600 ms makes the count 6 and triggers the load.
        /// </summary>
        void delayedScrollTimer_Tick(object sender, System.EventArgs e)
        {
            scrollTickCount++;

            if (scrollTickCount > 5)
            {
                delayedScrollTimer.Stop();
                scrollTickCount = 0;
                LoadVisibleThumbnails(lastScrollSource);
            }
        }

        /// <summary>
        /// Maps the element's own rectangle into the container's coordinates and reports any
        /// overlap with the container's area, so a partly shown item counts as visible. The
        /// container must be a visual ancestor of the element, or TransformToAncestor throws.
        /// </summary>
        bool IsElementVisible(System.Windows.FrameworkElement element, System.Windows.FrameworkElement container)
        {
            System.Windows.Media.GeneralTransform transform;
            System.Windows.Rect elementBounds;
            System.Windows.Rect containerBounds;

            transform = element.TransformToAncestor(container);

            elementBounds = transform.TransformBounds(new System.Windows.Rect(new System.Windows.Point(0, 0), element.RenderSize));
            containerBounds = new System.Windows.Rect(new System.Windows.Point(0, 0), container.RenderSize);

            return containerBounds.IntersectsWith(elementBounds);
        }

        void lbFolderListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string folder;

            // The button's DataContext is a full directory path from folderItems.
            folder = (sender as System.Windows.Controls.Button).DataContext as string;
            SelectedPath = folder;
        }

        void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs the storyboard stored under resource key 55 on overlayBorder; Begin(this) resolves
        /// its target names from this control.
        /// </summary>
        void HideOverlay()
        {
            System.Windows.Media.Animation.Storyboard storyboard;

            storyboard = (System.Windows.Media.Animation.Storyboard)overlayBorder.FindResource(StringResources.Get(55));
            storyboard.Begin(this);
        }

        void btnNextItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Steps the selection, then rebuilds the preview in whichever host is showing: the
                // full viewer if visible, else the overlay.
                thumbList.SelectedIndex++;

                if (itemDetailsViewer.IsVisible)
                {
                    // The old preview is detached before CreatePreview builds the new one.
                    itemDetailsViewer.Child = null;
                    itemDetailsViewer.Child = (thumbList.SelectedItem as FileItem).CreatePreview();
                }
                else
                {
                    previewBorder.Child = null;
                    previewBorder.Child = (thumbList.SelectedItem as FileItem).CreatePreview();
                }
            }
            catch
            {
            }
        }

        void btnPrevItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // At the first item, or with nothing selected, nothing happens.
                if (thumbList.SelectedIndex > 0)
                {
                    thumbList.SelectedIndex--;
                    if (itemDetailsViewer.IsVisible)
                    {
                        itemDetailsViewer.Child = null;
                        itemDetailsViewer.Child = (thumbList.SelectedItem as FileItem).CreatePreview();
                    }
                    else
                    {
                        previewBorder.Child = null;
                        previewBorder.Child = (thumbList.SelectedItem as FileItem).CreatePreview();
                    }
                }
            }
            catch
            {
            }
        }

        void btnFolderLevelUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.IO.DirectoryInfo parent;
            string parentPath;

            // Null when SelectedPath is already a drive root.
            parent = System.IO.Directory.GetParent(SelectedPath);

            if (parent != null)
            {
                parentPath = parent.FullName;

                if (System.IO.Directory.Exists(parentPath))
                {
                    // Keeps navigation inside the root. With root "C:\\Photos", the parent of
                    // "C:\\Photos\\2020" passes, but the parent of "C:\\Photos", which is "C:\\",
                    // does not.
                    if (parentPath.StartsWith(rootPath))
                    {
                        SelectedPath = parentPath;
                    }
                }
            }
        }

        /// <summary>
        /// Loads thumbnails only for items not yet loaded whose container is realized and overlaps
        /// scrollSource. Virtualized items have no container, ContainerFromItem returns null, and
        /// they are skipped until scrolled into view.
        /// </summary>
        void LoadVisibleThumbnails(object scrollSource)
        {
            System.Windows.FrameworkElement container;
            ThumbnailItem thumbnailItem;
            System.Windows.FrameworkElement itemContainer;

            SetLoading(true);

            container = (System.Windows.FrameworkElement)scrollSource;

            foreach (var item in thumbList.Items)
            {
                thumbnailItem = (ThumbnailItem)item;

                if (thumbnailItem.IsThumbLoaded) continue;

                itemContainer = thumbList.ItemContainerGenerator.ContainerFromItem(thumbnailItem) as System.Windows.FrameworkElement;

                if (itemContainer != null)
                {
                    if (IsElementVisible(itemContainer, container))
                    {
                        thumbnailItem.LoadThumbnail();
                    }
                }
            }
            SetLoading(false);
        }

        void CloseDetailsViewer()
        {
            itemDetailsViewer.Child = null;
            itemDetailsViewer.Visibility = System.Windows.Visibility.Hidden;
        }

        void ShowSelectedItem()
        {
            ShowSelectedItem(false);
        }

        /// <summary>
        /// With no selection nothing happens. false shows the preview in the overlay and starts
        /// storyboard resource 118. true shows it in the full-size details viewer.
        /// </summary>
        void ShowSelectedItem(bool fullView)
        {
            System.Windows.Media.Animation.Storyboard storyboard;

            if (thumbList.SelectedItem != null)
            {
                if (fullView == false)
                {
                    previewBorder.Child = null;
                    previewBorder.Child = (thumbList.SelectedItem as FileItem).CreatePreview();

                    storyboard = (System.Windows.Media.Animation.Storyboard)overlayBorder.FindResource(StringResources.Get(118));
                    storyboard.Begin(this);
                }
                else
                {
                    itemDetailsViewer.Child = null;
                    itemDetailsViewer.Child = (thumbList.SelectedItem as FileItem).CreatePreview();
                    itemDetailsViewer.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        void btnActionCopy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Collections.Generic.List<string> fileNames;
            FileItem fileItem;

            fileNames = new System.Collections.Generic.List<string>();

            // Collects the selected files' paths in selection order; an empty selection yields an
            // empty array.
            foreach (var selectedItem in thumbList.SelectedItems)
            {
                fileItem = (FileItem)selectedItem;
                fileNames.Add(fileItem.Filename);
            }
            CopyFilesToClipboard(false, fileNames.ToArray());
        }

        void btnActionCut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var fileNames = new System.Collections.Generic.List<string>();

            foreach (var selectedItem in thumbList.SelectedItems)
            {
                var fileItem = (FileItem)selectedItem;
                fileNames.Add(fileItem.Filename);
            }
            CopyFilesToClipboard(true, fileNames.ToArray());
        }

        void btnActionPaste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.IDataObject dataObject;
            string[] files;
            System.IO.MemoryStream dropEffectStream;
            int dropEffect;
            bool isCut;

            ShellFileOperation fileOperation;

            dataObject = System.Windows.Clipboard.GetDataObject();

            // Only a clipboard file list can be pasted; anything else returns at once.
            if (dataObject.GetDataPresent(System.Windows.DataFormats.FileDrop) == false) return;

            files = (string[])dataObject.GetData(System.Windows.DataFormats.FileDrop);
            dropEffectStream = (System.IO.MemoryStream)dataObject.GetData(StringResources.Get(1), true);

            // Only the first byte of the drop-effect stream is read. 2 comes from a cut and 5 from
            // a copy, as written by CopyFilesToClipboard. Any other value leaves the clipboard
            // untouched and nothing happens.
            // Without a drop-effect entry the list is treated as a copy.
            switch (dropEffect = dropEffectStream != null ? dropEffectStream.ReadByte() : 5)
            {
                case 2:
                case 5:
                    isCut = dropEffect == 2;
                    fileOperation = new ShellFileOperation();

                    fileOperation.Operation = isCut ? FO_MOVE : FO_COPY;
                    // A cut becomes a move into the current folder. Without
                    // FOF_NOCONFIRMATION the shell still asks before overwriting.
                    fileOperation.Flags = FOF_ALLOWUNDO | FOF_WANTNUKEWARNING;

                    foreach (var file in files)
                    {
                        // SourcePaths starts null, and concatenating onto null yields the string,
                        // so files "a.jpg" and "b.jpg" become "a.jpg\0b.jpg\0" before the closing
                        // null.
                        fileOperation.SourcePaths += file + '\0';
                    }
                    fileOperation.SourcePaths += '\0';
                    // Destination is the folder being viewed, closed with two nulls.
                    fileOperation.TargetPaths = SelectedPath + '\0' + '\0';

                    var result = SHFileOperation(ref fileOperation);
                    // Reloads so the pasted or moved files appear.
                    RefreshCurrentDir();
                    break;
            }
        }

        /// <summary>
        /// Sends the selected files to the shell for deletion. With FOF_ALLOWUNDO they go to the
        /// Recycle Bin where possible, and with no FOF_NOCONFIRMATION the shell asks first. The
        /// folder is reloaded afterwards.
        /// </summary>
        void btnActionDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShellFileOperation fileOperation;
            FileItem fileItem;
            int result;

            fileOperation = new ShellFileOperation();

            fileOperation.Operation = FO_DELETE;
            fileOperation.Flags = FOF_ALLOWUNDO;

            foreach (var selectedItem in thumbList.SelectedItems)
            {
                fileItem = (FileItem)selectedItem;
                fileOperation.SourcePaths += fileItem.Filename + '\0';
            }
            fileOperation.SourcePaths += '\0';
            result = SHFileOperation(ref fileOperation);
            RefreshCurrentDir();
        }

        /// <summary>
        /// Only reloads the current folder and its visible thumbnails; no image is changed here.
        /// </summary>
        void btnActionRotateLeft_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshCurrentDir();
        }

        void btnActionRotateRight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshCurrentDir();
        }

        void btnActionView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (thumbList.SelectedItem != null)
            {
                ShowSelectedItem();
            }
        }

        /// <summary>
        /// Copies the selected files, or every file if none is selected, into a folder the user
        /// picks. The dialog starts at ImportTargetDir and the choice is stored for next time. The
        /// current folder is not reloaded, since the copies go elsewhere.
        /// </summary>
        void btnActionImport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog FBDialog;
            System.Resources.ResourceManager resourceManager;

            ShellFileOperation fileOperation;
            FileItem fileItem;

            if (thumbList.SelectedItems.Count == 0)
            {
                thumbList.SelectAll();
            }

            FBDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Dialog text is looked up through a resource manager whose base name is resource
            // string 36181, in this control's assembly.
            resourceManager = new System.Resources.ResourceManager(StringResources.Get(181), this.GetType().Assembly);

            FBDialog.Description = resourceManager.GetString(StringResources.Get(302));
            FBDialog.SelectedPath = ImportTargetDir;

            if (FBDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportTargetDir = FBDialog.SelectedPath;
                fileOperation = new ShellFileOperation();

                fileOperation.Operation = FO_COPY;
                fileOperation.Flags = FOF_ALLOWUNDO | FOF_WANTNUKEWARNING;

                foreach (var selectedItem in thumbList.SelectedItems)
                {
                    fileItem = (FileItem)selectedItem;
                    fileOperation.SourcePaths += fileItem.Filename + '\0';
                }
                fileOperation.SourcePaths += '\0';
                fileOperation.TargetPaths = ImportTargetDir + '\0' + '\0';

                var result = SHFileOperation(ref fileOperation);
            }
        }

        void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keys act only while the overlay is fully opaque. Handling the tunneling preview
            // event stops the list below from also seeing the key.
            if (overlayBorder.Opacity == 1)
            {
                switch (e.Key)
                {
                    // These keys fall through unhandled, so they reach the list as usual.
                    case System.Windows.Input.Key.PageUp: break;
                    case System.Windows.Input.Key.PageDown: break;
                    case System.Windows.Input.Key.End: break;
                    case System.Windows.Input.Key.Home: break;
                    case System.Windows.Input.Key.Escape:
                        e.Handled = true;

                        if (itemDetailsViewer.IsVisible)
                        {
                            CloseDetailsViewer();
                        }

                        HideOverlay();
                        break;
                    case System.Windows.Input.Key.Left:
                    case System.Windows.Input.Key.Up:
                        e.Handled = true;
                        // Raising Click on the buttons runs the same handlers as a mouse click,
                        // keeping keyboard and mouse navigation identical.
                        prevItemButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        break;

                    case System.Windows.Input.Key.Right:
                    case System.Windows.Input.Key.Down:
                        e.Handled = true;
                        nextItemButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        break;

                    case System.Windows.Input.Key.Space:
                        e.Handled = true;

                        // Space only rebuilds the full view when it is already showing.
                        if (itemDetailsViewer.IsVisible)
                        {
                            ShowSelectedItem(true);
                        }
                        break;
                }
            }
        }

        void lbThumbList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Return:
                    ShowSelectedItem();
                    break;
            }
        }

        /// <summary>
        /// Records where the swipe starts, relative to this control.
        /// </summary>
        void bdrItemDetailsViewer_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            touchStartPoint = e.GetTouchPoint(this);
        }

        /// <summary>
        /// A horizontal move of more than 200 units from the start steps the selection: rightward
        /// to the previous item, leftward to the next. An upward move closes the viewer and the
        /// overlay. From X = 100, reaching X = 320 exceeds 300 and shows the previous item. Every
        /// move is marked handled.
        /// </summary>
        void bdrItemDetailsViewer_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            System.Windows.Input.TouchPoint currentPoint;

            if (swipeHandled == false)
            {
                currentPoint = e.GetTouchPoint(this);

                if (touchStartPoint != null)
                {
                    if (currentPoint.Position.X > touchStartPoint.Position.X + 200)
                    {
                        swipeHandled = true;
                        prevItemButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
                if (touchStartPoint != null)
                {
                    if (currentPoint.Position.X < touchStartPoint.Position.X - 200)
                    {
                        swipeHandled = true;
                        nextItemButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
                if (touchStartPoint != null)
                {
                    if (currentPoint.Position.Y < touchStartPoint.Position.Y - 200)
                    {
                        swipeHandled = true;

                        if (itemDetailsViewer.IsVisible)
                        {
                            CloseDetailsViewer();
                        }

                        HideOverlay();
                    }
                }
            }
            e.Handled = true;
        }

        void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.HideOverlay();
        }

        void btnMaximize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ShowSelectedItem(true);
        }

        /// <summary>
        /// Lifting the finger allows the next swipe to fire.
        /// </summary>
        void bdrItemDetailsViewer_TouchUp(object sender, System.Windows.Input.TouchEventArgs e) {
            swipeHandled = false; }

        /// <summary>
        /// Holding Ctrl suppresses opening, so a Ctrl double-click only toggles selection.
        /// </summary>
        void Button_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control) == false)
            {
                ShowSelectedItem();
            }
        }

        /// <summary>
        /// The clicked element's DataContext is the item; its ListBoxItem is found from the
        /// generator. With Ctrl alone, which is an exact match so Ctrl+Shift falls to the else
        /// branch, the item's selection toggles. Otherwise the selection is cleared first, so the
        /// toggle always selects just this item.
        /// </summary>
        void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            object data;
            System.Windows.Controls.ListBoxItem listBoxItem;

            data = (e.OriginalSource as System.Windows.FrameworkElement).DataContext;
            listBoxItem = thumbList.ItemContainerGenerator.ContainerFromItem(data) as System.Windows.Controls.ListBoxItem;

            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                listBoxItem.IsSelected = !listBoxItem.IsSelected;
            }
            else
            {
                thumbList.SelectedItems.Clear();
                listBoxItem.IsSelected = !listBoxItem.IsSelected;
            }
        }

        /// <summary>
        /// Marking boundary feedback handled stops the window from moving when a touch pan reaches
        /// the end of the list.
        /// </summary>
        void lbThumbList_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true; }

        void Button_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ShowSelectedItem();
        }

        /// <summary>
        /// Same selection rules as Button_Click_1, applied on touch.
        /// </summary>
        void Button_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            object data;
            System.Windows.Controls.ListBoxItem listBoxItem;

            data = (e.OriginalSource as System.Windows.FrameworkElement).DataContext;
            listBoxItem = thumbList.ItemContainerGenerator.ContainerFromItem(data) as System.Windows.Controls.ListBoxItem;

            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                listBoxItem.IsSelected = !listBoxItem.IsSelected;
            }
            else
            {
                thumbList.SelectedItems.Clear();
                listBoxItem.IsSelected = !listBoxItem.IsSelected;
            }
        }
    }
}

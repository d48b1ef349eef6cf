/*
 * Holds one application's metadata, read from an XML description file, and exposes it to WPF
 * through guarded CLR properties and dependency properties. Load parses the first Application
 * element and fills the object through its setters, so ReadOnly must stay false until loading
 * ends, and Save writes a subset of the values back. Icons go through SetIcon, which picks a
 * source from the icon string: a cached icon.ffcache in WorkingDir, an executable's associated
 * icon, an HTTP download that becomes that cache file, or an image file under WorkingDir. Failures
 * fall back to an embedded window.png image, and internalIcon stores a resolved image in
 * cachedImage.
 */
namespace branolix.m.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents an application with its information and settings
    /// </summary>
    public partial class AppInfo : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below. Most setters ignore writes once readOnly is
        /// true.
        /// </summary>
        private string applicationId;
        private string name;
        private string category;
        private string publisher;
        private string version;
        private string file;
        private string workingDir;
        private string arguments;
        private AppType appType;
        private DateTime lastModified;
        private bool hidden;
        private string xmlFilePath;
        private bool alwaysOpen;
        private bool systemApp;
        private bool noGestures;
        private ImageSource cachedImage;
        private string description;
        /// <summary>
        /// True while an HTTP icon download is running, so another SetIcon call for a web icon
        /// starts no second download. It is cleared only in the completion handler, after a
        /// download that had no error and was not cancelled.
        /// </summary>
        private bool asyncDownload = false;
        private SettingsList settings;
        /// <summary>
        /// One-way latch: the ReadOnly setter can turn it on but cannot turn it off again, because
        /// its own guard rejects the write.
        /// </summary>
        private bool readOnly = false;
        private bool useCache = true;
        /// <summary>
        /// Keys are the lang attribute values of Name elements, plus "default" for a Name without
        /// lang. GetNames builds this dictionary and Save turns it back into elements.
        /// </summary>
        private Dictionary<string, string> names = new Dictionary<string, string>();

        /// <summary>
        /// Notification count
        /// </summary>
        public static DependencyProperty NotificationsProperty = DependencyProperty.Register("Notifications", typeof(int), typeof(AppInfo), new PropertyMetadata(0));

        /// <summary>
        /// Is there at least one notification
        /// </summary>
        public static DependencyProperty HasNotificationsProperty = DependencyProperty.Register("HasNotifications", typeof(bool), typeof(AppInfo), new PropertyMetadata(false));

        /// <summary>
        /// Application icon property
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(AppInfo), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="AppInfo"/> class.
        /// </summary>
        public AppInfo()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppInfo"/> class.
        /// </summary>
        public AppInfo(bool useCache = true)
        {
            // Stored from the constructor argument. Load passes its own useCache argument through
            // here.
            this.useCache = useCache;
        }

        /// <summary>
        /// Returned by ToString. Load fails with an exception when the AppId element is missing.
        /// </summary>
        public string ApplicationId
        {
            get
            {
                return this.applicationId;
            }

            set
            {
                if (!this.readOnly)
                {
                    this.applicationId = value;
                }
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (!this.readOnly)
                {
                    this.name = value;
                }
            }
        }

        /// <summary>
        /// Replacing the dictionary swaps the reference. Save writes one Name element per entry.
        /// </summary>
        public Dictionary<string, string> Names
        {
            get { return this.names; }
            set
            {
                if (!this.readOnly)
                {
                    this.names = value;
                }
            }
        }

        /// <summary>
        /// Load uses "None" when the Category element is absent. Save writes no Category element.
        /// </summary>
        public string Category
        {
            get { return category; }
            set
            {
                if (!readOnly)
                {
                    category = value;
                }
            }
        }

        /// <summary>
        /// Load reads this from the Name child of Publisher, or uses "None". Save does not write
        /// it.
        /// </summary>
        public string Publisher
        {
            get
            {
                return this.publisher;
            }

            set
            {
                if (!this.readOnly)
                {
                    this.publisher = value;
                }
            }
        }

        /// <summary>
        /// Load uses "1.0" when the Version element is absent.
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                if (!readOnly)
                {
                    version = value;
                }
            }
        }

        /// <summary>
        /// The raw value of the File element. FilePath resolves it against WorkingDir.
        /// </summary>
        public string File
        {
            get { return file; }
            set
            {
                if (!readOnly)
                {
                    file = value;
                }
            }
        }

        /// <summary>
        /// Load sets this to the directory of the XML file. Icon paths are built by joining it with
        /// a backslash and a file name, so it must be set before IconPath.
        /// </summary>
        public string WorkingDir
        {
            get { return workingDir; }
            set
            {
                if (!readOnly)
                {
                    workingDir = value;
                }
            }
        }

        public AppType Type
        {
            get { return appType; }
            set
            {
                if (!readOnly)
                {
                    appType = value;
                }
            }
        }

        /// <summary>
        /// Load sets this to the XML file's last write time in UTC.
        /// </summary>
        public DateTime LastModified
        {
            get { return lastModified; }
            set
            {
                if (!readOnly)
                {
                    lastModified = value;
                }
            }
        }

        public bool Hidden
        {
            get { return hidden; }
            set
            {
                if (!readOnly)
                {
                    hidden = value;
                }
            }
        }

        /// <summary>
        /// The full path that Load was given.
        /// </summary>
        public string XMLFilePath
        {
            get { return xmlFilePath; }
            set
            {
                if (!readOnly)
                {
                    xmlFilePath = value;
                }
            }
        }

        /// <summary>
        /// Unlike most properties, this setter has no readOnly guard.
        /// </summary>
        public bool AlwaysOpen
        {
            get { return this.alwaysOpen; }
            set
            {
                this.alwaysOpen = value;
            }
        }

        /// <summary>
        /// No readOnly guard. Load uses an empty string when the element is absent.
        /// </summary>
        public string Arguments
        {
            get { return this.arguments; }
            set
            {
                this.arguments = value;
            }
        }

        public bool SystemApp
        {
            get { return systemApp; }
            set
            {
                if (!readOnly)
                {
                    systemApp = value;
                }
            }
        }

        public bool NoGestures
        {
            get { return noGestures; }
            set
            {
                if (!readOnly)
                {
                    noGestures = value;
                }
            }
        }

        /// <summary>
        /// XmlSerializer skips this property. Load and Save read and write settings through their
        /// own XML code.
        /// </summary>
        [XmlIgnore]
        public SettingsList Settings
        {
            get { return settings; }
            set
            {
                if (!readOnly)
                {
                    settings = value;
                }
            }
        }

        /// <summary>
        /// Once set to true, the guard rejects every later write, including a write of false.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                if (!readOnly)
                {
                    readOnly = value;
                }
            }
        }

        /// <summary>
        /// Builds a launchable location from File and WorkingDir. Web apps get a file URI, and
        /// other types get a plain path.
        /// </summary>
        [XmlIgnore]
        public string FilePath
        {
            get
            {
                if (this.Type == AppType.Web)
                {
                    // Null or empty File is returned unchanged.
                    if (!this.File.IsNullOrEmpty(true))
                    {
                        try
                        {
                            string webPath = Path.GetDirectoryName(this.File);
                            string htmlFile = Path.GetFileName(this.File);
                            return @"file:///" + System.Uri.EscapeUriString(Path.Combine(this.WorkingDir, webPath, htmlFile)).Replace(@"\", "/");
                        }
                        catch
                        {
                            // If the path helpers or escaping throw, the raw File value is used
                            // instead.
                            return this.File;
                        }
                    }
                    else
                    {
                        return this.File;
                    }
                }
                else
                {
                    // Environment variables are expanded first, so a value like
                    // %ProgramFiles%\Foo\foo.exe becomes a real path.
                    var expandedFile = Environment.ExpandEnvironmentVariables(this.File);

                    // When ShellNative.IsValidPath accepts the expanded value, it is returned
                    // without joining it to WorkingDir.
                    if (ShellNative.IsValidPath(expandedFile))
                    {
                        return expandedFile;
                    }

                    try
                    {
                        // Otherwise the value is made relative to WorkingDir. If the combine
                        // throws, for example because WorkingDir is null, the expanded value is
                        // returned.
                        return Path.Combine(this.WorkingDir, expandedFile);
                    }
                    catch
                    {
                        return expandedFile;
                    }
                }
            }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Setting 3 also sets HasNotifications to true, and setting 0 sets it to false. A write
        /// that goes straight through SetValue, as WPF bindings do, skips this wrapper and leaves
        /// HasNotifications unchanged.
        /// </summary>
        public int Notifications
        {
            get
            {
                return (int)GetValue(NotificationsProperty);
            }

            set
            {
                SetValue(NotificationsProperty, value);
                this.HasNotifications = value > 0;
            }
        }

        public bool HasNotifications
        {
            get { return (bool)GetValue(HasNotificationsProperty); }
            set { SetValue(HasNotificationsProperty, value); }
        }

        /// <summary>
        /// The last icon string given to IconPath or SetIcon. internalIcon reuses it.
        /// </summary>
        string iconPath = string.Empty;
        /// <summary>
        /// SetIcon runs only while Icon is still null, so changing the path after an icon is loaded
        /// stores the string but does not reload the image.
        /// </summary>
        public string IconPath
        {
            get { return iconPath; }
            set
            {
                if (!readOnly)
                {
                    this.iconPath = value;
                    if (this.Icon == null)
                    {
                        this.SetIcon(value);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the icon source in this order: an existing icon.ffcache, a string ending in
        /// ".exe" (a case-sensitive match), a string starting with "http", and finally a file name
        /// relative to WorkingDir. Any exception drops into the catch block, which uses the
        /// placeholder image.
        /// </summary>
        private void SetIcon(string iconData)
        {
            // The string is recorded before the readOnly check, so a read-only object still
            // remembers the path while loading nothing.
            this.iconPath = iconData;

            if (this.readOnly)
            {
                return;
            }

            try
            {
                // A cache file takes priority over iconData of any kind. This includes an image
                // downloaded earlier from a web icon.
                if (System.IO.File.Exists(this.WorkingDir + @"\icon.ffcache"))
                {
                    var source = new BitmapImage();
                    source.BeginInit();
                    // OnLoad reads the whole file during EndInit and then releases it. The cache
                    // file can therefore be deleted or replaced later.
                    source.CacheOption = BitmapCacheOption.OnLoad;

                    source.UriSource =
                        new Uri(this.WorkingDir + @"\icon.ffcache");
                    source.EndInit();
                    this.Icon = source;
                }
                else if (iconData.EndsWith(".exe"))
                {
                    // The expanded string is kept as it is only if it names an existing directory.
                    // Otherwise it is resolved under WorkingDir. Example: app.exe with WorkingDir
                    // C:\Apps\X gives C:\Apps\X\app.exe. An absolute path survives the combine
                    // unchanged.
                    string abUrl = Environment.ExpandEnvironmentVariables(iconData);
                    if (!Directory.Exists(abUrl))
                    {
                        abUrl = System.IO.Path.Combine(this.WorkingDir, abUrl);
                        abUrl = Path.GetFullPath(abUrl);
                    }

                    this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(abUrl).ToBitmap().ToImageSource(48);
                }
                else if (iconData.StartsWith("http"))
                {
                    // While a download is in progress, later calls leave the current Icon as it
                    // is.
                    if (!this.asyncDownload)
                    {
                        this.asyncDownload = true;
                        Uri iconData_uri = new Uri(iconData);
                        // The embedded placeholder is shown at once. Freeze lets the image be used
                        // from threads other than the one that created it.
                        System.IO.Stream notSourced = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");

                        var source = new BitmapImage();
                        source.BeginInit();
                        source.StreamSource = notSourced;
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.EndInit();
                        source.Freeze();

                        this.Icon = source;

                        // Any old cache file is removed before the download. This also clears the
                        // target of the later move. File.Delete does not throw when the file is
                        // absent.
                        System.IO.File.Delete(this.WorkingDir + @"\icon.ffcache");

                        // The download goes to a .tmp file and is moved into place only when it
                        // completes. The cache check above never sees a half-written file.
                        WebClient client = new WebClient();
                        client.DownloadFileCompleted += (sender, e) =>
                        {
                            // The handler acts only on a successful, uncancelled download.
                            // Otherwise the placeholder stays as the icon.
                            if (e.Error == null)
                            {
                                if (!e.Cancelled)
                                {
                                    client.Dispose();
                                    System.IO.File.Move(this.WorkingDir + @"\icon.ffcache.tmp", this.WorkingDir + @"\icon.ffcache");

                                    this.asyncDownload = false;

                                    // Icon is a dependency property tied to this object's
                                    // dispatcher thread. The download callback may run on another
                                    // thread, so the image is built and assigned through
                                    // Dispatcher.BeginInvoke at Background priority.
                                    System.Windows.Threading.DispatcherOperation dispatcherOp =
                                    this.Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Background,
                                    (Action)(() =>
                                    {
                                        try
                                        {
                                            // The bytes are copied into a MemoryStream, so the
                                            // decoded image does not keep the cache file open. If
                                            // the file is empty, the captured source is still the
                                            // placeholder, and that placeholder becomes Icon
                                            // again.
                                            byte[] data = System.IO.File.ReadAllBytes(this.WorkingDir + @"\icon.ffcache");
                                            if (data != null)
                                            {
                                                if (data.Length > 0)
                                                {
                                                    var stream = new MemoryStream();
                                                    source = new BitmapImage();
                                                    stream.Write(data, 0, data.Length);
                                                    stream.Position = 0;
                                                    source.BeginInit();
                                                    source.StreamSource = stream;
                                                    source.EndInit();
                                                    source.Freeze();
                                                }
                                            }

                                            this.Icon = source;
                                        }
                                        catch
                                        {
                                            // If the downloaded data cannot be read or decoded,
                                            // the placeholder is shown and the cache file is
                                            // deleted. This stops the next SetIcon call from
                                            // picking up the bad file first.
                                            System.IO.Stream fallback = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                                            source = new BitmapImage();
                                            source.BeginInit();
                                            source.StreamSource = fallback;
                                            source.CacheOption = BitmapCacheOption.OnLoad;
                                            source.EndInit();
                                            source.Freeze();

                                            this.Icon = source;
                                            System.IO.File.Delete(this.WorkingDir + @"\icon.ffcache");
                                        }
                                    }));
                                }
                            }
                        };

                        // DownloadFileAsync only starts the transfer. The DownloadFileCompleted
                        // handler above does the move and the image load.
                        Task taskDownloadFile = Task.Factory.StartNew(() =>
                        {
                            client.DownloadFileAsync(iconData_uri, this.WorkingDir + @"\icon.ffcache.tmp");
                        });
                    }
                }
                else
                {
                    // Example: icon.png with WorkingDir C:\Apps\X loads C:\Apps\X\icon.png. A
                    // relative WorkingDir makes this Uri constructor throw, which leads to the
                    // placeholder.
                    var source = new BitmapImage();
                    source.BeginInit();
                    source.CacheOption = BitmapCacheOption.OnLoad;

                    source.UriSource =
                        new Uri(this.WorkingDir + @"\" + iconData);
                    source.EndInit();
                    this.Icon = source;
                }
            }
            catch
            {
                // Any failure in the branches above shows the placeholder and deletes
                // icon.ffcache. A broken cache file is then not chosen first on the next call.
                System.IO.Stream notSourced = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                BitmapImage source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = notSourced;

                source.EndInit();

                source.Freeze();
                this.Icon = source;
                System.IO.File.Delete(this.WorkingDir + @"\icon.ffcache");
            }
        }

        /// <summary>
        /// Not guarded by readOnly, and neither Load nor Save reads or writes it.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Returns the memoized image when there is one. Otherwise it resolves one, choosing
        /// differently for Win32 apps, for apps with an existing cache file, and for all other
        /// apps.
        /// </summary>
        [XmlIgnore]
        public ImageSource internalIcon
        {
            get
            {
                // there's a cached image
                if (cachedImage != null)
                    return cachedImage;

                // application is a Win32 executable
                if (this.Type == AppType.Win32)
                {
                    // load native icon
                    SetIcon(this.iconPath);
                    // For Win32 apps the result of SetIcon is memoized. If icon.ffcache exists,
                    // SetIcon still takes its cache branch first.
                    cachedImage = this.Icon;
                }
                else if (System.IO.File.Exists(this.WorkingDir + @"\icon.ffcache"))
                {
                    // Both the cache image and the fallback image are memoized in cachedImage. On
                    // failure the cache file is deleted, like in SetIcon.
                    try
                    {
                        BitmapImage source = new BitmapImage();
                        source.BeginInit();
                        source.CacheOption = BitmapCacheOption.OnLoad;

                        source.UriSource =
                            new Uri(this.WorkingDir + @"\icon.ffcache");
                        source.EndInit();
                        cachedImage = source;
                    }
                    catch { 
                        System.IO.Stream notSourced = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                        BitmapImage source = new BitmapImage();
                        source.BeginInit();
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.StreamSource = notSourced;

                        source.EndInit();

                        source.Freeze();
                        this.cachedImage = source;
                        System.IO.File.Delete(this.WorkingDir + @"\icon.ffcache");
                    }
                }
                else
                {
                    // Not cached: a web icon shows a placeholder until its download becomes the
                    // cache file read above.
                    this.SetIcon(this.iconPath);
                }

                // In the uncached case cachedImage stays null, so the current Icon is returned and
                // the next call runs SetIcon again. The asyncDownload flag prevents a second
                // download meanwhile.
                return cachedImage ?? this.Icon;
            }

            set
            {
                if (!this.readOnly)
                {
                    this.cachedImage = value;
                }
            }
        }

        /// <summary>
        /// Under XmlSerializer this appears as the Icon element and always holds the cache file
        /// name. Values read back are discarded.
        /// </summary>
        [XmlElement("Icon")]
        public string PictureByteArray
        {
            get { return "icon.ffcache"; }
            set { }
        }

        /// <summary>
        /// Returns the application id
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.ApplicationId;
        }

        /// <summary>
        /// Decodes PNG bytes and returns the first frame. Data in any other format makes
        /// PngBitmapDecoder throw.
        /// </summary>
        private ImageSource ImageFromBuffer(Byte[] bytes)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
            PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.Default);

            return decoder.Frames[0];
        }

        /// <summary>
        /// Encodes one frame as PNG. The argument must be a BitmapSource, because the "as" cast
        /// yields null for anything else. ToArray still works after Close on a MemoryStream.
        /// </summary>
        private byte[] ImageToByte(ImageSource bitmapData)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(bitmapData as BitmapSource));
            encoder.Save(stream);

            stream.Close();
            return stream.ToArray();
        }

        private void ByteToImage(ImageSource bitmapData)
        {
        }

        /// <summary>
        /// DTD processing is ignored and no resolver is set, so the XML is parsed without fetching
        /// external resources. AppId, Type, Icon and File are required: a missing one throws a
        /// NullReferenceException. Type is parsed case-insensitively, and the boolean flags accept
        /// only the text that bool.Parse accepts. Returns null when there is no Application
        /// element.
        /// </summary>
        public static AppInfo Load(string infoFile, bool useCache = true)
        {
            AppInfo appInfo = null;
            XDocument doc;
            using (var reader = XmlReader.Create(infoFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                doc = XDocument.Load(reader);
            }

            var fileInfo = new FileInfo(infoFile);
            var res = from c in doc.Descendants("Application") select c;
            // The query result is never null. The count check is what decides whether an
            // Application element exists.
            if (res != null)
            {
                if (res.Count() > 0)
                {
                    var info = res.FirstOrDefault();
                    if (info != null)
                    {
                        // WorkingDir is set in the initializer, before IconPath below, so SetIcon
                        // resolves icon paths against the XML file's directory.
                        appInfo = new AppInfo(useCache) { WorkingDir = Path.GetDirectoryName(infoFile) };
                        appInfo.ApplicationId = (info.Element("AppId").Value);
                        appInfo.Names = GetNames(info);
                        appInfo.Name = GetName(info);
                        appInfo.Category = (info.Element("Category") != null) ? info.Element("Category").Value : "None";

                        appInfo.Publisher = (info.Element("Publisher") != null) ? info.Element("Publisher").Element("Name").Value : "None";

                        appInfo.Version = (info.Element("Version") != null) ? info.Element("Version").Value : "1.0";
                        appInfo.Type = (AppType)Enum.Parse(typeof(AppType), info.Element("Type").Value, true);

                        // Icon is still null here, so this setter calls SetIcon at once. For a web
                        // icon that can start a download during Load.
                        appInfo.IconPath = info.Element("Icon").Value;

                        appInfo.File = info.Element("File").Value;
                        appInfo.LastModified = fileInfo.LastWriteTimeUtc;

                        appInfo.Hidden = info.Element("Hidden") != null ? bool.Parse(info.Element("Hidden").Value) : false;
                        appInfo.AlwaysOpen = info.Element("AlwaysOpen") != null ? bool.Parse(info.Element("AlwaysOpen").Value) : false;
                        appInfo.SystemApp = info.Element("System") != null ? bool.Parse(info.Element("System").Value) : false;
                        appInfo.NoGestures = info.Element("NoGestures") != null ? bool.Parse(info.Element("NoGestures").Value) : false;
                        appInfo.Arguments = info.Element("Arguments") != null ? info.Element("Arguments").Value : string.Empty;

                        appInfo.XMLFilePath = infoFile;

                        // The AppId value is read again and passed with the Settings element,
                        // which may be null when absent.
                        appInfo.Settings = branolix.m.Sdk.Settings.GetSettings(info.Element("Settings"), info.Element("AppId").Value);

                        return appInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false on any exception instead of throwing. Type is written as the enum name,
        /// which Load parses back. Category, Publisher and Description are not written. When
        /// settings are null, the null from SaveSettings is skipped by XElement.Add.
        /// </summary>
        public static bool Save(string fileName, AppInfo appInfo, bool saveAllAttributes = false)
        {
            try
            {
                XDocument doc = new XDocument();
                XElement info = new XElement("Application");

                doc.Add(info);

                info.Add(
                       new XElement("AppId", appInfo.ApplicationId),
                       new XElement("Version", appInfo.Version),
                       new XElement("File", appInfo.File),
                       new XElement("Type", appInfo.Type),
                       new XElement("Arguments", appInfo.Arguments),
                       new XElement("Icon", appInfo.IconPath),
                       (SaveSettings(appInfo.Settings, saveAllAttributes)));

                // The "default" key becomes a Name element without lang, and any other key becomes
                // its lang attribute. This mirrors GetNames.
                foreach (KeyValuePair<string, string> entry in appInfo.Names)
                {
                    if (entry.Key == "default")
                    {
                        info.Add(new XElement("Name", entry.Value));
                    }
                    else
                    {
                        info.Add(new XElement("Name", new XAttribute("lang", entry.Key), entry.Value));
                    }
                }

                // Flags are written only when true, and Load reads an absent flag as false, so the
                // round trip keeps the value.
                if (appInfo.Hidden)
                {
                    info.Add(new XElement("Hidden", appInfo.Hidden.ToString()));
                }

                if (appInfo.AlwaysOpen)
                {
                    info.Add(new XElement("AlwaysOpen", appInfo.AlwaysOpen.ToString()));
                }

                if (appInfo.NoGestures)
                {
                    info.Add(new XElement("NoGestures", appInfo.NoGestures.ToString()));
                }

                if (appInfo.SystemApp)
                {
                    info.Add(new XElement("System", appInfo.SystemApp.ToString()));
                }

                doc.Save(fileName);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for null settings. Without saveAllAttributes each Setting gets only key,
        /// type and value. With it, scope is added, and values is added only when EnumValue is
        /// non-empty.
        /// </summary>
        private static XElement SaveSettings(SettingsList settings, bool saveAllAttributes = false)
        {
            if (settings != null)
            {
                XElement el = new XElement("Settings");
                foreach (var setting in settings)
                {
                    if (!saveAllAttributes)
                    {
                        el.Add(new XElement("Setting", new XAttribute("key", setting.Key), new XAttribute("type", setting.Type), setting.Value));
                    }
                    else if (!string.IsNullOrEmpty(setting.EnumValue))
                    {
                        el.Add(new XElement(
                            "Setting",
                            new XAttribute("key", setting.Key),
                            new XAttribute("type", setting.Type),
                            setting.Value,
                            new XAttribute("scope", setting.Scope),
                            new XAttribute("values", setting.EnumValue)));
                    }
                    else
                    {
                        el.Add(new XElement(
                            "Setting",
                            new XAttribute("key", setting.Key),
                            new XAttribute("type", setting.Type),
                            setting.Value,
                            new XAttribute("scope", setting.Scope)));
                    }
                }

                return el;
            }

            return null;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated lang value or on two Name elements without lang, so
        /// such a file fails to load.
        /// </summary>
        private static Dictionary<string, string> GetNames(XElement info)
        {
            var dic = new Dictionary<string, string>();

            var res = from c in info.Elements("Name") select c;

            foreach (var element in res)
            {
                if (element.Attribute("lang") != null)
                    dic.Add(element.Attribute("lang").Value.ToString(), element.Value);
                else
                    dic.Add("default", element.Value);
            }

            return dic;
        }

        /// <summary>
        /// Example: with current culture de-DE and the elements &lt;Name&gt;App&lt;/Name&gt; and
        /// &lt;Name lang="de-DE"&gt;Anw&lt;/Name&gt;, "App" is taken first, then "Anw" matches and
        /// the loop stops. Matching is exact, so lang "de" would not match. With no match, the last
        /// Name without lang wins. With no Name element, the result is empty.
        /// </summary>
        private static string GetName(XElement info)
        {
            var name = string.Empty;

            var res = from c in info.Elements("Name") select c;

            string curentLang = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            foreach (var element in res)
            {
                if (element.Attribute("lang") != null)
                {
                    if (element.Attribute("lang").Value.ToString() == curentLang)
                    {
                        name = element.Value;
                        break;
                    }
                }

                if (element.Attribute("lang") == null)
                {
                    name = element.Value;
                }
            }

            return name;
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// OnPropertyChanged raises this event. Nothing in this class raises it for the guarded
        /// properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there is at least one subscriber. The caller supplies the
        /// property name.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}

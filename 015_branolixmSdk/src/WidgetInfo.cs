/*
 * Holds the metadata of one widget read from an XML info file, resolves its icon and preview
 * image, and writes the metadata back as XML. Load parses the file and fills each property through
 * its setter. The IconPath and PreviewImagePath setters immediately fetch their images from one of
 * several sources: a cache file in WorkingDir, an executable's shell icon, an http download, or a
 * file relative to WorkingDir. Any failure falls back to an embedded resource image. Image
 * resolution reads WorkingDir, so WorkingDir must be set before either path. Once ReadOnly becomes
 * true, every guarded setter and both image loaders do nothing.
 */
namespace branolix.m.Sdk {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Linq;
    
    
    /// <summary>
    /// Most setters below store their value only while readOnly is false. Description and IsRunning
    /// have no such guard and can change at any time.
    /// </summary>
    public class WidgetInfo : DependencyObject {
        
        private string widgetId;
        
        private string name;
        
        private string publisher;
        
        private string version;
        
        private string file;
        
        private string workingDir;
        
        private DateTime lastModified;
        
        private bool hidden;
        
        /// <summary>
        /// Starts false so that Load can populate a fresh instance. The ReadOnly setter can raise
        /// it but never lower it.
        /// </summary>
        private bool readOnly;
        
        private bool notRemovable;
        
        private string xmlFilePath;
        
        private string iconPath;
        
        private string previewImagePath;
        
        private ImageSource icon;
        
        private ImageSource previewImage;
        
        private bool systemWidget;
        
        private bool allowMultiInstance;
        
        private SettingsList settings;
        
        private string description;
        
        private bool cacheEnabled = true;

        /// <summary>
        /// Starts as an empty dictionary so that Save can enumerate Names on an instance that was
        /// never loaded. Keys are lang attribute values, and "default" stands for a Name element
        /// without one.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> names = new System.Collections.Generic.Dictionary<string, string>();
        
        /// <summary>
        /// A plain new WidgetInfo() binds to this overload, which forwards true to the constructor
        /// with the optional parameter.
        /// </summary>
        public WidgetInfo() : 
                this(true) {
        }
        
        /// <summary>
        /// Keeps the flag that Load passes through from its own useCache argument.
        /// </summary>
        public WidgetInfo(bool useCache = true) {
            this.cacheEnabled = useCache;
        }
        
        public string WidgetId {
            get {
                return this.widgetId;
            }
            set {
                if ((this.readOnly == false)) {
                    this.widgetId = value;
                }
            }
        }
        
        public string Name {
            get {
                return this.name;
            }
            set {
                if ((this.readOnly == false)) {
                    this.name = value;
                }
            }
        }
        
        /// <summary>
        /// The getter returns the live dictionary, so callers can still add or remove entries after
        /// ReadOnly is set. Only replacing the whole dictionary is guarded.
        /// </summary>
        public Dictionary<string, string> Names {
            get {
                return this.names;
            }
            set {
                if ((this.readOnly == false)) {
                    this.names = value;
                }
            }
        }
        
        public string Publisher {
            get {
                return this.publisher;
            }
            set {
                if ((this.readOnly == false)) {
                    this.publisher = value;
                }
            }
        }
        
        public string Version {
            get {
                return this.version;
            }
            set {
                if ((this.readOnly == false)) {
                    this.version = value;
                }
            }
        }
        
        public string File {
            get {
                return this.file;
            }
            set {
                if ((this.readOnly == false)) {
                    this.file = value;
                }
            }
        }
        
        public string WorkingDir {
            get {
                return this.workingDir;
            }
            set {
                if ((this.readOnly == false)) {
                    this.workingDir = value;
                }
            }
        }
        
        /// <summary>
        /// Load fills this with the info file's last write time as reported by FileInfo, in local
        /// time.
        /// </summary>
        public DateTime LastModified {
            get {
                return this.lastModified;
            }
            set {
                if ((this.readOnly == false)) {
                    this.lastModified = value;
                }
            }
        }
        
        public bool Hidden {
            get {
                return this.hidden;
            }
            set {
                if ((this.readOnly == false)) {
                    this.hidden = value;
                }
            }
        }
        
        public bool NotRemovable {
            get {
                return this.notRemovable;
            }
            set {
                if ((this.readOnly == false)) {
                    this.notRemovable = value;
                }
            }
        }
        
        public string XMLFilePath {
            get {
                return this.xmlFilePath;
            }
            set {
                if ((this.readOnly == false)) {
                    this.xmlFilePath = value;
                }
            }
        }
        
        public bool SystemWidget {
            get {
                return this.systemWidget;
            }
            set {
                if ((this.readOnly == false)) {
                    this.systemWidget = value;
                }
            }
        }
        
        public bool AllowMultiInstance {
            get {
                return this.allowMultiInstance;
            }
            set {
                if ((this.readOnly == false)) {
                    this.allowMultiInstance = value;
                }
            }
        }
        
        /// <summary>
        /// Whether the widget service has started the widget.
        /// </summary>
        public bool IsRunning { get; set; }
        
        public SettingsList Settings {
            get {
                return this.settings;
            }
            set {
                if ((this.readOnly == false)) {
                    this.settings = value;
                }
            }
        }
        
        /// <summary>
        /// Can only change while readOnly is still false, so setting true is one-way: afterwards
        /// even ReadOnly = false is ignored.
        /// </summary>
        public bool ReadOnly {
            get {
                return this.readOnly;
            }
            set {
                if ((this.readOnly == false)) {
                    this.readOnly = value;
                }
            }
        }
        
        /// <summary>
        /// Expands environment variables in File. If ShellNative.IsValidPath accepts the expanded
        /// text it is returned as is. Otherwise it is combined with WorkingDir, and Path.Combine
        /// returns the second part unchanged when that part is itself rooted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string FilePath {
            get {
                string path = Environment.ExpandEnvironmentVariables(this.File);
                if (ShellNative.IsValidPath(path)) {
                    return path;
                }
                else {
                    return Path.Combine(this.WorkingDir, path);
                }
            }
        }
        
        /// <summary>
        /// Stores the path and then reads the Icon property rather than the field. That getter's
        /// own loading happens first: it returns a cached file or calls LoadIcon with the path just
        /// stored. So the explicit LoadIcon below runs only when the getter still came back null.
        /// </summary>
        public string IconPath {
            get {
                return this.iconPath;
            }
            set {
                if ((this.readOnly == false)) {
                    this.iconPath = value;
                    if ((this.Icon == null)) {
                        this.LoadIcon(value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Resolves an icon from a path in one of three ways and assigns it through the Icon
        /// setter. Every exception, including a null path failing on EndsWith, lands in the catch
        /// block, which installs the embedded image.
        /// </summary>
        private void LoadIcon(string path) {
            // With ReadOnly set, the Icon setter would ignore any result, so loading is skipped
            // entirely and Icon stays null.
            if (this.readOnly) {
                return;
            }
            BitmapImage image;
            try {
                // EndsWith and StartsWith here are case-sensitive, so a path ending in ".EXE" goes
                // to the last branch and is opened as an image file. Relative executable paths are
                // resolved against WorkingDir before asking the shell for a 48-pixel icon.
                if (path.EndsWith(".exe")) {
                    string programPath = Environment.ExpandEnvironmentVariables(path);
                    if (!Path.IsPathRooted(programPath)) {
                        programPath = Path.Combine(this.WorkingDir, programPath);
                        programPath = Path.GetFullPath(programPath);
                    }
                    this.Icon = ShellNative.GetFileIcon(programPath, 48);
                }
                else if (path.StartsWith("http")) {
                    System.Uri uri = new Uri(path);
                    WebRequest request = WebRequest.Create(uri);
                    // Copies the response in 4096-byte chunks into memory, so the stream can be
                    // disposed before the image is decoded from the in-memory copy.
                    byte[] buffer = new byte[4096];
                    image = new BitmapImage();
                    System.IO.MemoryStream memory = new MemoryStream();
                    System.Net.WebResponse response = request.GetResponse();
                    try {
                        Stream responseStream = response.GetResponseStream();
                        try {
                            int count;
                            while (((count = responseStream.Read(buffer, 0, buffer.Length)) 
                                        > 0)) {
                                memory.Write(buffer, 0, count);
                            }
                        }
                        finally {
                            if ((responseStream != null)) {
                                ((IDisposable)responseStream).Dispose();
                            }
                        }
                    }
                    finally {
                        if ((response != null)) {
                            ((IDisposable)response).Dispose();
                        }
                    }
                    // Rewinds the copy, which is at its end after the writes, so the decoder reads
                    // from the first byte.
                    memory.Position = 0;
                    image.BeginInit();
                    image.DecodePixelWidth = 48;
                    image.StreamSource = memory;
                    image.EndInit();
                    // The rendered thumbnail is also written to icon.ffcache. Later Icon reads
                    // then use the cache file instead of downloading again. An existing cache file
                    // is left as it is.
                    this.Icon = ShellNative.RenderThumbnail(image, 48, 48, true);
                    this.SaveImageToCache(this.Icon, "icon.ffcache");
                }
                else {
                    // Treats any other path as a file under WorkingDir. The Uri constructor needs
                    // an absolute path here, so a relative WorkingDir raises an exception and ends
                    // in the fallback.
                    image = new BitmapImage();
                    image.BeginInit();
                    image.DecodePixelWidth = 48;
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(this.WorkingDir + "\\" + path);
                    image.EndInit();
                    this.Icon = image;
                }
            }
            catch {
                Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = resource;
                image.DecodePixelWidth = 48;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                this.Icon = image;
                System.IO.File.Delete(this.WorkingDir + "\\icon.ffcache");
            }
        }
        
        /// <summary>
        /// Has no readOnly guard. Neither Load nor Save touches it, so it is set only by other
        /// callers.
        /// </summary>
        public string Description {
            get {
                return this.description;
            }
            set {
                this.description = value;
            }
        }
        
        /// <summary>
        /// Loads the icon on first access and keeps it in the field. A readable icon.ffcache in
        /// WorkingDir takes precedence over IconPath. If there is no cache file, LoadIcon runs with
        /// the stored path.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ImageSource Icon {
            get {
                if ((this.icon != null)) {
                    return this.icon;
                }
                if (System.IO.File.Exists(this.WorkingDir + "\\icon.ffcache")) {
                    try {
                        BitmapImage cached = new BitmapImage();
                        cached.BeginInit();
                        // OnLoad makes the decoder read the whole file during EndInit and release
                        // it. That matters because the catch block and LoadIcon may delete this
                        // same file afterwards.
                        cached.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        cached.UriSource = new Uri(this.WorkingDir + "\\icon.ffcache");
                        cached.EndInit();
                        this.icon = cached;
                    }
                    catch {
                        Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                        BitmapImage fallback = new BitmapImage();
                        fallback.BeginInit();
                        fallback.StreamSource = resource;
                        fallback.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        fallback.EndInit();
                        fallback.Freeze();
                        this.icon = fallback;
                        System.IO.File.Delete(this.WorkingDir + "\\icon.ffcache");
                    }
                }
                else {
                    // With a null iconPath, LoadIcon ends in its catch block and installs the
                    // embedded image. With ReadOnly set, it returns at once and this getter
                    // returns null.
                    this.LoadIcon(this.iconPath);
                }
                return this.icon;
            }
            set {
                if ((this.readOnly == false)) {
                    this.icon = value;
                }
            }
        }
        
        /// <summary>
        /// Lets XmlSerializer write the icon as a file reference instead of pixels. Reading it
        /// ensures icon.ffcache exists and emits that fixed name under an Icon element. Because
        /// that name is a relative path, loading it back as IconPath reads WorkingDir\icon.ffcache
        /// through the file branch of LoadIcon. The setter discards incoming values.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Icon")]
        public string PictureByteArray {
            get {
                this.SaveImageToCache(this.Icon, "icon.ffcache");
                return "icon.ffcache";
            }
            set {
            }
        }
        
        /// <summary>
        /// Writes the image as PNG to fileName inside WorkingDir. Does nothing for a null image or
        /// when the file already exists, so a cache file is never overwritten and stays until a
        /// fallback path deletes it.
        /// </summary>
        private void SaveImageToCache(ImageSource image, string fileName) {
            if ((image == null)) {
                return;
            }
            if (System.IO.File.Exists(this.WorkingDir + "\\" + fileName)) {
                return;
            }
            System.IO.FileStream stream = new FileStream(this.WorkingDir + "\\" + fileName, System.IO.FileMode.Create);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            // The "as" cast yields null for any ImageSource that is not a BitmapSource, and
            // BitmapFrame.Create then throws. Nothing in this method catches that, so the
            // exception reaches the caller.
            encoder.Frames.Add(BitmapFrame.Create(image as System.Windows.Media.Imaging.BitmapSource));
            encoder.Save(stream);
            stream.Flush();
            stream.Close();
            stream.Dispose();
        }
        
        /// <summary>
        /// Same pattern as IconPath: reading PreviewImage may already load the image or its cache
        /// file, and LoadPreviewImage runs only if the result is still null.
        /// </summary>
        public string PreviewImagePath {
            get {
                return this.previewImagePath;
            }
            set {
                if ((this.readOnly == false)) {
                    this.previewImagePath = value;
                    if ((this.PreviewImage == null)) {
                        this.LoadPreviewImage(value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirrors LoadIcon with three differences: downloaded previews are stored at full size
        /// without thumbnail rendering, local files are decoded without a width limit, and failures
        /// delete preview.ffcache. Only the executable branch and the fallback stay at 48 pixels.
        /// </summary>
        private void LoadPreviewImage(string path) {
            if (this.readOnly) {
                return;
            }
            BitmapImage image;
            try {
                if (path.EndsWith(".exe")) {
                    string programPath = Environment.ExpandEnvironmentVariables(path);
                    if (!Path.IsPathRooted(programPath)) {
                        programPath = Path.Combine(this.WorkingDir, programPath);
                        programPath = Path.GetFullPath(programPath);
                    }
                    this.PreviewImage = ShellNative.GetFileIcon(programPath, 48);
                }
                else if (path.StartsWith("http")) {
                    System.Uri uri = new Uri(path);
                    WebRequest request = WebRequest.Create(uri);
                    byte[] buffer = new byte[4096];
                    image = new BitmapImage();
                    System.IO.MemoryStream memory = new MemoryStream();
                    System.Net.WebResponse response = request.GetResponse();
                    try {
                        Stream responseStream = response.GetResponseStream();
                        try {
                            int count;
                            while (((count = responseStream.Read(buffer, 0, buffer.Length)) 
                                        > 0)) {
                                memory.Write(buffer, 0, count);
                            }
                        }
                        finally {
                            if ((responseStream != null)) {
                                ((IDisposable)responseStream).Dispose();
                            }
                        }
                    }
                    finally {
                        if ((response != null)) {
                            ((IDisposable)response).Dispose();
                        }
                    }
                    // The stream is rewound so decoding starts at the first downloaded byte. The
                    // image is then saved to preview.ffcache unless that file already exists.
                    memory.Position = 0;
                    image.BeginInit();
                    image.StreamSource = memory;
                    image.EndInit();
                    this.PreviewImage = image;
                    this.SaveImageToCache(this.PreviewImage, "preview.ffcache");
                }
                else {
                    // Local preview files are resolved against WorkingDir just as icons are, and a
                    // relative WorkingDir again ends in the fallback.
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(this.WorkingDir + "\\" + path);
                    image.EndInit();
                    this.PreviewImage = image;
                }
            }
            catch {
                // The fallback preview is the same embedded resource as the fallback icon, decoded
                // at 48 pixels wide, so a failed preview looks like a small icon.
                Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = resource;
                image.DecodePixelWidth = 48;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                this.PreviewImage = image;
                System.IO.File.Delete(this.WorkingDir + "\\preview.ffcache");
            }
        }
        
        /// <summary>
        /// Returns the stored preview, otherwise preview.ffcache from WorkingDir, otherwise
        /// whatever LoadPreviewImage produces from the stored path. Like Icon, it writes the field
        /// directly and bypasses the readOnly guard.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ImageSource PreviewImage {
            get {
                if ((this.previewImage != null)) {
                    return this.previewImage;
                }
                if (System.IO.File.Exists(this.WorkingDir + "\\preview.ffcache")) {
                    try {
                        BitmapImage cached = new BitmapImage();
                        cached.BeginInit();
                        // OnLoad releases the cache file once decoding ends, so the later deletion
                        // in the catch block can succeed.
                        cached.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        cached.UriSource = new Uri(this.WorkingDir + "\\preview.ffcache");
                        cached.EndInit();
                        this.previewImage = cached;
                    }
                    catch {
                        Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("branolix.m.Sdk.window.png");
                        BitmapImage fallback = new BitmapImage();
                        fallback.BeginInit();
                        fallback.StreamSource = resource;
                        fallback.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        fallback.EndInit();
                        fallback.Freeze();
                        this.previewImage = fallback;
                        System.IO.File.Delete(this.WorkingDir + "\\preview.ffcache");
                    }
                }
                else {
                    // A null previewImagePath makes LoadPreviewImage throw inside its try and
                    // install the embedded image.
                    this.LoadPreviewImage(this.previewImagePath);
                }
                return this.previewImage;
            }
            set {
                if ((this.readOnly == false)) {
                    this.previewImage = value;
                }
            }
        }
        
        /// <summary>
        /// Serializes the preview as the fixed file name preview.ffcache, after making sure that
        /// file exists in WorkingDir. Incoming values are ignored.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PreviewImage")]
        public string PreviewImageByteArray {
            get {
                this.SaveImageToCache(this.PreviewImage, "preview.ffcache");
                return "preview.ffcache";
            }
            set {
            }
        }
        
        /// <summary>
        /// Returns null when no WidgetId has been set.
        /// </summary>
        public override string ToString() {
            return this.WidgetId;
        }
        
        /// <summary>
        /// Reads an info file and returns a WidgetInfo only when it contains exactly one Widget
        /// element, found at any depth. Zero or several give null. Parse errors and missing
        /// required elements throw out of this method.
        /// </summary>
        public static WidgetInfo Load(string infoFile, bool useCache = true) {
            XDocument document;
            IEnumerable<WidgetInfo> widgets;
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are skipped and no external resources are resolved while reading the file.
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(infoFile, readerSettings)) {
                document = XDocument.Load(reader);
            }
            System.IO.FileInfo fileInfo = new FileInfo(infoFile);
            // Select is lazy. Count runs the projection for every Widget element, and First runs
            // it again for the first one, so that widget is built twice, including its image
            // loading.
            widgets = document.Descendants("Widget").Select(
                        delegate(XElement element) {
                            WidgetInfo widget = new WidgetInfo(useCache);
                            // WorkingDir is set first because the IconPath and PreviewImagePath
                            // setters below immediately load images relative to it.
                            widget.WorkingDir = Path.GetDirectoryName(infoFile);
                            // WidgetId, Icon, PreviewImage and File are required: a missing
                            // element makes Element return null and .Value throws
                            // NullReferenceException.
                            widget.WidgetId = element.Element("WidgetId").Value;
                            widget.Name = WidgetInfo.GetLocalizedName(element);
                            widget.Names = WidgetInfo.ParseNames(element);
                            // A missing Publisher element gives "None". A present one must contain
                            // a Name child, or .Value throws.
                            widget.Publisher = ((element.Element("Publisher") == null) 
                                        ? "None" : element.Element("Publisher").Element("Name").Value);
                            // A missing Version element defaults to "1.0".
                            widget.Version = element.Element("Version") != null ?
                                        element.Element("Version").Value
                                        : "1.0";
                            // Triggers icon loading, which may read or create icon.ffcache next to
                            // the info file before the remaining properties are set.
                            widget.IconPath = element.Element("Icon").Value;
                            widget.PreviewImagePath = element.Element("PreviewImage").Value;
                            widget.File = element.Element("File").Value;
                            widget.LastModified = fileInfo.LastWriteTime;
                            // Each optional flag defaults to false. When present, bool.Parse
                            // accepts "true" or "false" in any case and throws on anything else,
                            // such as "1" or "yes".
                            widget.Hidden = element.Element("Hidden") != null ?
                                        bool.Parse(element.Element("Hidden").Value) 
                                        : false;
                            widget.AllowMultiInstance = element.Element("AllowMultiInstance") != null ?
                                        bool.Parse(element.Element("AllowMultiInstance").Value) 
                                        : false;
                            widget.SystemWidget = element.Element("System") != null ?
                                        bool.Parse(element.Element("System").Value) 
                                        : false;
                            widget.NotRemovable = element.Element("NotRemovable") != null ?
                                        bool.Parse(element.Element("NotRemovable").Value) 
                                        : false;
                            // The full path as passed in, not normalized.
                            widget.XMLFilePath = infoFile;
                            widget.Settings = branolix.m.Sdk.Settings.GetSettings(element.Element("Settings"),
                                        element.Element("WidgetId").Value);
                            return widget;
                        });
            // Counting here forces the projection, so exceptions from any Widget element surface
            // at this point.
            if ((widgets.Count() == 1)) {
                return widgets.First();
            }
            return null;
        }
        
        /// <summary>
        /// Writes the widget as a new XML document whose root is a single Widget element,
        /// overwriting fileName. Publisher, Description and LastModified are not written, so a
        /// round trip through Load resets Publisher to "None". Any exception, including one from
        /// the settings or file access, yields false.
        /// </summary>
        public static bool Save(string fileName, WidgetInfo appInfo, bool saveAllAttributes = false) {
            XDocument document;
            XElement widget;
            try {
                document = new XDocument();
                widget = new XElement("Widget");
                document.Add(widget);
                // Null values produce empty elements. A null settings list makes
                // CreateSettingsElement return null, which Add ignores, so no Settings element
                // appears.
                widget.Add(
                    new XElement("WidgetId", appInfo.WidgetId),
                    new XElement("Version", appInfo.Version),
                    new XElement("File", appInfo.File),
                    new XElement("Icon", appInfo.IconPath),
                    new XElement("PreviewImage", appInfo.PreviewImagePath),
                    CreateSettingsElement(appInfo.Settings, saveAllAttributes));
                // Reverses ParseNames: the "default" key becomes a Name without a lang attribute.
                // Every other key becomes a Name with lang set to the key. For example, {default:
                // "Clock", de: "Uhr"} gives <Name>Clock</Name> and <Name lang="de">Uhr</Name>.
                foreach (KeyValuePair<string, string> localizedName in appInfo.Names) {
                    if ((localizedName.Key == "default")) {
                        widget.Add(new XElement("Name", localizedName.Value));
                    }
                    else {
                        widget.Add(new XElement("Name", new XAttribute("lang", localizedName.Key), localizedName.Value));
                    }
                }
                // Flags are written only when true, which matches Load's default of false for
                // absent elements, so round trips keep their values.
                if (appInfo.Hidden) {
                    widget.Add(new XElement("Hidden", appInfo.Hidden.ToString()));
                }
                if (appInfo.AllowMultiInstance) {
                    widget.Add(new XElement("AllowMultiInstance", appInfo.AllowMultiInstance.ToString()));
                }
                if (appInfo.NotRemovable) {
                    widget.Add(new XElement("NotRemovable", appInfo.NotRemovable.ToString()));
                }
                if (appInfo.SystemWidget) {
                    widget.Add(new XElement("System", appInfo.SystemWidget.ToString()));
                }
                document.Save(fileName);
                return true;
            }
            catch {
                return false;
            }
        }
        
        /// <summary>
        /// Builds the Settings element, or returns null when there is no list. Each Setting always
        /// carries key, type and its value as text. When saveAllAttributes is true, a scope
        /// attribute is added, plus a values attribute when EnumValue is non-empty.
        /// </summary>
        private static XElement CreateSettingsElement(SettingsList settingsList, bool saveAllAttributes = false) {
            if ((settingsList == null)) {
                return null;
            }
            XElement settingsElement = new XElement("Settings");
            foreach (Setting setting in settingsList) {
                // With saveAllAttributes false, scope and values are dropped, so loading the
                // result back loses them.
                if (!saveAllAttributes) {
                    settingsElement.Add(new XElement("Setting",
                                new XAttribute("key", setting.Key),
                                new XAttribute("type", setting.Type),
                                setting.Value));
                }
                else {
                    if (!string.IsNullOrEmpty(setting.EnumValue)) {
                        settingsElement.Add(new XElement("Setting",
                                    new XAttribute("key", setting.Key),
                                    new XAttribute("type", setting.Type),
                                    setting.Value,
                                    new XAttribute("scope", setting.Scope),
                                    new XAttribute("values", setting.EnumValue)));
                    }
                    else {
                        settingsElement.Add(new XElement("Setting",
                                    new XAttribute("key", setting.Key),
                                    new XAttribute("type", setting.Type),
                                    setting.Value,
                                    new XAttribute("scope", setting.Scope)));
                    }
                }
            }
            return settingsElement;
        }
        
        /// <summary>
        /// Maps each Name element to its lang value, or to "default" when lang is absent.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ParseNames(XElement widgetElement) {
            System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
            foreach (XElement nameElement in widgetElement.Elements("Name")) {
                if ((nameElement.Attribute("lang") != null)) {
                    // Dictionary.Add throws ArgumentException on a repeated key. Two Name elements
                    // with the same lang, or two without one, make Load fail.
                    result.Add(nameElement.Attribute("lang").Value, nameElement.Value);
                }
                else {
                    result.Add("default", nameElement.Value);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Picks the display name for the current UI culture's two-letter language code,
        /// lowercased. The first Name whose lang equals that code wins immediately. Before that,
        /// each Name without lang replaces the result, so the last one seen becomes the fallback.
        /// Returns an empty string when nothing matches.
        /// </summary>
        private static string GetLocalizedName(XElement widgetElement) {
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            IEnumerable<XElement> nameElements = widgetElement.Elements("Name").Select<XElement, XElement>(element => element);
            string result = string.Empty;
            // Example: with Names "Clock" (no lang) then "Uhr" (lang "de"), a German UI sets
            // "Clock", then finds "de" and returns "Uhr", while a French UI returns "Clock". The
            // lang comparison is exact, so "DE" never matches.
            foreach (XElement nameElement in nameElements) {
                if ((nameElement.Attribute("lang") != null)) {
                    if ((nameElement.Attribute("lang").Value == language)) {
                        result = nameElement.Value;
                        break;
                    }
                }
                if ((nameElement.Attribute("lang") == null)) {
                    result = nameElement.Value;
                }
            }
            return result;
        }
    }
}

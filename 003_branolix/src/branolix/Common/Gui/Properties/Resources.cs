/*
 * Exposes localized strings for the GUI library through static properties. The ResourceManager
 * property creates one ResourceManager on first use and caches it. Each string property then asks
 * that manager for the entry whose key matches the property's own name. All lookups pass the
 * shared Culture value, so setting Culture once changes every later lookup. When Culture is left
 * null, each lookup falls back to the thread's current UI culture.
 */
namespace branolix.Common.Gui.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Null until the ResourceManager getter first runs; after that it holds the one manager
        /// every string property reads through.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default. A null culture passed to GetString makes the manager use the calling
        /// thread's CurrentUICulture, so each thread can see strings in its own UI language.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The check takes no lock. If two threads arrive at once, each builds an
                // equivalent manager for the same base name and assembly, and the later assignment
                // is the one kept.
                if ((resourceMan == null)) {
                    // The base name must match the name of the embedded resources in this
                    // assembly. If the two drift apart, the manager is still created, but the
                    // first string lookup throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("branolix.Common.Gui.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Every call makes a fresh lookup instead of caching the string, so a later change to
        /// Culture takes effect on the next read.
        /// </summary>
        internal static string strAccessWebResourceError {
            get {
                // The key passed here is the property's own name. Renaming a property without
                // renaming its resource entry, or the reverse, makes GetString find nothing and
                // return null.
                return ResourceManager.GetString("strAccessWebResourceError", resourceCulture);
            }
        }
        
        internal static string strAccessWebResourceSuccess {
            get {
                return ResourceManager.GetString("strAccessWebResourceSuccess", resourceCulture);
            }
        }
        
        internal static string strAllFieldsMarkedWithStar {
            get {
                return ResourceManager.GetString("strAllFieldsMarkedWithStar", resourceCulture);
            }
        }
        
        internal static string strCancel {
            get {
                return ResourceManager.GetString("strCancel", resourceCulture);
            }
        }
        
        internal static string strCapsLockWarning {
            get {
                return ResourceManager.GetString("strCapsLockWarning", resourceCulture);
            }
        }
        
        internal static string strCheckingWebResource {
            get {
                return ResourceManager.GetString("strCheckingWebResource", resourceCulture);
            }
        }
        
        internal static string strClose {
            get {
                return ResourceManager.GetString("strClose", resourceCulture);
            }
        }
        
        internal static string strHideDetails {
            get {
                return ResourceManager.GetString("strHideDetails", resourceCulture);
            }
        }
        
        internal static string strHideDetailsNoPadding {
            get {
                return ResourceManager.GetString("strHideDetailsNoPadding", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is copied exactly as the property is spelled, so the resource entry must be
        /// spelled the same way.
        /// </summary>
        internal static string strHtmlNoConncetion {
            get {
                return ResourceManager.GetString("strHtmlNoConncetion", resourceCulture);
            }
        }
        
        internal static string strInputValidation {
            get {
                return ResourceManager.GetString("strInputValidation", resourceCulture);
            }
        }
        
        internal static string strMainInstruction {
            get {
                return ResourceManager.GetString("strMainInstruction", resourceCulture);
            }
        }
        
        internal static string strMainInstructionText {
            get {
                return ResourceManager.GetString("strMainInstructionText", resourceCulture);
            }
        }
        
        internal static string strNo {
            get {
                return ResourceManager.GetString("strNo", resourceCulture);
            }
        }
        
        internal static string strOK {
            get {
                return ResourceManager.GetString("strOK", resourceCulture);
            }
        }
        
        internal static string strOneMomentPlease {
            get {
                return ResourceManager.GetString("strOneMomentPlease", resourceCulture);
            }
        }
        
        internal static string strShowDetails {
            get {
                return ResourceManager.GetString("strShowDetails", resourceCulture);
            }
        }
        
        internal static string strShowDetailsNoPadding {
            get {
                return ResourceManager.GetString("strShowDetailsNoPadding", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdate {
            get {
                return ResourceManager.GetString("strSoftwareUpdate", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateChecking {
            get {
                return ResourceManager.GetString("strSoftwareUpdateChecking", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateCommandNo {
            get {
                return ResourceManager.GetString("strSoftwareUpdateCommandNo", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateCommandYes {
            get {
                return ResourceManager.GetString("strSoftwareUpdateCommandYes", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateDoNotAutoCheck {
            get {
                return ResourceManager.GetString("strSoftwareUpdateDoNotAutoCheck", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateMsg {
            get {
                return ResourceManager.GetString("strSoftwareUpdateMsg", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdateMsgContent {
            get {
                return ResourceManager.GetString("strSoftwareUpdateMsgContent", resourceCulture);
            }
        }
        
        internal static string strSoftwareUpdatesWait {
            get {
                return ResourceManager.GetString("strSoftwareUpdatesWait", resourceCulture);
            }
        }
        
        /// <summary>
        /// The unit labels are looked up one by one, like every other entry, with no grouping or
        /// shared lookup.
        /// </summary>
        internal static string strUnitCentimetres {
            get {
                return ResourceManager.GetString("strUnitCentimetres", resourceCulture);
            }
        }
        
        internal static string strUnitInches {
            get {
                return ResourceManager.GetString("strUnitInches", resourceCulture);
            }
        }
        
        internal static string strUnitMillimetres {
            get {
                return ResourceManager.GetString("strUnitMillimetres", resourceCulture);
            }
        }
        
        internal static string strUnitPixels {
            get {
                return ResourceManager.GetString("strUnitPixels", resourceCulture);
            }
        }
        
        internal static string strUnitPoints {
            get {
                return ResourceManager.GetString("strUnitPoints", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every property above it, this one returns null if the key is missing from the
        /// requested culture and from every fallback culture, down to the neutral resources.
        /// </summary>
        internal static string strYes {
            get {
                return ResourceManager.GetString("strYes", resourceCulture);
            }
        }
    }
}

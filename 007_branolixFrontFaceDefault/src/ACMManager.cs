/*
 * Reads shortcut definitions from an XML file into ACMApplication objects, then follows the main
 * user interface's current app. When that app is a NativeAppProxy, the entry whose File matches
 * its container name becomes CurrentApplication, and its shortcut view is filtered by the proxy's
 * MaxFunctionVersion. Load has to run before the handler can fire, because it both fills
 * Applications and attaches the handler. Changes to CurrentApplication raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using branolix.m.AppLoader;

namespace branolix.FrontFace.Default
{
    public class ACMManager : INotifyPropertyChanged
    {
        #region Fields

        private ACMApplication currentApplication;
        private Main m_mainUserInterface;
        private string m_shortcutsFile;
        private bool m_loaded;
        private List<ACMApplication> m_applications;

        #endregion

        #region Constructor

        public ACMManager(string acmShortcutsFile, Main mainUserInterface)
        {
            m_mainUserInterface = mainUserInterface;
            m_shortcutsFile = acmShortcutsFile;
        }

        #endregion

        #region Properties

        public List<ACMApplication> Applications
        {
            get { return m_applications; }
            set { m_applications = value; }
        }

        public ACMApplication CurrentApplication
        {
            get { return currentApplication; }
            set
            {
                if (value != currentApplication)
                {
                    currentApplication = value;
                    OnPropertyChanged("CurrentApplication");
                }
            }
        }

        #endregion

        #region Methods

        public void Load()
        {
            // After one successful load, later calls return here without reading the file or
            // attaching the handler again.
            if (m_loaded)
                return;

            try
            {
                XDocument document = XDocument.Load(m_shortcutsFile);
                // Each element named Applications at any depth below the root becomes one
                // ACMApplication.
                IEnumerable<XElement> applUsrElement = from e in document.Root.Descendants("Applications") select e;
                m_applications = (from s in applUsrElement select parseACMApplication(s)).ToList();

                m_loaded = true;
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable file or an Applications element without a
                // File attribute, discards all entries and leaves an empty list.
                Applications = new List<ACMApplication>();
                System.Windows.MessageBox.Show(Localization.ACMLoadError + ": " + ex.Message);
            }

            // The handler is attached after the try block, so it is attached even when loading
            // failed.
            m_mainUserInterface.CurrentAppChanged += new EventHandler(m_mainUserInterface_CurrentAppChanged);

        }

        #region private methods

        /// <summary>
        /// Treats the attribute value as a key into the ACMData resources. For example,
        /// ScriptType="X" with no resource named X gives back "X". A missing attribute gives an
        /// empty string.
        /// </summary>
        private string checkNonLocalized(XAttribute targetAttribute)
        {

            string returnValue;
            if (targetAttribute == null)
            {
                return string.Empty;
            }
            if (targetAttribute.Value == null)
            {
                return string.Empty;
            }

            var resourceManager = new global::System.Resources.ResourceManager("branolix.FrontFace.Default.ACMData", GetType().Assembly);
            returnValue = resourceManager.GetString(targetAttribute.Value);

            if (string.IsNullOrEmpty(returnValue))
            {
                return targetAttribute.Value;
            }

            return returnValue;
        }

        private void m_mainUserInterface_CurrentAppChanged(object sender, EventArgs e)
        {
            if (m_mainUserInterface.CurrentApp is NativeAppProxy)
            {
                var proxy = m_mainUserInterface.CurrentApp as NativeAppProxy;
                // Matching ignores case, and FirstOrDefault gives null when no entry matches.
                CurrentApplication = Applications.Where(c => (c.File.ToLower() == proxy.ContainerAppName.ToLower())).FirstOrDefault();
                if (CurrentApplication != null)
                {
                    // Each app switch sets a new filter on the view, which replaces any filter set
                    // before.
                    CurrentApplication.ShortcutsFiltered.Filter = o =>
                    {
                        var shortcut = o as ACMShortcut;

                        // -1 marks a missing bound. A value that fails to parse becomes 0, because
                        // TryParse sets its output to 0 on failure.
                        int minVersion = -1;
                        int maxVersion = -1;

                        if (!string.IsNullOrEmpty(shortcut.VersionFrom))
                            int.TryParse(shortcut.VersionFrom, out minVersion);
                        if (!string.IsNullOrEmpty(shortcut.VersionTo))
                            int.TryParse(shortcut.VersionTo, out maxVersion);

                        // For example, VersionFrom "3" with no VersionTo shows the shortcut when
                        // MaxFunctionVersion is 5 and hides it when that is 2.
                        if ((minVersion >= 0) && (maxVersion == -1))
                            return (proxy.MaxFunctionVersion >= minVersion);
                        else if ((minVersion == -1) && (maxVersion >= 0))
                            return (proxy.MaxFunctionVersion <= maxVersion);
                        else if ((minVersion >= 0) && (maxVersion >= 0))
                            return ((proxy.MaxFunctionVersion >= minVersion) && (proxy.MaxFunctionVersion <= maxVersion));
                        // With neither bound set, the shortcut is always shown.
                        return true;

                    };
                }
            }
            else
            {
                // Any app that is not a NativeAppProxy clears the selection.
                CurrentApplication = null;
            }

        }

        #endregion

        #region INotifycable method

        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Parsers

        private ACMApplication parseACMApplication(XElement element)
        {
            ACMApplication retObj = new ACMApplication();

            // File is required. If it is missing, Value is read on null and the exception aborts
            // the whole Load.
            retObj.File = element.Attribute("File").Value;
            // Descendants also picks up Shortcut elements that are nested deeper than direct
            // children.
            retObj.Shortcuts = (from s in element.Descendants("Shortcut") select parseShortcut(s)).ToList();

            return retObj;
        }

        private ACMShortcut parseShortcut(XElement element)
        {
            ACMShortcut retObj = new ACMShortcut();

            // Every missing optional attribute becomes an empty string. The version filter treats
            // an empty version as no bound.
            retObj.Text = (element.Attribute("Text") != null ? element.Attribute("Text").Value : string.Empty);
            retObj.Modifier = (element.Attribute("Modifier") != null ? element.Attribute("Modifier").Value : string.Empty);
            retObj.Key = (element.Attribute("Key") != null ? element.Attribute("Key").Value : string.Empty);
            retObj.VersionFrom = (element.Attribute("VersionFrom") != null ? element.Attribute("VersionFrom").Value : string.Empty);
            retObj.VersionTo = (element.Attribute("VersionTo") != null ? element.Attribute("VersionTo").Value : string.Empty);
            retObj.ScriptSendType = checkNonLocalized(element.Attribute("ScriptType"));

            return retObj;
        }

        #endregion
        #endregion
    }
}

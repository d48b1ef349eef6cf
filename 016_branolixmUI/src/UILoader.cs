using System;
using System.Reflection;
using branolix.m.Sdk;

namespace branolix.m.UI
{
    /// <summary>
    /// Loads the user interface the shell names: an assembly marked with UserInterfaceAttribute,
    /// whose ID is the full name of its UserInterface class. Passes the interface's messages and
    /// changes on to the shell.
    /// </summary>
    public class UILoader
    {
        public UserInterface UserInterface { get; private set; }

        /// <summary>
        /// Set by the shell when it runs with an external menu.
        /// </summary>
        public bool IsSelectMode { get; set; }

        /// <summary>
        /// Messages the interface sends (UserInterface.MessageSent), for the shell to deliver.
        /// </summary>
        public event MessageEventHandler MessageSent;
        public event ApplicationOptionsChangedEventHandler ApplicationOptionsChanged;
        public event WindowModeChangedEventHandler WindowModeChanged;
        public event UserInterfaceEventHandler ApplicationTitleChanged;

        /// <summary>
        /// False when path is no user interface assembly or its ID names no class in it. The
        /// interface gets its path, ID, name, settings (its section of Settings.Applications) and
        /// event hooks before its own constructor body runs (preInitialize), is created and
        /// applies its licence info with initializing set (so HandleNativeApps is refused), and
        /// then raises LicenseLoaded.
        /// </summary>
        public bool Load(string path)
        {
            UIInfo info = UISearcher.IsUI(path);
            if (info == null)
                return false;
            Type type = Assembly.LoadFrom(path).GetType(info.ID);
            if (type == null)
                return false;
            UserInterface.preInitialize = delegate(UserInterface ui)
            {
                ui.AssemblyPath = path;
                ui.ID = info.ID;
                ui.Name = info.Name;
                ui.Settings = Settings.Applications[info.ID];
                Configuration.UserInterface = ui;
                ui.MessageSent += UserInterface_MessageSent;
                ui.ApplicationOptionsChanged += UserInterface_ApplicationOptionsChanged;
                ui.WindowModeChanged += UserInterface_WindowModeChanged;
                ui.ApplicationTitleChanged += UserInterface_ApplicationTitleChanged;
            };
            UserInterface.initializing = true;
            try
            {
                UserInterface = (UserInterface)Activator.CreateInstance(type);
                UserInterface.ApplyLicenseInfo();
            }
            finally
            {
                UserInterface.initializing = false;
                UserInterface.preInitialize = null;
            }
            UserInterface.OnLicenseLoaded();
            return true;
        }

        /// <summary>
        /// Unhooks the interface and unloads its skins; the shell closes it first.
        /// </summary>
        public void Unload(UserInterface ui)
        {
            ui.MessageSent -= UserInterface_MessageSent;
            ui.ApplicationOptionsChanged -= UserInterface_ApplicationOptionsChanged;
            ui.WindowModeChanged -= UserInterface_WindowModeChanged;
            ui.ApplicationTitleChanged -= UserInterface_ApplicationTitleChanged;
            ui.UnloadSkins();
            if (UserInterface == ui)
                UserInterface = null;
        }

        private void UserInterface_MessageSent(MessageEventArgs e)
        {
            if (MessageSent != null) MessageSent(e);
        }

        private void UserInterface_ApplicationOptionsChanged(object sender, ApplicationOptionsChangedEventArgs e)
        {
            if (ApplicationOptionsChanged != null) ApplicationOptionsChanged(this, e);
        }

        private void UserInterface_WindowModeChanged(object sender, WindowModeChangedEventArgs e)
        {
            if (WindowModeChanged != null) WindowModeChanged(this, e);
        }

        private void UserInterface_ApplicationTitleChanged(object sender, UserInterfaceEventArgs e)
        {
            if (ApplicationTitleChanged != null) ApplicationTitleChanged(this, e);
        }
    }
}

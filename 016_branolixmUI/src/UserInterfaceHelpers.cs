using System;
using System.IO;
using System.Xml.Linq;
using branolix.m.Messages;
using branolix.m.Sdk;

namespace branolix.m.UI
{
    // The names under which user interfaces (007 Main) reach the members of UserInterface.

    public static class Messenger
    {
        public static void registerMessageReceiveHandler(UserInterface ui, QueryEventHandler handler)
        {
            ui.Result += handler;
        }

        /// <summary>
        /// Asks the shell for the query once the interface is activated; the shell answers then or
        /// whenever it changes.
        /// </summary>
        public static void registerQuery(UserInterface ui, Queries query)
        {
            ui.RegisteredQueries.Add(query);
        }
    }

    public static class UserInterfaceHelper
    {
        public static void OnLoadUICompletedEvent(UserInterface ui, EventHandler handler)
        {
            ui.Loaded += handler;
        }

        public static void OnShownEvent(UserInterface ui, EventHandler handler)
        {
            ui.Shown += handler;
        }
    }

    public static class NCDHelper
    {
        public static void OnNCDOpenEvent(UserInterface ui, EventHandler handler)
        {
            ui.NCDOpen += handler;
        }
    }

    public static class SettingsHelper
    {
        public static void registerOnSettingChangedHandler(UserInterface ui, SettingChangedEventHandler handler)
        {
            ui.SettingChanged += handler;
        }

        /// <summary>
        /// The interface's assembly file (callers take its folder).
        /// </summary>
        public static string getAssemblyPath(UserInterface ui)
        {
            return ui.AssemblyPath;
        }
    }

    public static class MessageHelper
    {
        public static void RegisterMessageDestination(UserInterface ui, MessageEventHandler handler)
        {
            ui.MessageReceived += handler;
        }

        public static Message getMessage()
        {
            return new Message();
        }

        public static void SendMessage(UserInterface ui, Message message)
        {
            ui.SendMessage(message);
        }

        public static void SendCommand(UserInterface ui, string type, string receiver, string content, object dataContent, bool isAsync)
        {
            ui.SendMessage(type, receiver, content, dataContent, isAsync);
        }
    }

    public static class Commands
    {
        public static void set_main_window_mode(UserInterface ui, WindowMode windowMode)
        {
            ui.WindowMode = windowMode;
        }

        public static void SetApplicationOptions(UserInterface ui, ApplicationOptions options)
        {
            ui.ApplicationOptions = options;
        }

        public static ApplicationOptions GetApplicationOptions(UserInterface ui)
        {
            return ui.ApplicationOptions;
        }
    }

    /// <summary>
    /// The settings of the interface UILoader loaded: Settings its user settings, Parameters its
    /// defaults.
    /// </summary>
    public static class Configuration
    {
        internal static UserInterface UserInterface;

        public static SettingsList Settings { get { return UserInterface.Settings.UserSettings; } }

        public static SettingsList Parameters { get { return UserInterface.Settings.DefaultSettings; } }
    }

    public static class LocalizationHelper
    {
        /// <summary>
        /// The interface's texts: a Localization element as the settings files hold one (per
        /// language its Resource keys and texts); null when the file is missing.
        /// </summary>
        public static XElement Load(string path, UserInterface ui)
        {
            return File.Exists(path) ? XElement.Load(path) : null;
        }
    }
}

using System.Collections.ObjectModel;
using System.Windows;
using branolix.m.AppLoader;
using branolix.m.Messages;

namespace branolix.RunningApps
{
    /// <summary>
    /// The running-apps switcher: it asks the shell for its running apps and lets its screen show
    /// them, bring one to the front or close it.
    /// </summary>
    public class Application : branolix.m.Sdk.App
    {
        private UserControl1 userInterface;

        public Application()
        {
            Result += Application_Result;
        }

        /// <summary>
        /// The shell's list of running apps, as its answer to the RunningAppsList query.
        /// </summary>
        public ObservableCollection<AppProxy> RunningApps { get; private set; }

        private void Application_Result(object sender, QueryEventArgs e)
        {
            if (e.Query != Queries.RunningAppsList.ToString())
                return;
            RunningApps = e.Result as ObservableCollection<AppProxy>;
            if (userInterface != null && RunningApps != null)
                userInterface.ShowApps();
        }

        public override FrameworkElement GetUserInterface()
        {
            if (userInterface == null)
                userInterface = new UserControl1(this);
            return userInterface;
        }
    }
}

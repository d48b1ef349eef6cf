/*
 * Provides a tile that starts one program: on first request it builds its control and binds the
 * button to a Win32Info filled from the File, Arguments and Name user settings.
 */
[assembly: branolix.m.Sdk.AppType("AppWidget")]

namespace branolix.Widget.App
{
    using System.Windows;
    using branolix.m.Sdk;

    /// <summary>
    /// A tile that starts one program: its settings File, Arguments and Name say which.
    /// </summary>
    public class AppWidget : Widget
    {
        private UserControl1 userControl;

        public override FrameworkElement GetUserInterface()
        {
            // Built once; later calls return the same control without reading the settings again.
            if (this.userControl == null)
            {
                this.userControl = new UserControl1(this);
                this.userControl.appButton.DataContext = new Win32Info
                {
                    File = this.Settings.UserSettings["File"].GetValue<string>(),
                    Arguments = this.Settings.UserSettings["Arguments"].GetValue(string.Empty),
                    Name = this.Settings.UserSettings["Name"].GetValue<string>()
                };
            }
            return this.userControl;
        }
    }
}

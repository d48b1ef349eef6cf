/*
 * Launches whatever the app button's data context describes when it is clicked. An AppInfo becomes
 * a "startapp" message to "appcontroller" sent through the widget. A Win32Info is started as a
 * process through the widget, with .lnk shortcuts resolved to their target first. The widget comes
 * from the constructor and handles every launch.
 */
namespace branolix.Widget.App
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using branolix.m.Sdk;

    using System.IO;
    using branolix.m.Common;
    using branolix.m.Native;

    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        private Widget Widget;
        public UserControl1(Widget widget)
        {
            this.InitializeComponent();
            Widget = widget;

        }


        private void btnApp_Click(object sender, RoutedEventArgs e)
        {
            // When nothing is bound to the button, the click is ignored.
            if (this.appButton.DataContext == null)
            {
                
                return;
            }
            if (this.appButton.DataContext is AppInfo)
            {
                Message msg = new Message();
                msg.Receiver = "appcontroller";
                msg.Type = "startapp";
                msg.Content = (this.appButton.DataContext as AppInfo).ApplicationId;

                Widget.SendMessage(msg);
                return;
            }
            if (this.appButton.DataContext is Win32Info)
            {
                Win32Info info = this.appButton.DataContext as Win32Info;
                {
                    try
                    {
                        // The suffix test is case-sensitive, so only a lowercase ".lnk" path is
                        // treated as a shortcut.
                        if (info.File.EndsWith(".lnk"))
                        {
                            try
                            {
                                using (ShellShortcut sc = new ShellShortcut(info.File))
                                {
                                    // The shortcut's target path, arguments and working directory
                                    // replace the values held in info.
                                    Widget.StartProcess(sc.Path, sc.Arguments, sc.WorkingDirectory, true,false);
                                }
                            }
                            catch
                            {
                                // If the shortcut cannot be read or its target fails to start, the
                                // .lnk file itself is launched with info's arguments.
                                Widget.StartProcess(info.File, info.Arguments, "", true, false);

                            }
                        }
                        else
                        {
                            Widget.StartProcess(info.File, info.Arguments, "", true, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from any launch path are shown in a message box instead of being
                        // propagated.
                        var result = MessageBox.Show(ex.Message);
                    }
                }
            }


        }
    }


}

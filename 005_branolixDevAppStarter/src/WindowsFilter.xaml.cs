/*
 * Code-behind for a filter panel whose three buttons ask the owning UserControl1 to show start
 * menu, desktop or documents entries. Each button passes two empty strings.
 */
using branolix.m.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace branolix.Dev.AppStarter
{
    /// <summary>
    /// Interaction logic for WindowsFilter.xaml
    /// </summary>
    public partial class WindowsFilter : UserControl
    {
        UserControl1 userControl1;

        /// <summary>
        /// Keeps the owning control, because every click handler calls into it.
        /// </summary>
        public WindowsFilter(UserControl1 userControl)
        {
            InitializeComponent();
            this.userControl1 = userControl;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            userControl1.ShowStartMenu(string.Empty, "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            userControl1.ShowDesktopMenu(string.Empty, "");
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            userControl1.ShowMyDocumentsMenu(string.Empty, "");
        }
    }
}

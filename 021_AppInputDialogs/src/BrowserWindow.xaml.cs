namespace App.InputDialogs
{
    /// <summary>
    /// A window for a page that opens a new window; it holds that page's own BrowserControl.
    /// </summary>
    public partial class BrowserWindow : System.Windows.Window
    {
        public BrowserWindow()
        {
            InitializeComponent();
        }
    }
}

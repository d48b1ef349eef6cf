using System.Windows;
using System.Windows.Controls;

namespace branolix.Market
{
    /// <summary>
    /// The market screen: the store's catalogue channel and its packages, each with its price, an
    /// install button that tells whether it is free, to buy, to update or installed, and an
    /// uninstall button for what is installed.
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1(Application application)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the screen from the store's catalogue. It runs when the screen is loaded and
        /// again once the shell's repositories are in, so the buttons follow what is installed.
        /// </summary>
        public void UserControl1_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = null;
            DataContext = MarketService.Catalogue.GetChannel();
        }
    }
}

/*
 * Code-behind for a WPF control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace branolix.Settings
{
	public partial class SettingUserControl : UserControl
	{
		public SettingUserControl()
		{

			// Builds the XAML-declared elements, which are null before this call.
			InitializeComponent();
		}
	}
}

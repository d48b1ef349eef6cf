/*
 * Base user control whose XAML child content and designer default property map to Content.
 */
using System.Windows;
using System.Windows.Controls;

namespace branolix.m.Sdk {
	[System.Windows.Markup.ContentProperty("Content")]
	[System.ComponentModel.DefaultProperty("Content")]
	public class WidgetControl : UserControl {

        public WidgetControl() { }
	}
}

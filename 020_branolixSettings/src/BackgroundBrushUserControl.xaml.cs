/*
 * WPF user control code-behind: the constructor loads the XAML content, and TexturesDir is exposed
 * as a bindable dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using branolix.m.Gui;

namespace branolix.Settings
{
	public partial class BackgroundBrushUserControl : UserControl
	{
		public BackgroundBrushUserControl()
		{
			this.InitializeComponent();
		}
	
		/// <summary>
		/// Defaults to an empty string, so an unset property reads as "" rather than null.
		/// </summary>
		public static readonly DependencyProperty TexturesDirProperty =
            DependencyProperty.Register("TexturesDir", typeof(string), typeof(BackgroundBrushUserControl),
                                        new UIPropertyMetadata(String.Empty));
    
		public string TexturesDir {
			get { return (string)GetValue(TexturesDirProperty); }
			set { SetValue(TexturesDirProperty, value); }
		}
	}
}

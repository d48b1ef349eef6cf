/*
 * Code-behind for a control that edits an ordered list of application ids held in a Setting. Each
 * button handler gets the Setting from the clicked button's DataContext, changes its AppList
 * according to the list view's selected index, and writes the list back with SetValue. It then
 * reselects and scrolls to the affected entry.
 */
using branolix.m.Gui.Controls;
using branolix.m.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;

namespace branolix.Settings
{
	/// <summary>
	/// Interaktionslogik für AppListUserControl.xaml
	/// </summary>
	public partial class AppListUserControl : UserControl
	{
		public AppListUserControl()
		{
			this.InitializeComponent();
		}

		private void btnMoveUp_Click(object sender, RoutedEventArgs e)
		{
			var setting = (e.Source as Button).DataContext as Setting;
			var list = setting.ConvertedValue as AppList;

			var selected = this.listView.SelectedIndex;
			// Skips both an empty selection (-1) and the first entry, which cannot move up. For
			// example, selection 2 moves the entry to index 1.
			if (selected > 0)
			{
				var item = list[selected];

				list.Remove(item);
				list.Insert(--selected, item);

				setting.SetValue(list);

				this.listView.SelectedItem = item;
				this.listView.ScrollIntoView(item);
			}
		}

		private void btnMoveDown_Click(object sender, RoutedEventArgs e)
		{
			var setting = (e.Source as Button).DataContext as Setting;
			var list = setting.ConvertedValue as AppList;

			var selected = this.listView.SelectedIndex;
			if (selected >= 0)
			{
				// The last entry stays where it is, because index Count - 1 cannot move down.
				if (selected < list.Count - 1)
				{
					var item = list[selected];

					list.Remove(item);
					list.Insert(++selected, item);

					setting.SetValue(list);
					this.listView.SelectedItem = item;
					this.listView.ScrollIntoView(item);
				}
			}
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new SelectAppDialog();
			// The dialog offers every app in the repository. Only its ApplicationId is stored in
			// the list.
			dlg.listView.ItemsSource = SettingsApplication.AppRepository.Apps;

			var result = SettingsApplication.Instance.ShowDialog(Messages.selectApp, dlg);

			if (result == DialogResult.PrimaryButton)
			{
				var setting = (e.Source as Button).DataContext as Setting;
				var list = setting.ConvertedValue as AppList;

				var item = dlg.listView.SelectedItem as AppInfo;
				if (item != null)
				{
					list.Add(item.ApplicationId);
					setting.SetValue(list);

					this.listView.SelectedItem = item.ApplicationId;
					this.listView.ScrollIntoView(item.ApplicationId);
				}
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			var setting = (e.Source as Button).DataContext as Setting;
			var list = setting.ConvertedValue as AppList;

			var selected = this.listView.SelectedIndex;
			if (selected >= 0)
			{
				if (selected <= list.Count - 1)
				{
					var item = list[selected];
					list.Remove(item);
					setting.SetValue(list);

					// Selects the previous entry, or index 0 when the first entry was removed.
					this.listView.SelectedIndex = Math.Max(--selected, 0);

					// Skips scrolling when nothing is selected, so Items is never indexed with -1.
					if (this.listView.SelectedIndex != -1)
					{
						this.listView.ScrollIntoView(this.listView.Items[this.listView.SelectedIndex]);
					}
				}
			}
		}
	}
}

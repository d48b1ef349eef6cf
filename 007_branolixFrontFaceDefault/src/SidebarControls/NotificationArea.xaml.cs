/*
 * Sidebar panel that lists system tray items and user notifications. The constructor builds a
 * SystemTray from the main window's handle, binds the list to its items and restores two row
 * heights from user settings. The tray button handlers pass mouse input on to the bound tray item.
 * The notification handlers mark items read or clear them, refresh the NotificationArea content
 * binding and send messages through Main. Resizing writes the row heights back under the same keys
 * the constructor reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using App;
using branolix.m.Messages;
using branolix.m.Native;
using branolix.m.Sdk;

namespace branolix.FrontFace.Default.SidebarControls {
	public partial class NotificationArea : UserControl, IComponentConnector, IStyleConnector {
		/// <summary>
		/// The owning interface, which every handler uses to reach Main, its settings and
		/// notifications, and to close the panel.
		/// </summary>
		MainUserInterface mainUserInterface;
		public NotificationArea(MainUserInterface mainUserInterface) {
			InitializeComponent();
			this.mainUserInterface = mainUserInterface;
			SystemTray systemTray = new SystemTray(new WindowInteropHelper(Application.Current.MainWindow).Handle);
			notificationList.ItemsSource = systemTray.Items;
			GridLengthConverter c = new GridLengthConverter();
			// Both heights are read as strings under the same table keys that
			// gridNotificationArea_SizeChanged writes, so a layout saved on resize is restored on
			// the next construction.
			string input = mainUserInterface.Main.Settings.UserSettings[StringTable.ReadString(4491)].GetValue<string>(StringTable.ReadString(4721));
			string input2 = mainUserInterface.Main.Settings.UserSettings[StringTable.ReadString(4536)].GetValue<string>(StringTable.ReadString(4730));
			try {
				// GridLengthConverter accepts forms such as "Auto", "120" or "2*". If a conversion
				// throws, the catch leaves that row and any later one at its XAML height, so a bad
				// top value also skips the bottom row.
				topRow.Height = (GridLength)c.ConvertFromInvariantString(input);
				bottomRow.Height = (GridLength)c.ConvertFromInvariantString(input2);
			} catch { }
		}
		private void btnTrayItem_Click(object sender, RoutedEventArgs e) {
		}
		private void btnTrayItem_MouseDown(object sender, MouseButtonEventArgs e) {
			// The DataContext is the tray entry the list template bound to this button; a context
			// that is not a TrayItem is ignored.
			TrayItem item = (sender as Button).DataContext as TrayItem;
			if (item != null) {
				item.SendMouseDown(e);
			}
		}
		private void btnTrayItem_MouseUp(object sender, MouseButtonEventArgs e) {
			TrayItem item = (sender as Button).DataContext as TrayItem;
			if (item != null) {
				item.SendMouseUp(e);
			}
		}
		private void btnNotification_Click(object sender, RoutedEventArgs e) {
			// This handler uses OriginalSource rather than sender, so the click must come from a
			// Button whose DataContext is the notification.
			UserNotification selectedItem = (e.OriginalSource as Button).DataContext as UserNotification;
			if (selectedItem != null) {
				// The first message goes only on an unread item's first click, after the binding
				// refresh. The second message, which carries the item's Data, goes on every click.
				if (!selectedItem.Read) {
					selectedItem.Read = true;
					mainUserInterface.NotificationArea.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
					Main messageBus = mainUserInterface.Main;
					Message message = new Message();
					message.Type = StringTable.ReadString(4448);
					message.IsAsync = false;
					message.Receiver = StringTable.ReadString(28);
					messageBus.SendMessage(message);
				}
				Main messageBus2 = mainUserInterface.Main;
				Message message2 = new Message();
				message2.Type = StringTable.ReadString(2918);
				message2.Content = selectedItem.Data;
				message2.IsAsync = false;
				message2.Receiver = StringTable.ReadString(28);
				messageBus2.SendMessage(message2);
				// The shell hands the click on to the app that sent the notification.
				mainUserInterface.Main.SendMessage(MessageTypes.HandleUserNotification, Receivers.FrontFace, "", selectedItem, true);
				mainUserInterface.CloseNotificationArea();
			}
		}

		private void btnMarkAllAsRead_Click(object sender, RoutedEventArgs e) {
			// Only Read flags change here, and the list stays intact, unlike in btnClear_Click.
			// One refresh and one message follow for the whole batch.
			foreach (UserNotification userNotification in mainUserInterface.Main.UserNotifications) {
				if (!userNotification.Read) {
					userNotification.Read = true;
				}
			}
			mainUserInterface.NotificationArea.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
			Main messageBus = mainUserInterface.Main;
			Message message = new Message();
			message.Type = StringTable.ReadString(4448);
			message.IsAsync = false;
			message.Receiver = StringTable.ReadString(28);
			messageBus.SendMessage(message);
		}

		private void btnClear_Click(object sender, RoutedEventArgs e) {
			// Removes every notification, read or not, and then sends the same refresh and message
			// as marking all items read.
			mainUserInterface.Main.UserNotifications.Clear();
			mainUserInterface.NotificationArea.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
			Main messageBus = mainUserInterface.Main;
			Message message = new Message();
			message.Type = StringTable.ReadString(4448);
			message.IsAsync = false;
			message.Receiver = StringTable.ReadString(28);
			messageBus.SendMessage(message);
		}
		private void gridNotificationArea_SizeChanged(object sender, SizeChangedEventArgs e) {
			GridLengthConverter c = new GridLengthConverter();
			// Serializes with the invariant culture so the constructor's
			// ConvertFromInvariantString can read it back. For example, a 2* row is stored as
			// "2*". This runs on every resize, so the settings keep the latest heights.
			string value = c.ConvertToInvariantString(topRow.Height);
			mainUserInterface.Main.Settings.UserSettings[StringTable.ReadString(4491)].Value = value;
			value = c.ConvertToInvariantString(bottomRow.Height);
			mainUserInterface.Main.Settings.UserSettings[StringTable.ReadString(4536)].Value = value;
		}

		private void btnTrayItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			TrayItem item = (sender as Button).DataContext as TrayItem;
			if (item != null) {
				// A double-click is forwarded and the panel closes at once, whereas the mouse down
				// and up handlers leave it open.
				item.SendDoubleClick();
				mainUserInterface.CloseNotificationArea();
			}
		}
	}
}

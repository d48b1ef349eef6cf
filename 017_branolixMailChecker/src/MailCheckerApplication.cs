/*
 * Polls a POP3 mailbox on the host's background timer and raises a user notification when the
 * message count grows past the last count seen. ApplySettings reads the host's user settings,
 * decrypts the stored password and builds a new mail client. Each BackgroundService run connects
 * if needed, reads the mailbox stats, compares the count with lastMailCount and disconnects. If
 * the client is null or has an empty server, user or password, a run does nothing. Clicking a
 * notification passes its stored data to OpenURL.
 */
using System;
using System.Windows.Media.Imaging;
using System.Resources;
using branolix.m.Sdk;
using branolix.m.Common;
using System.Windows;
using branolix.m.Messages;

namespace branolix.MailChecker
{
	public class MailCheckerApplication : branolix.m.Sdk.App
	{
		private MailCheckerSettings settingsView;

		public ResourceManager resx;

		private BitmapImage notificationIcon;

		private Pop3MailClient mailClient;

		/// <summary>
		/// Baseline for detecting new mail. ApplySettings seeds it from the configured minimum
		/// count, and every successful stats read overwrites it, so a drop in the count also lowers
		/// the baseline.
		/// </summary>
		private int lastMailCount;

		public System.Collections.Generic.Dictionary<string, string> USettings;

		public static string EncryptionPassword = "branolix_mailchecker";

		public static string EncryptionIv = "branolix_iv";

		public MailCheckerApplication()
		{
			resx = new ResourceManager("branolix.MailChecker.Resource1", GetType().Assembly);
			// Notifications carry the data set in SendNewMailNotification. A notification with
			// null or empty data is ignored here.
			base.HandleUserNotification += OnHandleUserNotification;
		}

		private void OnHandleUserNotification(object sender, UserNotificationEventArgs e)
		{
			if (e.UserNotification != null)
			{
				if (!string.IsNullOrEmpty(e.UserNotification.Data))
				{
					base.OpenURL(e.UserNotification.Data, false);
				}
			}
		}

		public override void Main(object args)
		{
			try
			{
				notificationIcon = new BitmapImage(new System.Uri("pack://application:,,,/branolix.MailChecker;component/images/m.png"));
			}
			catch
			{
			}
			// Runs after the icon load so notifications can use the icon. If loading the icon
			// failed, the icon stays null.
			ApplySettings();
		}

		public override System.Windows.FrameworkElement GetUserInterface()
		{
			// Created on first request and reused, so the same settings view is returned each
			// time.
			if (settingsView == null)
			{
				settingsView = new MailCheckerSettings(this);
			}
			return settingsView;
		}

		[System.STAThread]
		public override void BackgroundService()
		{
			int mailCount = default(int), mailboxSize = default(int), newMailCount = default(int);
			string notificationTitle = null;
			if (mailClient != null)
			{
				if (!(mailClient.PopServer == string.Empty))
				{
					if (!(mailClient.Username == string.Empty))
					{
						if (!(mailClient.Password == string.Empty))
						{
							try
							{
								if (mailClient.Pop3ConnectionState != Pop3ConnectionStateEnum.Connected)
								{
									mailClient.Connect();
								}
								if (mailClient.Pop3ConnectionState == Pop3ConnectionStateEnum.Connected)
								{
									mailCount = 0;
									mailboxSize = 0;
									bool mailboxStats = mailClient.GetMailboxStats(out mailCount, out mailboxSize);
									// Example: a baseline of 3 and a count of 5 give newMailCount
									// 2 and a new baseline of 5, and the title is formatted with 2
									// and 5. If the count later reads 4, the baseline becomes 4
									// and no notification is sent.
									if (lastMailCount < 0)
									{
										lastMailCount = 0;
									}
									if (mailCount <= lastMailCount)
									{
										lastMailCount = mailCount;
									}
									else
									{
										newMailCount = mailCount - lastMailCount;
										lastMailCount = mailCount;
										notificationTitle = string.Format(resx.GetString("Strings.STR_NOTIFICATION_NEWMAIL"), newMailCount.ToString(), lastMailCount.ToString());
										SendNewMailNotification(notificationTitle);
									}
								}
								// Reached only when no exception was thrown, so each run that
								// succeeds ends its session.
								mailClient.Disconnect();
							}
							catch (Exception ex)
							{
								MessageBoxResult mbResult = MessageBox.Show(resx.GetString("Strings.STR_ERROR_WITH_MAILACCOUNT") + "\n\n" + ex.Message);
								// After any failure the period stays at 0 until ApplySettings sets
								// the configured interval again.
								base.BackgroundServicePeriod = 0;
							}
						}
					}
				}
			}
		}

		public void ApplySettings(string server, int port, bool useSSL, string user, string password, int mailCount, int interval)
		{
			if (mailClient != null)
			{
				// Closes an open session on the old client before the client is replaced.
				if (mailClient.Pop3ConnectionState == Pop3ConnectionStateEnum.Connected)
				{
					mailClient.Disconnect();
				}
			}
			mailClient = new Pop3MailClient(server, port, useSSL, user, password);
			mailClient.Warning += OnMailClientWarning;
			// The configured count seeds the baseline, so only counts above it trigger a
			// notification.
			lastMailCount = mailCount;
			base.BackgroundServicePeriod = interval;
		}

		public void ApplySettings()
		{
			string server = default(string);
			int port = default(int);
			bool useSSL = default(bool);
			string user = null;
			string password = null;
			int interval = default(int);
			int mailCount = default(int);
			server = base.Settings.UserSettings["ServerSetting"].Value;
			port = base.Settings.UserSettings["ServerPortSetting"].GetValue
			<int>(995);
			useSSL = base.Settings.UserSettings["ServerSSLSetting"].GetValue
			<bool>(true);
			user = base.Settings.UserSettings["ServerUserSetting"].Value;
			password = Helper.Decrypt(base.Settings.UserSettings["ServerPasswordSetting"]
			.GetValue<string>(string.Empty), EncryptionPassword, EncryptionIv);
			interval = base.Settings.UserSettings["ServerRefreshIntervalSetting"].GetValue
			<int>(60000);
			mailCount = base.Settings.UserSettings["ServerNotificationMinCountSetting"].GetValue
			<int>(0);
			// Values below 60000, such as 30000, are raised to 60000, which is also the default.
			if (interval < 60000)
			{
				interval = 60000;
			}
			ApplySettings(server, port, useSSL, user, password, mailCount, interval);
		}

		private void OnMailClientWarning(string message, string detail)
		{
			MessageBoxResult mbResult = MessageBox.Show(resx.GetString(" ") + "\n\n" + message);
		}

		private void SendNewMailNotification(string title)
		{
			UserNotification notification;
			notification = new UserNotification();
			notification.Title = title;
			// This value is what OnHandleUserNotification later passes to OpenURL.
			notification.Data = base.Settings.UserSettings["UserNotificationDataSetting"].Value;
			notification.Icon = notificationIcon;
			base.SendUserNotification(notification);
		}
	}
}

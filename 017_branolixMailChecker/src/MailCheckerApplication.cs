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

		private int lastMailCount;

		public System.Collections.Generic.Dictionary<string, string> USettings;

		public static string EncryptionPassword = "branolix_mailchecker";

		public static string EncryptionIv = "branolix_iv";

		public MailCheckerApplication()
		{
			resx = new ResourceManager("branolix.MailChecker.Resource1", GetType().Assembly);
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
			ApplySettings();
		}

		public override System.Windows.FrameworkElement GetUserInterface()
		{
			if (settingsView == null)
			{
				settingsView = new MailCheckerSettings(this);
			}
			return settingsView;
		}

		[System.STAThread]
		public override void BackgroundService()
		{
			int val = default(int), num = default(int), num2 = default(int);
			string input = null;
			Exception ex = null;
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
									val = 0;
									num = 0;
									bool mailboxStats = mailClient.GetMailboxStats(out val, out num);
									if (lastMailCount < 0)
									{
										lastMailCount = 0;
									}
									if (val <= lastMailCount)
									{
										lastMailCount = val;
									}
									else
									{
										num2 = val - lastMailCount;
										lastMailCount = val;
										input = string.Format(resx.GetString("Strings.STR_NOTIFICATION_NEWMAIL"), num2.ToString(), lastMailCount.ToString());
										SendNewMailNotification(input);
									}
								}
								mailClient.Disconnect();
							}
							catch (Exception ex2)
							{
								ex = ex2;
								MessageBoxResult mbResult = MessageBox.Show(resx.GetString("Strings.STR_ERROR_WITH_MAILACCOUNT") + "\n\n" + ex.Message);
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
				if (mailClient.Pop3ConnectionState == Pop3ConnectionStateEnum.Connected)
				{
					mailClient.Disconnect();
				}
			}
			mailClient = new Pop3MailClient(server, port, useSSL, user, password);
			mailClient.Warning += OnMailClientWarning;
			lastMailCount = mailCount;
			base.BackgroundServicePeriod = interval;
		}

		public void ApplySettings()
		{
			string s = default(string);
			int num = default(int);
			bool flag = default(bool);
			string s2 = null;
			string s3 = null;
			int num2 = default(int);
			int num3 = default(int);
			s = base.Settings.UserSettings["ServerSetting"].Value;
			num = base.Settings.UserSettings["ServerPortSetting"].GetValue
			<int>(995);
			flag = base.Settings.UserSettings["ServerSSLSetting"].GetValue
			<bool>(true);
			s2 = base.Settings.UserSettings["ServerUserSetting"].Value;
			s3 = Helper.Decrypt(base.Settings.UserSettings["ServerPasswordSetting"]
			.GetValue<string>(string.Empty), EncryptionPassword, EncryptionIv);
			num2 = base.Settings.UserSettings["ServerRefreshIntervalSetting"].GetValue
			<int>(60000);
			num3 = base.Settings.UserSettings["ServerNotificationMinCountSetting"].GetValue
			<int>(0);
			if (num2 < 60000)
			{
				num2 = 60000;
			}
			ApplySettings(s, num, flag, s2, s3, num3, num2);
		}

		private void OnMailClientWarning(string message, string detail)
		{
			MessageBoxResult mbResult = MessageBox.Show(resx.GetString(" ") + "\n\n" + message);
		}

		private void SendNewMailNotification(string title)
		{
			UserNotification tmp_e;
			tmp_e = new UserNotification();
			tmp_e.Title = title;
			tmp_e.Data = base.Settings.UserSettings["UserNotificationDataSetting"].Value;
			tmp_e.Icon = notificationIcon;
			base.SendUserNotification(tmp_e);
		}
	}
}

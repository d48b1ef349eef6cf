/*
 * Edits the mail checker's stored server settings through a WPF user control. The constructor
 * copies each user setting into its control, decrypting the password and turning the stored
 * millisecond interval into whole minutes. btnSave_Click reverses this: it writes every value
 * back, then applies the settings, broadcasts a change message and closes the app. The SSL check
 * box handlers overwrite the port box with a default port, so the order in which values are loaded
 * matters.
 */
using branolix.m.Common;
using branolix.m.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace branolix.MailChecker
{
    public partial class MailCheckerSettings : UserControl
    {
        /// <summary>
        /// Assigned at the end of the constructor; the save handler relies on it.
        /// </summary>
        MailCheckerApplication app;

        public MailCheckerSettings(MailCheckerApplication app)
        {
            InitializeComponent();
            userNameTextBox.Text = app.Settings.UserSettings["ServerSetting"].Value;
            // Setting IsChecked raises Checked or Unchecked, which set the default port; the
            // stored port is loaded after it.
            useSslCheckBox.IsChecked = app.Settings.UserSettings["ServerSSLSetting"].GetValue<bool>(true);
            portTextBox.Text = app.Settings.UserSettings["ServerPortSetting"].Value;

            serverTextBox.Text = app.Settings.UserSettings["ServerUserSetting"].Value;
            passwordBox.Password = Helper.Decrypt(app.Settings.UserSettings["ServerPasswordSetting"].GetValue<string>(string.Empty), MailCheckerApplication.EncryptionPassword, MailCheckerApplication.EncryptionIv);

            // Integer division: 90000 ms gives 1, and 30000 ms gives 0, which the next line raises
            // to 1 minute.
            int interval = app.Settings.UserSettings["ServerRefreshIntervalSetting"].GetValue<int>(60000) / 60000;

            if (interval <= 0) interval = 1;

            intervalTextBox.Text = interval.ToString();

            folderTextBox.Text = app.Settings.UserSettings["InboxFolder"].Value;

            this.app = app;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            app.Settings.UserSettings["ServerSetting"].SetValue(userNameTextBox.Text);

            int port = 0;
            // An unparsable port is stored as 0.
            int.TryParse(portTextBox.Text, out port);
            app.Settings.UserSettings["ServerPortSetting"].SetValue(port);

            app.Settings.UserSettings["ServerSSLSetting"].SetValue(useSslCheckBox.IsChecked.Value);

            app.Settings.UserSettings["ServerUserSetting"].SetValue(serverTextBox.Text);

            app.Settings.UserSettings["ServerPasswordSetting"].SetValue(Helper.Encrypt(passwordBox.Password, MailCheckerApplication.EncryptionPassword, MailCheckerApplication.EncryptionIv));

            int interval = 1;

            // A failed parse sets interval to 0, discarding the initial 1, and the clamp below
            // turns that into 1 minute.
            int.TryParse(intervalTextBox.Text, out interval);

            if (interval <= 0) interval = 1;

            // For example, 5 minutes becomes 300000 ms, the unit the constructor divides by.
            interval = interval * 60000;

            app.Settings.UserSettings["ServerRefreshIntervalSetting"].SetValue(interval);

            app.Settings.UserSettings["InboxFolder"].SetValue(folderTextBox.Text);

            // Settings are applied before the change message is sent and the app closes.
            app.ApplySettings();

            app.SendMessage("applicationsettingschanged", null, app.ApplicationID, null, true, null);

            app.Close();
        }

        private void cbUseSSL_Checked(object sender, RoutedEventArgs e)
        {
            // Replaces any typed port, so toggling SSL discards a custom value.
            portTextBox.Text = "995";
        } 
        
        private void cbUseSSL_Unchecked(object sender, RoutedEventArgs e) {
            portTextBox.Text = "110";
        } 
    }
}

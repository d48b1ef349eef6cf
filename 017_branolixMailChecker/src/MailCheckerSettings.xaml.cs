using branolix.m.Common;
using branolix.m.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace branolix.MailChecker
{
    public partial class MailCheckerSettings : UserControl
    {
        MailCheckerApplication app;

        public MailCheckerSettings(MailCheckerApplication app)
        {
            InitializeComponent();
            userNameTextBox.Text = app.Settings.UserSettings["Host"].Value;
            portTextBox.Text = app.Settings.UserSettings["Port"].Value;
            // Setting IsChecked to true raises Checked, which replaces the port loaded just above
            // with 993.
            useSslCheckBox.IsChecked = app.Settings.UserSettings["Ssl"].GetValue<bool>(true);

            serverTextBox.Text = app.Settings.UserSettings["UserUrl"].Value;
            passwordBox.Password = Helper.Decrypt(app.Settings.UserSettings["Password"].GetValue<string>(string.Empty), MailCheckerApplication.EncryptionPassword, MailCheckerApplication.EncryptionIv);

            // The interval is stored in milliseconds and shown in whole minutes, so 300000 shows
            // as 5 and anything under 60000 rounds to 0 before the clamp below.
            int r = app.Settings.UserSettings["RefreshInterval"].GetValue<int>(60000) / 60000;

            if (r <= 0) r = 1;

            intervalTextBox.Text = r.ToString();

            folderTextBox.Text = app.Settings.UserSettings["InboxFolder"].Value;

            this.app = app;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            app.Settings.UserSettings["Host"].SetValue(userNameTextBox.Text);

            int p = 0;
            // Unparsable port text is saved as 0.
            int.TryParse(portTextBox.Text, out p);
            app.Settings.UserSettings["Port"].SetValue(p);

            app.Settings.UserSettings["Ssl"].SetValue(useSslCheckBox.IsChecked.Value);

            app.Settings.UserSettings["UserUrl"].SetValue(serverTextBox.Text);

            app.Settings.UserSettings["Password"].SetValue(Helper.Encrypt(passwordBox.Password, MailCheckerApplication.EncryptionPassword, MailCheckerApplication.EncryptionIv));

            int r = 1;

            // A failed parse sets r to 0, discarding the initial 1, and the clamp below turns that
            // into 1 minute.
            int.TryParse(intervalTextBox.Text, out r);

            if (r <= 0) r = 1;

            // For example, 5 minutes is stored as 300000.
            r = r * 60000;

            app.Settings.UserSettings["RefreshInterval"].SetValue(r);

            app.Settings.UserSettings["InboxFolder"].SetValue(folderTextBox.Text);

            app.ApplySettings();

            app.SendMessage("applicationsettingschanged", null, app.ApplicationID, null, true, null);

            app.Close();
        }

        private void cbUseSSL_Checked(object sender, RoutedEventArgs e)
        {
            portTextBox.Text = "993";
        } 
        
        private void cbUseSSL_Unchecked(object sender, RoutedEventArgs e) {
            portTextBox.Text = "143";
        } 
    }
}

using System.Windows;
using System.Windows.Input;


namespace App.InputDialogs {
    public partial class InputDialog : System.Windows.Window {
        private bool confirmed;

        public InputDialog() {
            this.InitializeComponent();
            this.confirmed = false;
            Stylus.SetIsPressAndHoldEnabled(this, false);
            Stylus.SetIsTapFeedbackEnabled(this, false);
            Stylus.SetIsTouchFeedbackEnabled(this, false);
        }

        public static bool PromptForText(string title, string prompt, ref string text) {
            InputDialog dialog = new InputDialog();
            dialog.Title = title;
            dialog.PromptText.Text = prompt;
            dialog.InputBox.Text = text;
            bool? result = dialog.ShowDialog();
            if (dialog.confirmed) {
                text = dialog.InputBox.Text;
            }
            return dialog.confirmed;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            if (this.InputBox.Text != string.Empty) {
                this.confirmed = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.confirmed = false;
            this.Close();
        }
    }
}

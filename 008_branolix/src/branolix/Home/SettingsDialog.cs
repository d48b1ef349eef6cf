/*
 * A settings panel that reports how the user closed it by raising DialogResult with Cancel or
 * Apply, leaving the subscriber to act on the choice. Each button handler builds a fresh
 * DialogEventArgs and passes the panel itself as sender.
 */
namespace branolix.Home
{
    using branolix.m.Sdk;
    using static branolix.m.Sdk.Widget;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SettingsDialog : UserControl
    {
        /// <summary>
        /// Set once in the constructor and kept for the panel's lifetime.
        /// </summary>
        private HomeUserControl homeUserControl;

        public event DialogEventHandler DialogResult;

        public SettingsDialog(HomeUserControl homeUserControl)
        {
            // Loads the XAML-defined content before the field is assigned.
            this.InitializeComponent();
            this.homeUserControl = homeUserControl;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Skips raising when nobody has subscribed, which would otherwise throw
            // NullReferenceException, so the click then does nothing.
            if (this.DialogResult != null)
            {
                SettingsDialog dialog = this;
                DialogEventArgs args = new DialogEventArgs {
                    DialogResult = SettingsDialogResultEnum.Cancel
                };
                this.DialogResult(dialog, args);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.DialogResult != null)
            {
                SettingsDialog dialog = this;
                DialogEventArgs args = new DialogEventArgs {
                    DialogResult = SettingsDialogResultEnum.Apply
                };
                this.DialogResult(dialog, args);
            }
        }

        public class DialogEventArgs : EventArgs
        {
            private SettingsDialogResultEnum dialogResult;

            public DialogEventArgs()
            {
            }

            /// <summary>
            /// Subscribers read this to tell a cancel from an apply.
            /// </summary>
            public SettingsDialogResultEnum DialogResult
            {
                get
                {
                    return this.dialogResult;
                }
                set
                {
                    this.dialogResult = value;
                }
            }
        }

        public delegate void DialogEventHandler(object sender, DialogEventArgs e);
    }
}

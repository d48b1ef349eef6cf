/*
 * Handles the URL box of the widget's control. Pressing Return passes the typed text to the owning
 * widget's StartProcess, clears the box on success and shows the exception message in a message
 * box on failure.
 */
using Exporter;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace branolix.Widget.WindowsRun
{
    public partial class UserControl1 : UserControl
    {
        private Widget Widget;

        public UserControl1(Widget widget)
        {
            InitializeComponent();
            this.Widget = widget;
        }

        private void textBoxURL_KeyUp(object sender, KeyEventArgs e)
        {
            Exception inner = null;
            try
            {
                if (e.Key == Key.Return)
                {
                    // The box is cleared only when StartProcess returns normally. A failure is
                    // kept in inner so the outer handler can include it in a report, but the
                    // failure itself is not rethrown.
                    try
                    {
                        Widget.StartProcess(UrlTextBox.Text, "", "", true, true);
                        UrlTextBox.Text = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        inner = ex;
                        MessageBoxResult result = MessageBox.Show(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Error(ex, this, sender, e, inner);
                throw;
            }
        }
    }
}

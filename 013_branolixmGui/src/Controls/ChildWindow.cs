using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Result = branolix.m.Gui.Controls.DialogResult;

namespace branolix.m.Gui.Controls
{
    /// <summary>
    /// A modal dialog around the content an app or widget hands in, with a row of buttons chosen
    /// by DialogButtons. The content is the window's own logical child, so a later dialog can take
    /// it over. Its template (Themes/Generic.xaml) holds the button row PART_Buttons.
    /// </summary>
    public class ChildWindow : Window
    {
        private readonly List<Button> buttons = new List<Button>();
        private Result result = Result.Cancel;

        static ChildWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChildWindow), new FrameworkPropertyMetadata(typeof(ChildWindow)));
        }

        public ChildWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
                Owner = Application.Current.MainWindow;
        }

        public new DialogResult ShowDialog()
        {
            return ShowDialog(DialogButtons.None);
        }

        public DialogResult ShowDialog(DialogButtons dialogButtons)
        {
            return ShowDialog(dialogButtons, null);
        }

        /// <summary>
        /// Shows the dialog modally and returns the button that closed it. A non-empty
        /// customButton adds a button with that text, which gives DialogResult.Custom.
        /// </summary>
        public DialogResult ShowDialog(DialogButtons dialogButtons, string customButton)
        {
            if (dialogButtons == DialogButtons.None)
                dialogButtons = DialogButtons.OkCancel;
            if (!string.IsNullOrEmpty(customButton))
                AddButton(customButton, Result.Custom);
            if ((dialogButtons & DialogButtons.OpenWidgetStore) != 0)
                AddButton("Widget Store", Result.OpenWidgetStore);
            if ((dialogButtons & DialogButtons.Add) != 0)
                AddButton("Add", Result.Add);
            if ((dialogButtons & DialogButtons.Ok) != 0)
                AddButton("OK", Result.Ok);
            if ((dialogButtons & DialogButtons.Cancel) != 0)
                AddButton("Cancel", Result.Cancel);

            base.ShowDialog();
            return result;
        }

        public new DialogResult Show()
        {
            return ShowDialog();
        }

        public DialogResult Show(DialogButtons dialogButtons)
        {
            return ShowDialog(dialogButtons);
        }

        public DialogResult Show(DialogButtons dialogButtons, string customButton)
        {
            return ShowDialog(dialogButtons, customButton);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var panel = GetTemplateChild("PART_Buttons") as Panel;
            if (panel != null)
                foreach (Button button in buttons)
                    panel.Children.Add(button);
        }

        private void AddButton(string text, Result buttonResult)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(4) };
            button.Click += (s, e) =>
            {
                result = buttonResult;
                Close();
            };
            buttons.Add(button);
        }
    }
}

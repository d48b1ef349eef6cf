using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using branolix.Common.Gui.Properties;

namespace branolix.Common.Gui
{
    /// <summary>
    /// A task dialog drawn with WinForms: a title, a main instruction, a content text and one
    /// button per command, with an optional Cancel button.
    /// </summary>
    public class TaskDialog : Office2007Form
    {
        private int result = -1;

        private TaskDialog(string title, string mainInstruction, string content, string[] commands, bool showCancelButton)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
            Size textSize = new Size(400, 0);
            panel.Controls.Add(new LabelX { Text = mainInstruction, AutoSize = true, MaximumSize = textSize, ForeColor = Color.DarkBlue, Font = new Font(Font.FontFamily, Font.Size * 1.5f) });
            panel.Controls.Add(new LabelX { Text = content, AutoSize = true, MaximumSize = textSize, Margin = new Padding(3, 8, 3, 12) });
            for (int i = 0; i < commands.Length; i++)
            {
                int index = i;
                ButtonX command = new ButtonX { Text = commands[i], AutoSize = true, MinimumSize = new Size(textSize.Width, 32), TextAlign = ContentAlignment.MiddleLeft };
                command.Click += delegate { result = index; Close(); };
                panel.Controls.Add(command);
            }
            if (showCancelButton)
            {
                ButtonX cancel = new ButtonX { Text = Resources.strCancel, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };
                CancelButton = cancel;
                panel.Controls.Add(cancel);
            }
            Controls.Add(panel);
        }

        /// <summary>
        /// Asks for the emulated dialog instead of the system's. Only the emulated one exists in
        /// this library, so it is always shown.
        /// </summary>
        public static bool ForceEmulationMode { get; set; }

        /// <summary>
        /// Shows the dialog with one button per command (commands separated by '|') and returns the
        /// index of the chosen command, or -1 when the dialog was cancelled or closed.
        /// </summary>
        public static int ShowCommandBox(IWin32Window owner, string title, string mainInstruction, string content, string commandButtons, bool showCancelButton)
        {
            using (TaskDialog dialog = new TaskDialog(title, mainInstruction, content, commandButtons.Split('|'), showCancelButton))
            {
                dialog.ShowDialog(owner);
                return dialog.result;
            }
        }
    }
}

using System.Windows;

namespace App
{
    /// <summary>
    /// The shell's message boxes, under its title.
    /// </summary>
    internal static class ApplicationMessageBox
    {
        public static MessageBoxResult ShowStatusMessage(string message)
        {
            return MessageBox.Show(message, Strings.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

namespace branolix.m.Gui
{
    /// <summary>
    /// How WindowService places a window: framed, maximized, filling the work area, maximized
    /// with the taskbar hidden, or below the desktop icons.
    /// </summary>
    public enum WindowType
    {
        Normal,
        Fullscreen,
        Fullarea,
        Kiosk,
        Desktop
    }

    /// <summary>
    /// An app bar window docked at a screen edge; WindowService keeps a reference to one only.
    /// </summary>
    public class AppBarWindow : System.Windows.Window
    {
    }

    /// <summary>
    /// Window colours and styles of the wallpaper window.
    /// </summary>
    internal static class Utilities
    {
        public enum ExWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080
        }

        /// <summary>
        /// The desktop background colour that Windows shows without a wallpaper.
        /// </summary>
        public static System.Drawing.Color SystemBackColor
        {
            get { return System.Drawing.SystemColors.Desktop; }
        }
    }
}

extern alias frontface;

using System;
using frontface::branolix.FrontFace.Default;
using Xunit;

namespace branolix.Tests.FrontFace
{
    /// <summary>
    /// The shortcuts that the default UI's ACM bar presses in the current Win32 app.
    /// </summary>
    public class ACMShortcutTests
    {
        [Fact]
        public void The_bars_page_buttons_name_no_key_and_press_nothing()
        {
            foreach (string page in new[] { "showMenu", "showApps", "showShortcuts" })
                new ACMShortcut { Key = page }.ExecuteShortcut(IntPtr.Zero);
        }
    }
}

using System.Globalization;
using System.Threading;

namespace branolix.Localization.Wpf
{
    /// <summary>
    /// The culture the user interface is shown in: the UI thread's UI culture.
    /// </summary>
    public static class CultureManager
    {
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }
    }
}

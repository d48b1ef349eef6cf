/*
 * Decides whether the uninstall button for a bound package XML element is shown. Native and HTML
 * packages are looked up by application id in Application.AppRepository, and Mix packages in
 * Application.WidgetRepository. The button is visible only when the package is found and is not
 * flagged as a system app or system widget. Every other case collapses it, including a null
 * repository, an unknown type, or a value that is not an XmlElement.
 */
namespace branolix.Market
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Xml;
    using branolix.m.Sdk;

    /// <summary>
    /// Shows an uninstall button that is under certain circumstances hidden.
    /// </summary>
    public class UninstallButtonVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is XmlElement)
                {
                    XmlElement packageElement = value as XmlElement;
                    // The applicationId, packageVersion and iconList child nodes and the value
                    // attribute must all exist, or the null dereference throws and the exception
                    // is rethrown.
                    string applicationId = packageElement.SelectSingleNode("applicationId").InnerText;
                    string version = packageElement.SelectSingleNode("packageVersion").InnerText;
                    string imageUrl = packageElement.SelectSingleNode("iconList").InnerText;
                    string packageType = packageElement.Attributes.GetNamedItem("value").Value;

                    if (packageType == "Native" || packageType == "HTML")
                    {
                        if (Application.AppRepository != null)
                        {
                            // The installed version is not compared here, so any found entry can
                            // show the button.
                            AppInfo app = Application.AppRepository.FindAppByApplicationID(applicationId);
                            if (app == null)
                            {
                                return Visibility.Collapsed;
                            }
                            // A found app flagged SystemApp is treated the same as a missing one.
                            if (app.SystemApp)
                            {
                                return Visibility.Collapsed;
                            }
                            return Visibility.Visible;
                        }
                    }
                    else if (packageType == "Mix")
                    {
                        if (Application.WidgetRepository != null)
                        {
                            WidgetInfo widget = Application.WidgetRepository.FindWidgetByApplicationID(applicationId);
                            if (widget == null)
                            {
                                return Visibility.Collapsed;
                            }
                            // The widget branch applies the same rule using the SystemWidget flag.
                            if (widget.SystemWidget)
                            {
                                return Visibility.Collapsed;
                            }
                            return Visibility.Visible;
                        }
                    }
                }
                // Collapsed is the default for every case that does not return Visible above.
                return Visibility.Collapsed;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ConvertBacks the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <exception cref="T:System.Exception">The method or operation is not implemented.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the forward direction is supported, so a two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}

/*
 * Turns a bound package XML element into the text for its install button by checking it against
 * what is installed. Native and HTML packages are looked up by application id in
 * Application.AppRepository, and Mix packages in Application.WidgetRepository. A package that is
 * not installed gets the free-install or buy label depending on its price, a different installed
 * version gets the update label, and a matching version gets an installed label. A null value
 * gives an empty string, and every other case falls back to the free-install label, with all
 * labels read from the assembly's resource strings.
 */
namespace branolix.Market
{
    using System;
    using System.Globalization;
    using System.Resources;
    using System.Text;
    using System.Windows.Data;
    using System.Xml;
    using branolix.m.Sdk;

    /// <summary>
    /// This control/converter shows an enabled or disabled install button based on the displayed package & installed packages.
    /// </summary>
    public class InstallButtonConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value returns an empty label before the resource manager is created.
                if (value == null)
                {
                    return string.Empty;
                }
                ResourceManager resourceManager = new ResourceManager("Branolix.Market.Properties.Resources", this.GetType().Assembly);

                // A value that is not an XmlElement skips every check and falls through to the
                // free-install label at the end.
                if (value is XmlElement)
                {
                    XmlElement packageElement = value as XmlElement;
                    // The applicationId, packageVersion and price child nodes and the element's
                    // value attribute must all exist, or dereferencing the missing node throws and
                    // the catch block rethrows it to the binding.
                    string applicationId = packageElement.SelectSingleNode("applicationId").InnerText;
                    string packageVersion = packageElement.SelectSingleNode("packageVersion").InnerText;
                    string price = packageElement.SelectSingleNode("price").InnerText;
                    // The package type comes from the value attribute on the bound element itself,
                    // not from a child node.
                    string packageType = packageElement.Attributes.GetNamedItem("value").Value;

                    //check if it's an installed app/widget
                    if (packageType == "Native" || packageType == "HTML")
                    {
                        if (Application.AppRepository != null)
                        {
                            AppInfo app = Application.AppRepository.FindAppByApplicationID(applicationId);
                            if (app == null)
                            {
                                // Price is compared as text, so only the exact string "0" counts
                                // as free; for example, "0.00" leads to the buy label.
                                if (price == "0")
                                {
                                    return resourceManager.GetString("LBL_Common_InstallFree");
                                }
                                else
                                {
                                    return resourceManager.GetString("LBL_Common_Buy");
                                }
                            }
                            else if (app.Version != packageVersion)
                            {
                                // Versions are compared as plain strings, so any difference shows
                                // the update label whichever side is newer; for example, installed
                                // "1.2" against offered "1.10" is an update.
                                return resourceManager.GetString("LBL_Common_Update");
                            }
                            else
                            {
                                return resourceManager.GetString("LBL_Common_Installed");
                            }
                        }
                    }
                    else if (packageType == "Mix")
                    {
                        // Mix packages follow the same steps as apps, but against the widget
                        // repository.
                        if (Application.WidgetRepository != null)
                        {
                            WidgetInfo widget = Application.WidgetRepository.FindWidgetByApplicationID(applicationId);
                            if (widget == null)
                            {
                                if (price == "0")
                                {
                                    return resourceManager.GetString("LBL_Common_InstallFree");
                                }
                                else
                                {
                                    return resourceManager.GetString("LBL_Common_Buy");
                                }
                            }
                            else if (widget.Version != packageVersion)
                            {
                                return resourceManager.GetString("LBL_Common_Update");
                            }
                            else
                            {
                                // A widget with a matching version gets the installed-uninstall
                                // label, where a matching app gets the plain installed label.
                                return resourceManager.GetString("LBL_Common_InstalledUninstall");
                            }
                        }
                    }
                }
                // Reached when the repository for the type is null, when the type is not Native,
                // HTML or Mix, or when the value is not an XmlElement.
                return resourceManager.GetString("LBL_Common_InstallFree");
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the forward direction is supported, so a binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}

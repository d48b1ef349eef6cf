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
    /// Coverts the price information that is provided by the webservice to a formatted string.
    /// If the app/widget is already installed and the currently shown package is a different one then shown.
    /// </summary>
    public class CurrencyConverter : IValueConverter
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
                // The bound value is parsed as XML text inside an element. applicationId,
                // packageType with a value attribute, and packageVersion must all be present, or
                // the reads below throw.
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, DTDs or entities referenced in the text are not fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml("<element>" + value + "</element>");

                XmlNode priceNode = xmlDocument.SelectSingleNode("//price");
                string applicationId = xmlDocument.SelectSingleNode("//applicationId").InnerText;
                string packageType = xmlDocument.SelectSingleNode("//packageType").Attributes.GetNamedItem("value").Value;
                string packageVersion = xmlDocument.SelectSingleNode("//packageVersion").InnerText;
                ResourceManager resourceManager = new ResourceManager("Branolix.Market.Properties.Resources", this.GetType().Assembly);

                //check if package is installed and is a different version  
                if (packageType == "Native" || packageType == "HTML")
                {
                    // The installed state is checked before the price, so an installed package
                    // shows Installed or the update label instead of a price. With no repository,
                    // the price is shown.
                    if (Application.AppRepository != null)
                    {
                        AppInfo app = Application.AppRepository.FindAppByApplicationID(applicationId);
                        if (app != null)
                        {
                            // Any string difference counts as an update, including an older
                            // catalog version; "1.10" and "1.1" differ.
                            if (app.Version != packageVersion)
                            {
                                return resourceManager.GetString("LBL_Common_UpdatePrice");
                            }
                            else
                            {
                                return resourceManager.GetString("LBL_Common_Installed");
                            }
                        }
                    }
                }
                else if (packageType == "Mix")
                {
                    if (Application.WidgetRepository != null)
                    {
                        WidgetInfo widget = Application.WidgetRepository.FindWidgetByApplicationID(applicationId);
                        if (widget != null)
                        {
                            if (widget.Version != packageVersion)
                            {
                                return resourceManager.GetString("LBL_Common_UpdatePrice");
                            }
                            else
                            {
                                return resourceManager.GetString("LBL_Common_Installed");
                            }
                        }
                    }
                }

                //check if it's a for free package
                if (priceNode != null)
                {
                    // Only the exact text 0 is free; "0.00" is formatted as a price.
                    if (priceNode.InnerText == "0")
                    {
                        return resourceManager.GetString("LBL_Common_PriceFree");
                    }
                    else
                    {
                        XmlNode attribute = priceNode.Attributes.GetNamedItem("currencySymbol");
                        // Euro is the default for a missing attribute and for any code other than
                        // EUR or USD.
                        string symbol = "€";
                        if (attribute != null)
                        {
                            switch (attribute.Value)
                            {
                                case "EUR":
                                    symbol = "€";
                                    break;
                                case "USD":
                                    symbol = "$";
                                    break;
                            }
                        }
                        // For example, 4.99 with USD gives "4.99  $", with two spaces before the
                        // symbol.
                        return priceNode.InnerText + "  " + symbol;
                    }
                }

                // Without a price node, the raw bound value is returned unchanged.
                return value;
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
            throw new NotImplementedException();
        }
    }
}

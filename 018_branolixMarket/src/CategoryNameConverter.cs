namespace branolix.Market
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Converts the categoryname to the current selected user language.
    /// </summary>
    public class CategoryNameConverter : IValueConverter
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
                // Same selection rule as DescriptionLanguageConverter, but the value is XML text
                // and text elements are taken from any depth.
                string userlanguage = culture.TwoLetterISOLanguageName;
                string returnValue = string.Empty;

                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, nothing referenced in the text is fetched while parsing.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml("<element>" + value + "</element>");

                //get all available languages for category name
                XmlNodeList categoryList = xmlDocument.SelectNodes("//text");

                //try to find the current culture element and parse its content
                foreach (XmlNode node in categoryList)
                {
                    // A text whose language equals the two-letter culture code, e.g. "fr", ends
                    // the search. Otherwise the last unlabelled text seen is used.
                    if (node.Attributes.GetNamedItem("language") != null)
                    {
                        if (node.Attributes.GetNamedItem("language").Value == userlanguage)
                        {
                            returnValue = node.InnerText;
                            break;
                        }
                    }
                    else if (node.Attributes.GetNamedItem("language") == null)
                    {
                        returnValue = node.InnerText;
                    }
                }
                // Empty when nothing matches and no text is unlabelled.
                return returnValue;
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

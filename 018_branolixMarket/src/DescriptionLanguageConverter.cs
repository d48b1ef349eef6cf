namespace branolix.Market
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Xml;

    /// <summary>
    /// Converts the channel description to the current selected user language.
    /// </summary>
    public class DescriptionLanguageConverter : IValueConverter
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
            // Picks the description text whose language attribute equals the culture's two-letter
            // code, e.g. "de" for de-AT. A text without a language attribute serves as the
            // fallback.
            try
            {
                string userLanguage = culture.TwoLetterISOLanguageName;
                string returnValue = string.Empty;

                if (value is XmlElement)
                {
                    // The element needs a description child. Without one, SelectSingleNode returns
                    // null and the next read throws.
                    XmlElement channelElement = value as XmlElement;

                    //get all available languages for channel description
                    XmlNodeList descriptionList = channelElement.SelectSingleNode("description").SelectNodes("text");

                    //try to find the current culture element and parse its content
                    foreach (XmlNode node in descriptionList)
                    {
                        // A match ends the search, so a later unlabelled text never replaces it.
                        // If several unlabelled texts come before any match, the last one wins.
                        if (node.Attributes.GetNamedItem("language") != null)
                        {
                            if (node.Attributes.GetNamedItem("language").Value == userLanguage)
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
                }
                // Empty when the value is not an XmlElement, or when no text matches and none is
                // unlabelled.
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

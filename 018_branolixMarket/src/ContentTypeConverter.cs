namespace branolix.Market
{
    using System;
    using System.Globalization;
    using System.Resources;
    using System.Text;
    using System.Windows.Data;

    /// <summary>
    /// Converts the content type of a package to a display text.
    /// </summary>
    public class ContentTypeConverter : IValueConverter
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
                string contentType = value as string;
                // GetString returns null for a key that is missing from the resources.
                ResourceManager resourceManager = new ResourceManager("Branolix.Market.Properties.Resources", this.GetType().Assembly);

                // Only MixDesktop is looked up in the resources. The other known types are shown
                // as their literal names.
                switch (contentType)
                {
                    case "Native":
                        return "Native";
                    case "HTML":
                        return "HTML";
                    case "Mix":
                        return "Mix";
                    case "MixDesktop":
                        return resourceManager.GetString("LBL_Common_Content_MixDesktop");
                    // A null, non-string or unknown value is shown as Native.
                    default:
                        return "Native";
                }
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

namespace branolix.Market
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Shows an element only when the bound value is set.
    /// </summary>
    public class VisibilityConverter : IValueConverter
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
                // Only null collapses. An empty string, zero or false still count as set and give
                // Visible.
                if (value == null)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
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
            try
            {
                // One-way only; a two-way binding to this converter throws on write-back.
                throw new NotImplementedException();
            }
            catch
            {
                throw;
            }
        }
    }
}

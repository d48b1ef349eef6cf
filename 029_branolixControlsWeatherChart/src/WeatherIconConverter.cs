/*
 * Multi-value binding converter that turns a weather condition name into an image resource found
 * from a given element.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace branolix.Controls.WeatherChart
{
    public class WeatherIconConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the element whose resources are searched and values[1] the condition
        /// string; a first value that is not an element, or an exception during lookup, gives null,
        /// and TryFindResource returns null when nothing matches.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is FrameworkElement)
            {
                FrameworkElement fe = values[0] as FrameworkElement;
                try
                {
                    return fe.TryFindResource(WeatherChartControl.GetConditionImageResourceName(values[1] as string));
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// The converter is one-way only; converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

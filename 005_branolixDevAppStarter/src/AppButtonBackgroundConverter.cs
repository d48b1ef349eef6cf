/*
 * Picks a background brush for a menu button from the type of the bound item. MenuBack entries get
 * one fixed color, MenuFolder entries another, and every other value a third. Each call parses the
 * color string and returns a new SolidColorBrush, and the binding works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace branolix.Dev.AppStarter
{
    public class AppButtonBackgroundConverter : IValueConverter
    {
        public AppButtonBackgroundConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = new Color();

            try
            {
                // MenuBack is tested before MenuFolder. Any other value, null included, falls
                // through to the last color.
                if (value is MenuBack)
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c0ffee"));
                }
                else if (value is MenuFolder)
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c0cafe"));
                }
                else
                {
                    color = (Color)ColorConverter.ConvertFromString("#cabbaaaa");
                    return new SolidColorBrush(color);
                } 
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Brushes are never turned back into items, so a two-way binding through this
            // converter throws.
            throw new NotSupportedException();
        }
    }
}

/*
 * Shows a remove button in favorites edit mode for any value that some category in
 * AppStarter.CategorizedApps already contains.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace branolix.Dev.AppStarter
{
    public class RemoveButtonVisbilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (UserControl1.EditFavoritesMode)
            {
                // Returns at the first category that holds the value; if none does, or outside
                // edit mode, the result is Collapsed.
                foreach (AppStarter.CategoryData categoryData in AppStarter.CategorizedApps)
                {
                    if (categoryData.Apps.Contains(value))
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// The binding is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

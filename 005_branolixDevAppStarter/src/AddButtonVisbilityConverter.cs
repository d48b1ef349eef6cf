/*
 * Decides whether an add button is visible for a bound item. It is shown only in favorites edit
 * mode, and only for an AppInfo or MenuLink that no category in AppStarter.CategorizedApps already
 * contains.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using branolix.m.Sdk;

namespace branolix.Dev.AppStarter
{
    public class AddButtonVisbilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (UserControl1.EditFavoritesMode)
            {
                if (value is AppInfo || value is MenuLink)
                {
                    bool alreadyExists = false;
                    // Every category is checked, and a single match is enough to hide the button.
                    foreach (AppStarter.CategoryData categoryData in AppStarter.CategorizedApps)
                    {
                        if (categoryData.Apps.Contains(value))
                        {
                            alreadyExists = true;
                            break;
                        }
                    }
                    if (!alreadyExists)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            // Collapsed covers normal mode, any other item type, and items already listed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// The binding is one-way, so writing a value back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * TextConverter passes values to the view unchanged and, on the way back, turns backslashes,
 * double quotes and control characters in strings into backslash escape sequences.
 * MyDataTemplateSelector picks a named template resource by item type: strings get one template
 * and every other item gets the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace branolix.Widget.Weather
{
    public class TextConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter,
                            System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(Object value, Type targetType, Object parameter,
                            System.Globalization.CultureInfo culture)
        {
            // The backslash is replaced first so the backslashes added by the later replacements
            // are not doubled again; for example, a quote becomes backslash-quote, and a newline
            // becomes backslash followed by n.
            if (value is string stringValue)
                return stringValue.Replace(@"\", @"\\")
                            .Replace(@"""", @"\""")
                            .Replace("\n", @"\n")
                            .Replace("\r", @"\r")
                            .Replace("\t", @"\t")
                            .Replace("\v", @"\v")
                            .Replace("\f", @"\f")
                            .Replace("\b", @"\b");

            return value;
        }
    }


    public class MyDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Resources are looked up from the container, so the template keys must be reachable
            // from that element; a container that is not a FrameworkElement yields null.
            if (container is FrameworkElement element)
            {
                if (item is string)
                    return element.FindResource("LabelTemplate") as DataTemplate;

                return element.FindResource("DataTemplate") as DataTemplate;
            }
            return null;

        }
    }
}

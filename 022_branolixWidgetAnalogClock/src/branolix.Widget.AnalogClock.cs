/*
 * Converters that a WPF binding calls to turn a DateTime into rotation angles in degrees for a
 * clock's second, minute and hour hands, or into a weekday name. Each Convert unboxes the incoming
 * value and reads only the time fields it needs, and each ConvertBack returns null.
 */
namespace branolix.Widget.AnalogClock {
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;
    
    
    [ValueConversion(typeof(DateTime), typeof(double))]
    public class SecondsConverter : IValueConverter {
        public SecondsConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The unboxing cast throws unless the bound value is a boxed DateTime.
            DateTime t = ((DateTime)(value));
            // Each second is 6 degrees of a full turn, so 45 seconds gives 270.0.
            return (double)(t.Second * 6);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
    
    [ValueConversion(typeof(DateTime), typeof(double))]
    public class MinutesConverter : IValueConverter {
        public MinutesConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            DateTime t = ((DateTime)(value));
            // As with seconds, 6 degrees per minute: minute 15 gives 90.0.
            return (double)(t.Minute * 6);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
    
    [ValueConversion(typeof(DateTime), typeof(double))]
    public class HoursConverter : IValueConverter {
        public HoursConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            DateTime t = ((DateTime)(value));
            // Hour runs 0 to 23, and integer division drops odd minutes, so 14:45 gives 420 + 22 =
            // 442, one full turn past 82 degrees.
            return (double)((t.Hour * 30) + (t.Minute / 2));
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
    
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class WeekdayConverter : IValueConverter {
        public WeekdayConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            DateTime t = ((DateTime)(value));
            // Returns the enum name, such as "Monday", regardless of the culture argument.
            return t.DayOfWeek.ToString();
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}

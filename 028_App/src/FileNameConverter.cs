/*
 * Binding converter that shortens a path string to its final file name and passes null through;
 * converting back always yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace App {
	public class FileNameConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value != null) {
				// A non-string value throws InvalidCastException at this cast.
				return Path.GetFileName((string)value);
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return null;
		}
	}
}

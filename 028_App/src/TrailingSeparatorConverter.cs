using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace App {
	/// <summary>
	/// Appends a directory separator to a path that does not end with one.
	/// </summary>
	public class TrailingSeparatorConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string path;
			char separator;

			// Null passes through unchanged; a non-string value throws on the cast.
			if (value != null) {
				path = (string)value;
				separator = Path.DirectorySeparatorChar;

				// Already terminated paths stay unchanged, e.g. C:\Pics\ stays, C:\Pics becomes
				// C:\Pics\.
				if (!path.EndsWith(separator.ToString())) {
					return (string)value + Path.DirectorySeparatorChar;
				}
				return value;
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return null;
		}
	}
}

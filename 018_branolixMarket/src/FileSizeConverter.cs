/*
 * Formats a byte count held in a string as a human-readable size for WPF bindings, using the
 * Windows shell StrFormatByteSize function through P/Invoke. Convert parses the bound value and
 * hands it to the managed overload, which fills a StringBuilder buffer and returns its text. Every
 * failure is reported with its inputs to ExceptionReporter and then rethrown.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Runtime.InteropServices;
using Support;
namespace branolix.Market
{
	public class FileSizeConverter : IValueConverter
	{
		[DllImport("Shlwapi.dll", EntryPoint = "StrFormatByteSize", CharSet = CharSet.Auto)]
		public static extern long StrFormatByteSize(long fileSize, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int bufferSize);
		public static string StrFormatByteSize(long filesize)
		{
			StringBuilder sb = null;
			try
			{
				sb = new StringBuilder(11);
				var result = StrFormatByteSize(filesize, sb, sb.Capacity);
				return sb.ToString();
			}
			catch (Exception ex)
			{
				ExceptionReporter.Report(ex, filesize, sb);
				throw;
			}
		}
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// A non-string value becomes null here, so long.Parse throws and the error is
				// reported instead of formatted.
				return StrFormatByteSize(long.Parse(value as string));
			}
			catch (Exception ex)
			{
				ExceptionReporter.Report(ex, this, value, targetType, parameter, culture);
				throw;
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				throw new NotImplementedException();
			}
			catch (Exception ex)
			{
				ExceptionReporter.Report(ex, this, value, targetType, parameter, culture);
				throw;
			}
		}
	}
}

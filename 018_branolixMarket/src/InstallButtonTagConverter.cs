/*
 * Picks an install-button tag for an XML catalogue entry by checking the entry against the local
 * app or widget repository. The entry's id, version and type nodes and its install-type attribute
 * are read, and the install type picks the repository. The tag then depends on whether the id is
 * missing locally, held at another version, or held at the same version. Null input yields an
 * empty string.
 */
using System;
using System.Windows.Data;
using System.Xml;
using branolix.m.Sdk;
using Support;
namespace branolix.Market
{
	public class InstallButtonTagConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			XmlElement xElement = null;
			string id = null, version = null, type = null, installType = null;
			AppInfo appInfo = null;
			WidgetInfo widgetInfo = null;
			try
			{
				if (value == null)
				{
					return string.Empty;
				}
				if (value is XmlElement)
				{
					xElement = value as XmlElement;
					// A missing node or attribute makes these reads throw, which the catch below
					// reports and rethrows.
					id = xElement.SelectSingleNode(StringDecoder.Decode(501)).InnerText;
					version = xElement.SelectSingleNode(StringDecoder.Decode(34)).InnerText;
					type = xElement.SelectSingleNode(StringDecoder.Decode(2022)).InnerText;
					installType = xElement.Attributes.GetNamedItem(StringDecoder.Decode(506)).Value;
					if (installType == StringDecoder.Decode(457) || installType == StringDecoder.Decode(464))
					{
						// A null repository skips the lookup and falls through to the default tag
						// at the end.
						if (Application.AppRepository != null)
						{
							appInfo = Application.AppRepository.FindAppByApplicationID(id);
							if (appInfo == null)
							{
								if (type == StringDecoder.Decode(1164))
								{
									return StringDecoder.Decode(554);
								}
								return StringDecoder.Decode(2105);
							}
							// Versions are compared as plain strings, so any difference, not just
							// a newer version, selects this tag.
							if (appInfo.Version != version)
							{
								return StringDecoder.Decode(541);
							}
							return StringDecoder.Decode(532);
						}
					}
					else if (installType == StringDecoder.Decode(477))
					{
						if (Application.WidgetRepository != null)
						{
							widgetInfo = Application.WidgetRepository.FindWidgetByApplicationID(id);
							if (widgetInfo == null)
							{
								if (type == StringDecoder.Decode(1164))
								{
									return StringDecoder.Decode(554);
								}
								return StringDecoder.Decode(2105);
							}
							if (widgetInfo.Version != version)
							{
								return StringDecoder.Decode(541);
							}
							return StringDecoder.Decode(569);
						}
					}
				}
				return StringDecoder.Decode(554);
			}
			catch (Exception ex)
			{
				// Every local is captured, so those still null show how far processing got before
				// the failure.
				var state = new object[12];
				state[0] = this;
				state[1] = value;
				state[2] = targetType;
				state[3] = parameter;
				state[4] = culture;
				state[5] = xElement;
				state[6] = id;
				state[7] = version;
				state[8] = type;
				state[9] = installType;
				state[10] = appInfo;
				state[11] = widgetInfo;
				ExceptionReporter.Report(ex, state);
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

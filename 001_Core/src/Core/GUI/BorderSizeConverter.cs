/*
 * WPF value converter for one-way bindings that widens a double size by a border width passed as
 * the converter parameter and returns the result as text.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Core.GUI
{
	public class BorderSizeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			double sizeWithoutBorders = (double)value;
			double borderWidth;
			// The parameter is parsed in the invariant culture, so 100 with "4.5" gives "104.5". A
			// null or unparsable parameter yields null.
			if (double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out borderWidth))
			{
				sizeWithoutBorders = sizeWithoutBorders + borderWidth;
				return sizeWithoutBorders.ToString(culture);
			}
			else
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new InvalidOperationException("BorderSizeConverter can only be used OneWay.");
		}
	}
}

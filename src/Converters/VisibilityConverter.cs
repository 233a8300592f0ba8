/*
 * Binding converter that maps true to Visible and false to Collapsed; converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace HackerNewsReader.Converters
{
	public class VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a boolean, null included, throws ArgumentException instead of
			// falling back to a visibility.
			if (!(value is bool))
			{
				throw new ArgumentException("Value must be a boolean", "value");
			}

			if ((bool)value)
			{
				return Visibility.Visible;
			}

			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}

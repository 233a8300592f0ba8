/*
 * Binding converter that negates a boolean in one direction only; ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace HackerNewsReader.Converters
{
    public class InvertBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-boolean input returns null rather than throwing, so the binding gets no
            // value.
            if (value != null && value is bool)
            {
                bool input = (bool)value;
                return !input;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}

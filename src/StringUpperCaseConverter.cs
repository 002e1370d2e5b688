/*
 * Binding converter that upper-cases string values for display; any other value, including null,
 * passes through unchanged, and converting back always returns an empty string.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;

namespace Rendator
{
    public class StringUpperCaseConverter : IValueConverter
    {
        public StringUpperCaseConverter()
        {
        }

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // The check requires the exact String type, and ToUpper uses the current culture
            // rather than the culture argument.
            if (value != null && value.GetType() == typeof(String))
                return ((string)value).ToUpper();

            return value;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}

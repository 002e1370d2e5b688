using System;
using System.Globalization;
using Xamarin.Forms;

namespace Rendator
{
	/// <summary>
	/// Specific Converter to Convert Caps
	/// </summary>
	public class CapsConverter : IValueConverter
	{
		/// <summary>
		/// Converts the caps.
		/// </summary>
		/// <returns>The caps.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null passes through. Any other non-string value throws on the cast.
			if (value == null)
				return value;	
			// ToUpper uses the current culture rather than the culture argument.
			return ((string)value).ToUpper ();
		}

		/// <summary>
		/// Converts the back.
		/// </summary>
		/// <returns>The back.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: converting back always gives an empty string.
			return string.Empty;
		}
	}
}

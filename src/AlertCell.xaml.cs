/*
 * Defines a Grid-based list cell whose layout comes from XAML, and a converter that negates a
 * value by parsing its text as a boolean.
 */
using System;

using Xamarin.Forms;

namespace Rendator
{
	public partial class AlertCell : Grid
	{
		public AlertCell ()
		{
			InitializeComponent ();
		}
	}

	public class NotConverter : IValueConverter
	{
		public NotConverter ()
		{
		}
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Throws if the value is null or its text is not a boolean word; true becomes false.
			return !bool.Parse (value.ToString ());
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return string.Empty;
		}
	}
}

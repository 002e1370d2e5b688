/*
 * A Picker with two bindable properties: FontStyle, defaulting to StyleType.Regular, and
 * PlaceHolderColor, defaulting to Color.Default. Each has a property wrapper whose setter returns
 * early on an equal value, and otherwise stores the value and raises a change notification under
 * the property's name.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
	public partial class TPMultiLinePicker : Picker
	{
		public TPMultiLinePicker()
		{
			InitializeComponent();
		}

		public static readonly BindableProperty FontStyleProperty =
			BindableProperty.Create(
				propertyName: "FontStyle",
				returnType: typeof(StyleType),
				declaringType: typeof(TPMultiLinePicker),
				defaultValue: StyleType.Regular);

		public StyleType FontStyle
		{
			get { return (StyleType)GetValue(FontStyleProperty); }
			set
			{
				if (FontStyle == value)
				{
					return;
				}

				SetValue(FontStyleProperty, value);
				OnPropertyChanged("FontStyle");
			}
		}
		public static readonly BindableProperty PlaceHolderColorProperty =
			BindableProperty.Create(
				propertyName: "PlaceHolderColor",
				returnType: typeof(Color),
				declaringType: typeof(TPMultiLinePicker),
				defaultValue: Color.Default);

		public Color PlaceHolderColor
		{
			get { return (Color)GetValue(PlaceHolderColorProperty); }
			set
			{
				// Object.Equals compares the boxed Color values, so assigning an equal color
				// stores nothing and sends no notification.
				if (Object.Equals(PlaceHolderColor, value))
				{
					return;
				}

				SetValue(PlaceHolderColorProperty, value);
				OnPropertyChanged("PlaceHolderColor");
			}
		}
	}
}

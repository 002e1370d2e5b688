/*
 * Entry control with dark-grey text and a lighter grey placeholder. It adds two bindable
 * properties: ShouldAddPadding, defaulting to true, and FontStyle, defaulting to
 * StyleType.Regular. Their setters skip equal values and raise a change notification after storing
 * a new one.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TPEntry : Entry
	{
		public TPEntry()
		{
			InitializeComponent();
			TextColor = "#333333".ToColor();
			PlaceholderColor = "#666666".ToColor();
		}

		public static readonly BindableProperty ShouldAddPaddingProperty = BindableProperty.Create(
			propertyName: "ShouldAddPadding",
			returnType: typeof(bool),
			declaringType: typeof(TPEntry),
			defaultValue: true);

		public bool ShouldAddPadding
		{
			get { return (bool)GetValue(ShouldAddPaddingProperty); }
			set
			{
				// Comparing with the current value avoids a redundant SetValue and a duplicate
				// property-changed notification.
				if (ShouldAddPadding == value) return;
				SetValue(ShouldAddPaddingProperty, value);
				OnPropertyChanged("ShouldAddPadding");
			}
		}

		public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(
			propertyName: "FontStyle",
			returnType: typeof(StyleType),
			declaringType: typeof(TPEntry),
			defaultValue: StyleType.Regular);

		public StyleType FontStyle
		{
			get { return (StyleType)GetValue(FontStyleProperty); }
			set
			{
				if (FontStyle == value) return;
				SetValue(FontStyleProperty, value);
				OnPropertyChanged("FontStyle");
			}
		}
	}
}

/*
 * Label with dark-grey text at font size 14 and a bindable FontStyle property that defaults to
 * StyleType.Regular.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TPLabel : Label
	{
		public TPLabel()
		{
			InitializeComponent();
			TextColor = Xamarin.Forms.Color.FromHex("#333333");
			FontSize = 14;
		}

		public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(
			propertyName: "FontStyle",
			returnType: typeof(StyleType),
			declaringType: typeof(TPLabel),
			defaultValue: StyleType.Regular);

		public StyleType FontStyle
		{
			get { return (StyleType)GetValue(FontStyleProperty); }
			set
			{
				// Equal values are ignored, so the change notification fires only on a real
				// change.
				if (FontStyle == value) return;
				SetValue(FontStyleProperty, value);
				OnPropertyChanged("FontStyle");
			}
		}
	}
}

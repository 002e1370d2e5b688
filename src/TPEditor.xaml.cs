/*
 * An Editor with dark grey default text and two bindable properties, FontStyle, which defaults to
 * Regular, and Placeholder, which defaults to empty. Their wrapper setters ignore a value equal to
 * the current one. Resize lets an owner force a new measure; the compose view calls it on each
 * text change before reading Height.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
    public partial class TPEditor : Editor
    {
		public TPEditor()
        {
			InitializeComponent ();
			// The text colour is parsed from the hex string "#333333".
			TextColor = ColorUtils.ToColor("#333333");
		}

		public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(propertyName: nameof(FontStyle),
		                                                                                   returnType: typeof(StyleType),
		                                                                                   declaringType: typeof(TPEditor),
		                                                                                   defaultValue: StyleType.Regular,
		                                                                                   defaultBindingMode: BindingMode.OneWay);

		public StyleType FontStyle {
			get {
				return (StyleType)GetValue(FontStyleProperty);
			}

			set {
				// Returning early on an equal value means no property change is raised when
				// nothing changes.
				if (FontStyle == value)
					return;
				
				SetValue(FontStyleProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(propertyName: nameof(Placeholder),
		                                                                                      returnType: typeof(string),
		                                                                                      declaringType: typeof(TPEditor),
		                                                                                      defaultValue: string.Empty,
		                                                                                   	  defaultBindingMode: BindingMode.OneWay);

		public string Placeholder {
			get {
				return (string)GetValue(PlaceholderProperty);
			}
			set {
				// The ordinal comparison counts a change of letter case as a new value.
				if (string.Equals(Placeholder, value, StringComparison.Ordinal))
					return;
				
				SetValue(PlaceholderProperty, value);
				OnPropertyChanged();
			}
		}

		public void Resize() {
			// InvalidateMeasure makes the layout measure the editor again, so its Height can
			// follow its content.
			InvalidateMeasure();
		}
    }
}

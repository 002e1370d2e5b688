using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// The app's button, with the font style its renderer applies.
    /// </summary>
    public class TPButton : Button
    {
        public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(
            propertyName: "FontStyle",
            returnType: typeof(StyleType),
            declaringType: typeof(TPButton),
            defaultValue: StyleType.Regular);

        public StyleType FontStyle
        {
            get { return (StyleType)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }
    }
}

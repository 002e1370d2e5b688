/*
 * Code-behind page that only loads its XAML-defined layout when constructed.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class ProductAgreementView : ContentPage
	{
		public ProductAgreementView()
		{
			InitializeComponent();
		}
	}
}

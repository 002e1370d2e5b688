/*
 * Header strip whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class SubHeader : StackLayout
	{
		public SubHeader()
		{
			InitializeComponent();
		}
			
	}
}

/*
 * Grid whose layout and content come entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class WarrantyCell : Grid
	{
		public WarrantyCell()
		{
			InitializeComponent();
		}
	}
}

/*
 * Builds its XAML layout and binds the indicator to its own properties.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class SeverityIndicator : Grid
	{
		public SeverityIndicator()
		{
			InitializeComponent();
			BindingContext = this;
		}
	}
}

/*
 * A layout whose XAML bindings resolve against its own members.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rendator.Resources;

namespace Rendator
{
	public partial class CustomCell : StackLayout
	{
		public CustomCell()
		{
			InitializeComponent();

			BindingContext = this;
		}
	}
}

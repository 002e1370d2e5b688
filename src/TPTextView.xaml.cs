/*
 * View subclass whose constructor only loads its XAML content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TPTextView : View
	{
		public TPTextView()
		{
			InitializeComponent();
		}
	}
}

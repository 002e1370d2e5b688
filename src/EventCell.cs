/*
 * Grid-based cell whose layout comes from its XAML via InitializeComponent.
 */
using Xamarin.Forms;
namespace Rendator
{
	public partial class EventCell : Grid
	{
		public EventCell()
		{
			InitializeComponent();
		}
	}
}

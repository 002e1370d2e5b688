/*
 * Inherits TPListView's paging; its own constructor only loads its XAML.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class TPListViewRefreshable : TPListView
	{
		public TPListViewRefreshable()
		{
			InitializeComponent();
		}
	}
}

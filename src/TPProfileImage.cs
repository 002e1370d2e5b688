/*
 * A TPButton subtype that loads its markup and binds to itself.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Rendator
{
	public partial class TPProfileImage : TPButton
	{	
		public TPProfileImage()
		{
			InitializeComponent();
			BindingContext = this;
		}
	}
}

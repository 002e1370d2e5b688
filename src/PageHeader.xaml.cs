using System;
using Xamarin.Forms;

namespace Rendator
{
	/// <summary>
	/// This custom view is used for all the screens that has a header.
	/// Any other view that needs to be added to the header panel can be done by setting the 
	/// property ContentRight.
	/// </summary>
	public partial class PageHeader : StackLayout
	{
		public PageHeader()
		{
			InitializeComponent();
			// Right-hand content is visible by default once the XAML is loaded.
			this.ShouldShowContentRight = true;
		}
			

		public View ContentRight
		{ 
			get 
			{
				return this.PageHeaderContentRight.Content;
			}
			set
			{
				if (Object.Equals (ContentRight, value)) {
					return;
				}
				this.PageHeaderContentRight.Content = value;
				OnPropertyChanged ();
			}
		}

		/// <summary>
		/// Visibility is read from and written to the content container, so changes made to it
		/// directly are reflected here.
		/// </summary>
		public bool ShouldShowContentRight
		{
			get
			{
				return this.PageHeaderContentRight.IsVisible;
			}
			set
			{
				if (this.ShouldShowContentRight == value) {
					return;
				}

				this.PageHeaderContentRight.IsVisible = value;
				OnPropertyChanged();
			}
		}
	}
}

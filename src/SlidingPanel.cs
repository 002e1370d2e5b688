/*
 * Toggles a panel on each click: on the main thread it tells the listener to slide down or up,
 * rotates the arrow to 180 or 0 degrees over 300 ms, then flips isPanelSlideDown.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
	public partial class SlidingPanel : ContentView
	{	
		/// <summary>
		/// slidePanel calls this directly, so it needs assigning before the first click.
		/// </summary>
		public ISlidingPanel slidingPanelListener;
		public bool isPanelSlideDown;

		public SlidingPanel()
		{
			InitializeComponent();
			BindingContext = this;	
		}

		void OnPanelSlideClicked(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => slidePanel());
		}
		void slidePanel()
		{
			if (!isPanelSlideDown)
			{
				slidingPanelListener.onSlideDown();
				rotateArrowDown();
				isPanelSlideDown = true;
			}
			else
			{
				slidingPanelListener.onSlideUp();
				rotateArrowUp();
				isPanelSlideDown = false;
			}
		}
		async public void rotateArrowDown()
		{
			await slidingArrow.RotateTo(180, 300);
		}
		async public void rotateArrowUp()
		{
			await slidingArrow.RotateTo(0, 300);
		}
	}
}

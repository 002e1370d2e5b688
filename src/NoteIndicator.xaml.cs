/*
 * Shows an unread-note badge whose number comes from the bound Case, writing to a separate label
 * on iOS and on Android.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class NoteIndicator : Grid
	{
		public static readonly BindableProperty NoteCountProperty = BindableProperty.Create<NoteIndicator, int>(
			p => p.NoteCount, 0, BindingMode.TwoWay);

		public NoteIndicator()
		{

			InitializeComponent();
			BindingContext = this;
		}

		public int NoteCount {
			get { return (int)GetValue (NoteCountProperty); }
			set {
				if (this.NoteCount == value)
					return;
				
				SetValue (NoteCountProperty, value);
				OnPropertyChanged ();
			}
		}
			
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
            var caseEntity = this.BindingContext as Case;
            // Refreshes only when the context is a Case; any other context, such as the indicator
            // itself, leaves the badge as it is.
            if (caseEntity != null)
            {
                updateNotesCount(caseEntity.UnReadNoteCount);
            }
		}

		/// <summary>
		/// A count of 3 shows "3"; zero or a negative count hides the label, in whichever platform
		/// branch runs.
		/// </summary>
		public void updateNotesCount(int count)
		{
			Device.OnPlatform(
				iOS: () => {
					UnReadNotesCountiOS.Text = count.ToString();
					UnReadNotesCountiOS.IsVisible = count > 0;
				},
				Android: () => {
					UnReadNotesCountAndroid.Text = count.ToString();
					UnReadNotesCountAndroid.IsVisible = count > 0;
				});
		}
	}
}

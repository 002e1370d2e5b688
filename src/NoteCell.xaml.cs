/*
 * Styles a note row on every binding change: new notes get a bold title shifted 17 units left,
 * others get zero margin and normal weight, so a cell rebound to another note keeps no earlier
 * styling.
 */
using Xamarin.Forms;


namespace Rendator
{
	public partial class NoteCell : Grid
	{
		public NoteCell()
		{
			InitializeComponent();

		}


		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var note = this.BindingContext as Note;
			if (note != null) {
				if (note.IsNewNote) {
					this.TitleLayout.Margin = new Thickness (-17.0, 0, 0, 0);
					this.TitleLabel.FontAttributes = FontAttributes.Bold;
				} else if (!note.IsNewNote) {
					this.TitleLayout.Margin = new Thickness (0, 0, 0, 0);
					this.TitleLabel.FontAttributes = FontAttributes.None;
				}
			} 
		}
	}
}

/*
 * A scroll view holding a note editor and two alternate lists, one collapsed and one expanded,
 * that passes editor height changes and recipient and group actions to an INoteViewComposeMode
 * listener. The expanded list starts hidden. Tapping the collapsed list unfocuses the editor and
 * shows the expanded list; focusing the editor or tapping the expanded list shows the collapsed
 * list again. Listener must be set before the editor's text changes or the add actions fire,
 * because those handlers call it without checking for null.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Rendator
{
    public partial class NoteViewComposeMode : ScrollView 
    {
        public NoteViewComposeMode()
        {
            InitializeComponent();
			// The editor handlers are attached here, after InitializeComponent has created
			// noteEditor.
			setNotesListeners();
			
			expandedList.IsVisible = false;/*expanded List is collapased intially and opens when user taps on it.*/;
        }

		private INoteViewComposeMode _listener;
		public INoteViewComposeMode Listener {
			get { return _listener; }
			set
			{
				if (Equals(_listener, value)) return;
				_listener = value;
				OnPropertyChanged();
			}
		}

		private void setNotesListeners() {
			noteEditor.TextChanged += (sender, e) => {
				// Resize re-measures the editor so the height passed to the listener follows the
				// new text.
				noteEditor.Resize();
				Listener.OnEditorHeightChanged(noteEditor.Height);
			};

			noteEditor.Focused += (sender, e) => {
				// Null arguments are fine here because the tap handler ignores both of them.
				onExpandedListItemTapped(null,null);
			};
		}

		private void OnAddNewGroup(object sender, EventArgs e) {
			Listener.OnAddNewGroup();
		}

		private void OnAddRecepient(object sender, EventArgs e) {
			Listener.OnAddRecepient();
		}

		private void OnRecepientDelete(object sender, EventArgs e) {
			// The tapped image's BindingContext is its row item; anything whose type is not
			// exactly Recepient, including a subclass, is ignored.
			object receptient= ((CachedImage)sender).BindingContext;
			if(receptient.GetType() != typeof(Recepient) ) {
				return;
			}
			if (Listener != null) {
				Listener.OnRecepientDelete((Recepient)receptient);
			}
		}

		public TPEditor NoteEditor {
			get { return noteEditor; }
			set
			{
				if (Equals(noteEditor, value)) return;
				noteEditor = value;
				OnPropertyChanged();
			}
		}
			
		//Expanded list lhai to a collapased list ko visble and expand ko collapase
		#region  ListTapped Events
		void onExpandedListItemTapped(object sender,ItemTappedEventArgs e) {
			collapasedList.IsVisible = true;
			expandedList.IsVisible = false;
		}
		/// <summary>
		/// Only one of the two lists is visible at a time: this handler hides the collapsed list
		/// and shows the expanded one.
		/// </summary>
		void onCollapasedListItemTapped(object sender,ItemTappedEventArgs e) {
			noteEditor.Unfocus();
			collapasedList.IsVisible = false;
			expandedList.IsVisible = true;
		}
		#endregion
    }
}

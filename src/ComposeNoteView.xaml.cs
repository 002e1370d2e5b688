/*
 * Hosts the note-composing screen, passing events from its selection and compose child views to a
 * view model built with the chosen groups and case. The view model holds groups, recipients, the
 * message body and a dirty flag that most selection changes set. Hardware and in-app back both go
 * through ShouldNavigateBack, which prompts before discarding edit-mode changes or an unsent note.
 * OnComplete flags the notes list for refresh and pops the page.
 */
using Rendator.Resources;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Rendator
{
	public partial class ComposeNoteView : BaseView, INoteViewSelectionMode, INoteViewComposeMode, IComposeNote
	{
		ComposeNoteViewModel viewModel;

		public ComposeNoteView (List<Group> selectedGroups, Rendator.Case SelectedCase)
		{
			InitializeComponent ();
			viewModel = new ComposeNoteViewModel (new NoteService (), this, selectedGroups, SelectedCase);

			BindingContext = viewModel;
			selectionMode.Listener = this;
			composeMode.Listener = this;

			ShouldOverrideBackButton = true;
		}

		public void SetTitle (string title)
		{
			viewModel.Title = title;
		}

		public void OnSelectAllRecepient (bool isChecked)
		{
			makeViewModelDirty ();
			viewModel.SelectAllRecepients (isChecked);
		}
		public void OnAddNewGroup()
		{
			// A toast is shown instead of adding a group when none exist or every group is already
			// added.
			if (viewModel.AllGroups.Count == 0) {
				ShowToast (AppResources.NO_GROUP_AVAILABLE);
				return;
			}
			if (viewModel.AllGroups.Count == viewModel.Groups.Count) {
				ShowToast (AppResources.ALL_GROUPS_ALREADY_ADDED);
				return;
			}
			viewModel.OnAddNewGroup ();
		}
		public void OnAddRecepient()
		{
			selectionMode.ClearSearchEntry ();
			viewModel.OnAddRecepeint();
			viewModel.SelectedGroup.UpdateRecepients ();
			// Ticks the select-all checkbox when the added recipient completes the group's
			// selection.
			if (viewModel.SelectedGroup.HasAllItemsSelcted ()) {
				selectionMode.SetCheckboxValueForAll (true);
			}
		}
		void makeViewModelDirty()
		{
			viewModel.IsDirty = true;
		}
		/// <summary>
		/// Returns whether every recipient of the current group is now selected, or false when no
		/// group is chosen.
		/// </summary>
		public bool OnCheckboxToggle()
		{
			if (viewModel.SelectedGroup == null)
				return false;
			
			makeViewModelDirty ();
			viewModel.SelectedGroup.UpdateRecepients ();
			return viewModel.SelectedGroup.HasAllItemsSelcted ();
		}
		public void OnAllGroupsSelection(Group selectedItem)
		{
			makeViewModelDirty ();
			viewModel.SetSelectedGroup (selectedItem);
		}
		public bool OnToggleRecepientsList()
		{
			return viewModel.OnToggleRecepientsList ();
		}
		public void OnRecepientDelete(Rendator.Recepient recepient)
		{
			viewModel.OnRecepientDelete (recepient);
		}
		public void OnEditorHeightChanged (double height)
		{
			// The editor never goes below 200: 150 becomes 200, while 320.7 is kept and cast to
			// 320.
			if(height<200)
			{
				height = 200;
			}
			viewModel.EditorHeight = (int)height;
		}
		public void OnSearchEntryTextChanged(string text)
		{
			viewModel.OnSearchResult (text);
		}
		public void ShowToastMessage(string message)
		{
			ShowToast (message);
		}
		public void ResetSelectAllCheckbox()
		{
			selectionMode.ResetAllCheckbox ();
		}
		protected override bool OnBackButtonPressed ()
		{
			return ShouldNavigateBack ();
		}
		bool ShouldNavigateBack()
		{
			// In edit mode back is always consumed: it prompts when a selected group has changes,
			// otherwise it resets edit mode and stays on the page.
			if (viewModel.IsEditMode) {
				if (viewModel.SelectedGroup != null && viewModel.IsDirty) {
					Device.BeginInvokeOnMainThread (() => ShowPromptForEditMode ());
				} else {
					viewModel.Reset ();
				}
				return true;
			}
			// Any group or non-blank text means a note would be lost, so back is consumed and the
			// prompt runs on the main thread.
			if(viewModel.Groups.Count>0 || !string.IsNullOrWhiteSpace(viewModel.MessageBody))
			{
				Device.BeginInvokeOnMainThread(()=>ShowPrompt());
				return true;
			}
			// With nothing to lose, only the iOS branch pops here; returning false leaves back
			// handling to the platform.
			Device.OnPlatform (() => 
				{
					Pop ();
				}, null, null, null);

			return false;
		}

		async void ShowPromptForEditMode()
		{
			bool selection = await DisplayAlert ("DATA WILL BE LOST", "Are you sure you want to go back?", AppResources.YES, AppResources.NO);
			if (selection) {
				viewModel.Reset ();
			}
		}

		async void ShowPrompt()
		{
			var selection=await DisplayAlert(AppResources.TITLE_NOTE_CANCEL, AppResources.MESSAGE_NOTE_CANCEL, AppResources.YES,AppResources.NO);
			if (selection) 
			{
				if (viewModel.IsEditMode) {
					viewModel.Reset ();
				}
				Pop ();
			}
		}
		public void OnComplete ()
		{
			NotesView.ShouldRefreshNotesList = true;
			ShowToastMessage (AppResources.NOTE_SENT_SUCCESSFULLY);
			Device.BeginInvokeOnMainThread (() => 
				{
					PopView ();
				});

		}

		async void PopView ()
		{
			await AwaitedPop ();
		}

		public override bool OnNavigateBack ()
		{
			// Inverts ShouldNavigateBack, returning true only when nothing blocked leaving.
			if (ShouldNavigateBack ()) {
				return false;
			}
			return true;
		}

		public override bool ShouldShowHomeNavigationNote ()
		{
			return viewModel.IsEditMode || viewModel.Groups.Count>0 || !string.IsNullOrWhiteSpace(viewModel.MessageBody);
		}

		public async override void ShowHomeNavigationNote   ()
		{
			var selection=await DisplayAlert(AppResources.TITLE_NOTE_CANCEL, AppResources.MESSAGE_NOTE_CANCEL, AppResources.YES,AppResources.NO);
			if (selection) 
			{
				NavigateToHome ();
			}			
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing();
		}
		public bool IsMaxLimitReached (int selectedCount, bool isAllSelected)
		{
			// Sums selected recipients of all other groups, then the current group, adding
			// selectedCount only when select-all is applied: 10 elsewhere plus 4 plus 3 gives 17,
			// over the limit of 15.
			int count = 0;
			foreach (var group in viewModel.Groups) {				
				if (!viewModel.SelectedGroup.Equals (group)) {
					count += group.SelectedRecepientsCount;
				}
			}
			int totalCount = count + viewModel.SelectedGroup.SelectedRecepientsCount;
			if (isAllSelected) {
				totalCount += selectedCount;
			}
			return totalCount > 15;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Rendator
{
	public partial class SingleNoteView : BaseView
	{
		private SingleNoteViewModel viewModel;
		private Note note;
		private Case SelectedCase;

		public SingleNoteView(Note note, Case SelectedCase)
		{
			InitializeComponent();
			this.note = note;
			this.SelectedCase = SelectedCase;
			viewModel = new SingleNoteViewModel(SelectedCase, note);
			BindingContext = viewModel;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			if (note.IsNewNote)
				await viewModel.UpdateUnreadNoteCount();
		}

		void OnDetailButtonClick(object sender, EventArgs e)
		{
			viewModel.IsDetailShown = !viewModel.IsDetailShown;
		}

		void OnReplyButtonClick(object sender, EventArgs e)
		{
			showComposeNoteView(sender);
		}

		async void showComposeNoteView(object sender)
		{
			List<Group> groups = new List<Group>();
			Group group = new Group() { Title = note.SenderGroup, GroupId = note.SenderGroupId };
			group.AddRecepient(new Recepient() { Name = note.Sender, Title = note.SenderGroup, IsSelected = true, IsSoftSelected = true, RecepientGroupId = note.SenderGroupId, RecepientId = note.SenderUserId });
			groups.Add(group);
			await AwaitedPush(new ComposeNoteView(groups, SelectedCase), (TPButton)sender);
		}
	}
}

/*
 * Shows the notes of one case and routes navigation away from that page. The constructor sets
 * display colors on the case, builds a NoteViewModel over a NoteService and that case, and binds
 * it as the page's context. On iOS an add-new toolbar item takes the place of the page header
 * menu. Tapping a note pushes a SingleNoteView behind the isListEnabled guard, which OnAppearing
 * resets; OnAppearing also reloads notes when the static ShouldRefreshNotesList flag is set, then
 * clears it. Header callbacks and menu handlers push other case views, and most of them then call
 * RemovePageAtOffset(1).
 */
namespace Rendator
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Rendator.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Notes view.
    /// </summary>
    public partial class NotesView : BaseCaseView, ICaseListener, ICaseNavigationListener
    {
        /// <summary>
        /// The view model.
        /// </summary>
        private NoteViewModel viewModel;

        /// <summary>
        /// The selected case.
        /// </summary>
        private Case selectedCase;

        /// <summary>
        /// The should refresh notes list.
        /// </summary>
        public static bool ShouldRefreshNotesList;

        /// <summary>
        /// Whether the case list view can be interacted with or not.
        /// </summary>
        private bool isListEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Rendator.NotesView"/> class.
        /// </summary>
        /// <param name="selectedCase">Selected case.</param>
        /// <param name="IsActiveCaseCard">If set to <c>true</c> is active case card.</param>
        public NotesView(Case selectedCase, bool IsActiveCaseCard = false)
        {
            // Runs before InitializeComponent, so on iOS the toolbar item exists and
            // shouldAddPageHeaderMenu is already false when the XAML is loaded.
            this.iOSActionBarChanges();

            // The header colors are set on the case before it is stored and handed to the view
            // model.
            selectedCase.TitleColor = Color.FromHex("#0375a8");
            selectedCase.ServiceProviderColor = Color.FromHex("#666666");

            this.selectedCase = selectedCase;

            this.InitializeComponent();

            // The menu handlers below read the case back through viewModel.Case rather than the
            // selectedCase field.
            this.viewModel = new NoteViewModel(new NoteService(), selectedCase);

            this.InitializeMainMenuListeners(viewModel, this);
            	
            this.BindingContext = viewModel;

            // The header tap is wired to this list and its notes collection.
            this.AddTapGestureToPageHeader(this.PageHeader, this.listView, viewModel.Notes);

			// Text shown when the case has no notes: two resource strings joined by a newline.
			lableNoNote.Text = AppResources.ERROR_NO_CURRENT_NEW_NOTE + Environment.NewLine + AppResources.Add_NEW_NOTE_DESC;
        }

        private void iOSActionBarChanges()
        {
            // The action runs only on iOS, so other platforms keep the page header menu.
            Device.OnPlatform(
                iOS: () =>
            {
                this.AddNewNoteToolbarItem();
                this.shouldAddPageHeaderMenu = false;
            });
        }

        /// <summary>
        /// Adds a new note ToolbarItem to the NavigationPage, unless the page already has one.
        /// </summary>
        private void AddNewNoteToolbarItem()
        {
            // Matching by text keeps a single add-new item, even though OnDisappearing calls this
            // method again.
            if (this.ToolbarItems.Any(item => item.Text == AppResources.ADD_NEW))
            {
                return;
            }

            var addNewTextButton = new TPBindableToolbarItem
            {
                Text = AppResources.ADD_NEW,
                Icon = string.Empty,
                IsVisible = true,
                Command = new Command(() =>
                {
                    // Null is passed because no button exists here; the cast to Button in
                    // OpenAddNewNoteView accepts null.
                    this.OpenAddNewNoteView(null);
                })
            };

            this.ToolbarItems.Add(addNewTextButton);
        }

        /// <summary>
        /// Event handler for add new note button click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="events">Events.</param>
        private void OnAddNewNoteButtonClick(object sender, EventArgs events)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.OpenAddNewNoteView(sender);
            });
        }

        /// <summary>
        /// Opens the add new note view.
        /// </summary>
        /// <param name="sender">Sender.</param>
        private async Task OpenAddNewNoteView(object sender)
        {
			// The sender must be a Button or null, or the cast throws InvalidCastException; a null
			// first argument opens the compose page for a new note.
			await this.AwaitedPush(new ComposeNoteView(null, this.selectedCase), (Xamarin.Forms.Button)sender);
        }
        
        /// <summary>
        /// Handles the list's ItemTapped event i.e. selecting a note cell.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        public async void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            var selectedNote = args.Item as Note;
            // A tap with no item does nothing.
            if (args.Item == null)
            {
                return;
            }

            // The flag is cleared before the push, so repeated taps open only one SingleNoteView
            // until OnAppearing sets it back to true.
            if (this.isListEnabled)
            {
                this.isListEnabled = false;
                await this.AwaitedPush(new SingleNoteView(selectedNote, this.selectedCase), sender as View);
            }
        }
       
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This registration is paired with RemoveListener in OnDisappearing.
            CaseCellHeader.Listener = this;
            this.isListEnabled = true;

            // The static flag is cleared after one refresh, so each time it is set causes a single
            // reload on the next appearance of a NotesView.
            if (ShouldRefreshNotesList)
            {
                // The view model's flag is set first, so OnPullToRefresh runs with it already
                // true.
                this.viewModel.ShouldRefreshCaseList = true;
                this.viewModel.OnPullToRefresh();
                ShouldRefreshNotesList = false;
            }
        }

        /// <summary>
        /// Subheader tapped to go to Case Detail View.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void OnSubHeaderTapped(object sender, EventArgs e)
        {
            await this.AwaitedPush(new CaseDetailView(this. selectedCase, false), sender as View);
        }

        /// <summary>
        /// Handles the OnDisappearing event and unsubscribes from Case changes.
        /// </summary>
        protected override void OnDisappearing()
        {
            CaseCellHeader.RemoveListener(this);

            base.OnDisappearing();

            // Re-adds the iOS toolbar item; the guard in AddNewNoteToolbarItem prevents a
            // duplicate.
            Device.OnPlatform(
                iOS: () =>
            {
                this.AddNewNoteToolbarItem();
            });
        }

        public async void OnDiagnosticClicked(Case entity, object sender)
        {
            // A case without faults makes this header callback do nothing.
            if (entity.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as Xamarin.Forms.View);

                RemovePageAtOffset(1);
            }
        }

        /// <summary>
        /// Does nothing when the notes shortcut is used on this page.
        /// </summary>
        public void OnNotesClicked(Case entity, object sender)
        {
        }

        public async void OnFollowupClicked(Case entity, object sender)
        {
            // A new StatusView is pushed only when popping back to an existing one returns false.
            if (!await AwaitedPopToPage(typeof(StatusView)))
            {
                await AwaitedPush(new StatusView(entity), sender as Xamarin.Forms.View);

                RemovePageAtOffset(1);
            }
        }

        public void OnServiceProviderClicked(Case entity, object sender)
        {
        }

        public void OnComplaintClicked(Case entity, object sender)
        {
        }

        public void OnEstimateClicked(Case entity, object sender)
        {
        }

        public void OnInvoiceClicked(Case entity, object sender)
        {
        }

        public void OnUnitIdClicked(Case entity, object sender)
        {
        }

        public async void OnDiagnosticClicked(object sender, EventArgs e)
        {
            // Unlike the header version above, a case without faults shows a dialog here instead
            // of doing nothing.
            if (viewModel.Case.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(viewModel.Case), sender as Xamarin.Forms.View);

                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.TITLE_DIAGNOSTIC);
            }
        }

        public void OnNotesClicked(object sender, EventArgs e)
        {
        }

        public async void OnStatusClicked(object sender, EventArgs e)
        {
            // Any status containing "CLOSED" as a substring shows a dialog instead of opening
            // StatusView.
            if (!viewModel.Case.Status.Contains("CLOSED"))
            {
                await AwaitedPush(new StatusView(viewModel.Case), sender as Xamarin.Forms.Button);

                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.STATUS);
            }
        }

        public async void OnServiceProviderClicked(object sender, EventArgs e)
        {
            // A null case or an empty provider id shows a dialog instead of navigating.
            if (viewModel.Case != null && !String.IsNullOrEmpty(viewModel.Case.ServiceProviderId))
            {
                await AwaitedPush(new ServiceProviderView(viewModel.Case, false), sender as Xamarin.Forms.View);

    RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.TITLE_SERVICE_PROVIDER);
            }
        }

        public async void OnComplaintClicked(object sender, EventArgs e)
        {
            // The complaint view is pushed with no precondition on the case.
            await AwaitedPush(new ComplaintView(viewModel.Case, false), sender as Xamarin.Forms.Button);

    RemovePageAtOffset(1);
        }

        public async void OnEstimateClicked(object sender, EventArgs e)
        {
            // Pushed unconditionally, like the complaint view.
            await AwaitedPush(new EstimateView(viewModel.Case, false), sender as Xamarin.Forms.Button);

    RemovePageAtOffset(1);
        }

        public async void OnAssetClicked(object sender, EventArgs e)
        {
            // The asset view opens only when Unit is non-empty; no page is removed afterwards, so
            // this page stays on the stack.
            if (!String.IsNullOrEmpty(viewModel.Case.Unit))
            {
                await AwaitedPush(new AssetOverviewView(viewModel.Case.Asset), sender as Xamarin.Forms.Button);
            }
        }

        /// <summary>
        /// Does nothing for a service request cancel on this page.
        /// </summary>
        public void OnServiceRequestCancelClicked(Case entity, object sender) {

        }
    }
}

/*
 * Shows a service provider's details, either for a case or on its own, and sends taps on its items
 * and case header to other case pages. Both constructors build a ServiceProviderViewModel, bind
 * it, wire its commands through setupCommands, and hide the case header when the model has no
 * case. The case constructor also recolours the case and registers main-menu listeners. The
 * provider constructor keeps an optional selector, which OnAppearing installs as the provider
 * cell's listener and OnDisappearing clears. Most handlers push a page and then call
 * RemovePageAtOffset(1).
 */
using System;

using Xamarin.Forms;
using Rendator.Resources;
using System.Threading.Tasks;

namespace Rendator {
	//viewmodel and service owns the busineess logic. and should not contain UI logic.
	//No DataAccess logic is allowed in the XAML.cs pages
	//XAML is dependent on .cs file. XAML.cs is not allowed to execute http request.
	//declaration - process - end
	//all the views are listener for messages, following the observer partten.
	//try not to contain too many view in the view.
	//all the commands are handled by the Views //we use the views as a Controller
	public partial class ServiceProviderView : BaseCaseView,ICaseListener , IServiceProviderSelector,ICaseNavigationListener {

		/// <summary>
		/// Read by every handler; its SelectedCase decides whether case pages can open.
		/// </summary>
		ServiceProviderViewModel viewModel;
		/// <summary>
		/// Set only by the provider constructor; when null, OnAppearing makes this page the
		/// provider cell's listener.
		/// </summary>
		IServiceProviderSelector iServiceProviderSelector;
        /// <summary>
        /// Passed on to ComplaintView. In OpenAssetView it chooses popping back to an existing
        /// AssetOverviewView over pushing a new one.
        /// </summary>
        bool IsActiveCaseCard = false;
		public ServiceProviderView(Case selectedCase, bool IsActiveCaseCard = false) {
			InitializeComponent();
			// These colours are written onto the caller's Case object itself, not onto a copy.
			selectedCase.ServiceProviderColor = Color.FromHex("#666666");
			selectedCase.TitleColor = Color.FromHex("#0375a8");
            viewModel = new ServiceProviderViewModel(selectedCase, new ServiceProvierService());
            this.IsActiveCaseCard = IsActiveCaseCard;
			BindingContext = viewModel;
			// Only the case constructor registers main-menu listeners.
			InitializeMainMenuListeners(viewModel, this);
			setupCommands();
			hideCaseHeader();
		}

		public ServiceProviderView(ServiceProvider serviceProvider,bool IsActiveCaseCard = false, IServiceProviderSelector iServiceProviderSelector = null) {
			InitializeComponent();
			// Without a selector, the provider is marked not selectable.
			if (iServiceProviderSelector == null)
			{
				serviceProvider.IsSelectable = false;
			}
			viewModel = new ServiceProviderViewModel(serviceProvider, new ServiceProvierService());
            this.IsActiveCaseCard = IsActiveCaseCard;
			BindingContext = viewModel;
			setupCommands();
			hideCaseHeader();
			// This is assigned after setup; OnAppearing reads it later.
			this.iServiceProviderSelector = iServiceProviderSelector;
		}

		/// <summary>
		/// Needs viewModel assigned first. The commands pass null sender and args, which the three
		/// item handlers never read.
		/// </summary>
		public void setupCommands()
		{
			viewModel.ComplaintItemCommand = new Command(() => {
				OnComplaintItemClick(null, null);
			});
			viewModel.EstimateItemCommand = new Command(() => {
				OnEstimateItemClick(null, null);
			});

			viewModel.AssetOverviewItemCommand = new Command(() => {
				OnAssetOverviewItemClick(null, null);
			});
		}

		/// <summary>
		/// With no case, the header and toolbar items are removed and shouldAddPageHeaderMenu is
		/// turned off.
		/// </summary>
		private void hideCaseHeader()
		{
			if (viewModel.SelectedCase == null)
			{
				caseHeader.IsVisible = false;
				ToolbarItems.Clear();
				shouldAddPageHeaderMenu = false;
			}
		}

		void OnComplaintItemClick(object sender, EventArgs e)
		{
            // Tapping the item does nothing when there is no case.
            if (viewModel.SelectedCase != null)
            {
			    Push(new ComplaintView(viewModel.SelectedCase,IsActiveCaseCard));
                RemovePageAtOffset(1);
            }
        }

		void OnEstimateItemClick(object sender, EventArgs e)
		{
            if (viewModel.SelectedCase != null)
            {
                Push(new EstimateView(viewModel.SelectedCase, false));
                RemovePageAtOffset(1);
            }
        }

        /// <summary>
        /// The caller resumes at the delay. OpenAssetView then runs later on the main thread, and
        /// its task is discarded.
        /// </summary>
        async void OnAssetOverviewItemClick(object sender, EventArgs e)
        {
            //Hack.Workaround=>
            //1)Adding AwaitedPush inside iOS10 UIAlertController process sometimes FreezeApp so Handling using threading
            await Task.Delay(10);

            // OpenAssetView is queued and not awaited; it removes this page once the asset view
            // is pushed.
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenAssetView();
            });
        }

        async Task OpenAssetView()
        {
            // For the active-case popup, the page pops back instead of stacking another asset
            // page.
            if (IsActiveCaseCard)//For Active Case Popup
            {
                //This check is needed because pop to page would POPAll the pages.
                await AwaitedPopToPage(typeof(AssetOverviewView));
                return;
            }

            if (viewModel.SelectedCase != null)
            {
                // The asset page is pushed without a sender view, unlike the header and button
                // handlers.
                await AwaitedPush(new AssetOverviewView(viewModel.SelectedCase.Asset));
                RemovePageAtOffset(1);
            }
           }


		protected override bool ShouldShowBackButton() {
			return true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			CaseCellHeader.Listener = this;
			// A supplied selector takes provider-cell events in place of this page.
			ProviderCell.Listener = iServiceProviderSelector ?? this;
            setBlankIcon();
		}
		protected override void OnDisappearing() {
			base.OnDisappearing();
			// This compares runtime types, so the listeners are detached whenever the listener is
			// any ServiceProviderView. A selector of another type stays attached.
			if (ProviderCell.Listener != null && ProviderCell.Listener.GetType() == this.GetType())
			{
				CaseCellHeader.RemoveListener(this);
				ProviderCell.Listener  = null;
			}
            setMenuIcon();
		}

		async void OnHeaderTapped(object sender, EventArgs e)
		{
			// A new CaseDetailView is pushed only when popping to an existing one returns false.
			if (!await AwaitedPopToPage(typeof(CaseDetailView)))
			await AwaitedPush(new CaseDetailView(viewModel.SelectedCase, false), sender as View);
		}

		async public void OnDiagnosticClicked(Case entity, object sender)
		{
			// A case without faults is ignored here, whereas the button overload shows a dialog.
			if (entity != null && entity.HasFaults)
			{
				await AwaitedPush(new DiagnosticView(entity), sender as View);
				RemovePageAtOffset(1);
			}
		}

		async public void OnNotesClicked(Case entity, object sender)
		{
			if (entity != null)
			{
				await AwaitedPush(new NotesView(entity,false), sender as View);
				RemovePageAtOffset(1);
			}
		}

		async public void OnFollowupClicked(Case entity, object sender)
		{
			if (entity != null)
			{
				await AwaitedPush(new StatusView(entity), sender as View);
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

		public void onActiveCasesClicked(ServiceProvider provider, object sender)
		{
			
		}

		public void onServiceProviderSelected(ServiceProvider provider, object sender)
		{
			
		}

		async public void onPhoneNumberClicked(object sender)
		{
            // Without a case there is nothing to compose a note about.
            if (viewModel.SelectedCase == null) 
                return;
			// The note is built from the case's selectedGroups and titled with the
			// service-provider resource string.
			var note = new ComposeNoteView(viewModel.SelectedCase.selectedGroups,viewModel.SelectedCase);
			note.SetTitle(AppResources.TITLE_SERVICE_PROVIDER);
			await AwaitedPush(note, sender as View);
		}

		async public void OnDiagnosticClicked(object sender, EventArgs e)
		{
			// This handler expects a case to be set and reads HasFaults directly.
			if (viewModel.SelectedCase.HasFaults)
			{
				await AwaitedPush(new DiagnosticView(viewModel.SelectedCase), sender as View);
				RemovePageAtOffset(1);
			}
			else {
				ShowDialog(AppResources.TITLE_DIAGNOSTIC);
			}
		}


		async public void OnNotesClicked(object sender, EventArgs e)
		{
			await AwaitedPush(new NotesView(viewModel.SelectedCase, false));
			RemovePageAtOffset(1);
		}

		async public void OnStatusClicked(object sender, EventArgs e)
		{
			// The status page opens unless "CLOSED" appears anywhere in the status text. A closed
			// case gets a dialog instead.
			if (!viewModel.SelectedCase.Status.Contains("CLOSED"))
			{
				// A sender that is not a Button is passed as null.
				await AwaitedPush(new StatusView(viewModel.SelectedCase), sender as Button);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(AppResources.STATUS);
			}
		}

		public void OnServiceProviderClicked(object sender, EventArgs e)
		{
			
		}

		async public void OnComplaintClicked(object sender, EventArgs e)
		{
			//apear complaint
			await AwaitedPush(new ComplaintView(viewModel.SelectedCase,false), sender as Button);
			RemovePageAtOffset(1);

		}

		async public void OnEstimateClicked(object sender, EventArgs e)
		{
			await AwaitedPush(new EstimateView(viewModel.SelectedCase,false), sender as Button);

			RemovePageAtOffset(1);

		}

		async public void OnAssetClicked(object sender, EventArgs e)
		{
			// The asset opens only when the case has a non-empty Unit. Unlike the other button
			// handlers, this page is not removed afterwards.
			if (!string.IsNullOrEmpty(viewModel.SelectedCase.Unit))
			{
				await AwaitedPush(new AssetOverviewView(viewModel.SelectedCase.Asset), sender as Button);

			}
	    }

		public void OnServiceRequestCancelClicked(Case entity, object sender)
		{

		}

	}
}

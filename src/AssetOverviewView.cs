/*
 * Shows one asset's overview page and routes each tile tap either to a follow-up page or to a
 * dialog when the asset has nothing to show there. The constructor builds the view model around
 * the selected asset and makes it the binding context before the markup loads. It then wires the
 * view model's commands to this page's click handlers and adds a toolbar entry that opens a
 * unit-number popup. Appearing registers this page as the shared header listener, and disappearing
 * releases it. A shared refresh flag from the asset list both forces a rebind of the asset on
 * appearance and blocks new service requests.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Rendator
{
    public partial class AssetOverviewView : BaseAssetView, IAssetListener,OnOpearationCellListener,IAssetOverviewListener
    {
		
        private AssetOverviewViewModel viewModel;
        private readonly Asset _selectedAsset;
        public AssetOverviewView(Asset selectedAsset)
        {
            // The view model is created and given the gray unit-id color before BindingContext is
            // set, so the first binding pass during InitializeComponent already sees these values.
            viewModel = new AssetOverviewViewModel(new AssetService(), selectedAsset);
            viewModel.AssetDetail.UnitIdColor = Color.FromHex("#666666");
            BindingContext = viewModel;
            InitializeComponent();
            _selectedAsset = selectedAsset;
            // Listener wiring runs after InitializeComponent because it touches OperationCell, an
            // element that exists only once the markup has loaded.
            InitalizeListeners();
            AddUpdateAssetButton();

        }
        void InitalizeListeners()
        {
			OperationCell.onOpearationCellListener = this;
            // Each command calls a click handler with no sender. The service request, diagnostics
            // and active cases handlers get the view model's current AssetDetail at tap time. The
            // QR code, history and warranty handlers use the asset captured in the constructor.
            viewModel.QRCodeItemCommand = new Command(() =>
            {
                OnQRCodeItemClick(null,null);
            });
            viewModel.ServiceHistoryItemCommand = new Command(() =>
            {
                OnServiceHistoryItemClick(null, null);
            });
            viewModel.WarrantyItemCommand = new Command(() =>
            {
                OnWarrantyItemClick(null, null);
            });
            viewModel.NewServiceRequestCommand = new Command(() =>
            {
                OnNewServiceRequestClicked(viewModel.AssetDetail,null);
            });
            viewModel.DiagonsticsCommand = new Command(() =>
            {
             OnDiagnosticClicked(viewModel.AssetDetail, null);
            });
            viewModel.ActiveCasesCommand = new Command(() =>
            {
                OnActiveCaseClicked(viewModel.AssetDetail, null);
            });
        }
	

        async void OpenServiceRequestView(object sender)
        {
            viewModel.IsBusy = true;
            // Yields for 100 ms after setting IsBusy before the push starts; sender must be a
            // Button or the cast throws.
            await Task.Delay(100);
            await AwaitedPush(new ServiceRequestView(viewModel.AssetDetail), (Button)sender);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
            // Clears the shared listener only while it is still an instance of this page type; a
            // registration made by a page of another type is left in place.
            if (AssetCellHeader.Listener!=null&&AssetCellHeader.Listener.GetType()==GetType())
            {
                AssetCellHeader.Listener=null;
            }
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AssetCellHeader.Listener =this;
            
            if (TotalAssetsView.shouldRefreshTotalAssetList)
            {
                viewModel.IsBusy = true;  
                Asset item = viewModel.AssetDetail;
                // Setting null first means the final assignment changes the value from null
                // instead of reassigning the same object, so bindings that react to changes
                // re-read the asset with HasActiveCases now true.
                viewModel.AssetDetail = null;
                item.HasActiveCases = true;
                viewModel.AssetDetail = item;
                viewModel.IsBusy =false;
            }
            
            
        }
        private void ShowDialog()
        {
            DisplayAlert(Rendator.Resources.AppResources.ASSET_OVERVIEW, Rendator.Resources.AppResources.MESSAGE_NOT_AVAILABLE, Rendator.Resources.AppResources.CLOSE);
        }



        private void OnServiceHistoryItemClick(object sender, EventArgs e)
        {
            // A count of zero or less calls ShowDialog with the service history title instead of
            // pushing the history page.
            if (_selectedAsset.ServiceHistoryCount > 0)
            {
                Push(new ServiceHistoryView(_selectedAsset));
            }
            else {
				ShowDialog(Rendator.Resources.AppResources.SERVICE_HISTORY);
            }

        }
        private void OnWarrantyItemClick(object sender, EventArgs e)
        {
            if (_selectedAsset.WarrantyCount > 0)
            {
                Push(new WarrantyView(_selectedAsset));
            }
            else
            {
				ShowDialog(Rendator.Resources.AppResources.TITLE_WARRANTY);
            }
        }
        private void OnQRCodeItemClick(object sender, EventArgs e)
        {
            Push(new QRCodeView(_selectedAsset));
        }


        public async void OnNewServiceRequestClicked(Asset entity, object sender)
        {
			
            // While the shared refresh flag is set, the tap does nothing. Otherwise an asset with
            // active cases gets a dialog, and only one without active cases opens the request
            // page.
            if(!TotalAssetsView.shouldRefreshTotalAssetList){
                if (entity.HasActiveCases)
                {
				ShowDialog(Rendator.Resources.AppResources.TITLE_NEW_SERVICE_REQUEST);
                }
                else
                {
				await AwaitedPush(new ServiceRequestView(entity), sender as Button);

				}
                  }
		}
        public async void OnActiveCaseClicked(Asset entity, object sender)
        {
            if (entity.HasActiveCases)
            {
                await AwaitedPush(new ActiveCasesView(entity), sender as Button);
              
            }
            else
            {
				ShowDialog(Rendator.Resources.AppResources.TITLE_ACTIVE_CASES);
			}
        }
        public async void OnDiagnosticClicked(Asset entity, object sender)
        {
            if (entity.HasFaults)
            {
                // Unlike the other handlers, sender is cast to View, so any view, not only a
                // Button, reaches AwaitedPush; a non-view sender becomes null.
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
            else
            {
				ShowDialog(Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
			}
        }
        public async void OnOperationTabClicked(object sender, EventArgs events)
        {
            // With zero scheduled operations the tap is ignored and the view model loads nothing.
            if (viewModel.AssetDetail.ScheduledOperationsCount == 0)
            {
                return;
            }
            await viewModel.OnOperationTabClicked();
        }
        public void OnCampaginTabClicked(object sender, EventArgs events)
        {
            listViewCampaigns.IsVisible = !listViewCampaigns.IsVisible;
            // Height is 20 units per campaign, so 5 campaigns give a height request of 100. It is
            // recomputed on every toggle, including when the list is being hidden.
            listViewCampaigns.HeightRequest = viewModel.CampaignList.Count * 20;
            viewModel.ShoudlUpdateCampaignImageSource(listViewCampaigns.IsVisible);
        }
        void AddUpdateAssetButton()
        {
			AddUpdateAssetToolbarItem();
            shouldAddPageHeaderMenu = false;
        }

        void AddUpdateAssetToolbarItem()
        {
            // The item goes in the secondary toolbar order with priority 7 and no icon. Its
            // command opens the same unit-number popup as the add-note button, with a null sender.
            TPBindableToolbarItem mToolbarItem = new TPBindableToolbarItem()
            {
				Text = Rendator.Resources.AppResources.UPDATE_UNIT_NUMBER,
				Order = ToolbarItemOrder.Secondary,
				Icon = string.Empty,
				Priority = 7,
				IsVisible = true,
				Command = new Command(() =>
				 {
					 onUpdateAssetClicked(null);
				 })

			};
            ToolbarItems.Add(mToolbarItem);
        }



        private void OnAddNewNoteButtonClick(object sender, EventArgs events)
        {
            onUpdateAssetClicked(sender);
        }

         async Task onUpdateAssetClicked(object sender)
        {
            UpdateUnitNumberDialog unitNumberDialog = new UpdateUnitNumberDialog(viewModel.AssetDetail);
            await Navigation.PushPopupAsync(unitNumberDialog);
        }
        public async void OnOpeationEditClicked(Opeartion opeartion)
        {
            // This page is handed to the dialog together with the current asset and the chosen
            // operation.
            ResetOperationDialog resetOperationDialog = new ResetOperationDialog(viewModel.AssetDetail, opeartion,this);
            await Navigation.PushPopupAsync(resetOperationDialog);
        }
        public async void ShouldUpdateOpearationHours()
        {
            // The flag is reset and the list emptied before reloading, so the reload fills an
            // empty list instead of adding to the old entries.
            viewModel.IsScheduleOperationCalled = false;
            viewModel.OperationList.Clear();
            await viewModel.getScheduleOpeations();
        }
	}

}

/*
 * Shows the paged warranty list of one asset. The constructor stores the asset id in kvpForApiUrl
 * under the {assetId} key and starts loading page 1; that map goes to getAllWaranty with each
 * request. Each loaded page is appended to Items. Pull-to-refresh clears Items and reloads page 1,
 * and a page change loads the requested page. Count and CurrentPage are taken from the response,
 * not from Items.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Rendator.Resources;

namespace Rendator
{
    public class WarrantyViewModel:BaseAssetViewModel, IServiceResponse
    {
        private WarrantyService warrantyService;

		private ICommand emptyWarrantyDataDialogCommand;

		private int totalCount;

		private int currentPage;

        private Asset asset;

		private ObservableCollection<Warranty> items;

		private bool listViewLoading;

		public WarrantyViewModel(WarrantyService warrantyService,Asset selectedAsset)
        {
			this.warrantyService = warrantyService;
            this.selectedAsset = selectedAsset;
            // selectedAsset must not be null: its Id is read here, and SubHeaderId reads its
            // UnitId.
            this.kvpForApiUrl["{assetId}"] = Convert.ToString(selectedAsset.Id);

            this.Items = new ObservableCollection<Warranty>();
			// GetWarranties is async void, so the constructor returns before any warranty arrives
			// and cannot observe a failure.
			GetWarranties(1);
        }

		public ICommand EmptyWarrantyDataDialogCommand
		{
			get
			{
				return emptyWarrantyDataDialogCommand;
			}
			set
			{
				if (object.Equals(emptyWarrantyDataDialogCommand, value))
				{
					return;
				}

				emptyWarrantyDataDialogCommand = value;
				OnPropertyChanged("EmptyWarrantyDataDialogCommand");
			}
		}

		public override int Count
		{
			get
			{
				return totalCount;
			}
			set
			{
				if (totalCount == value)
				{
					return;
				}

				totalCount = value;
				OnPropertyChanged("Count");
			}
		}
		public int CurrentPage
		{
			get
			{
				return currentPage;
			}
			set
			{
				if (currentPage == value)
				{
					return;
				}

				currentPage = value;
				OnPropertyChanged("CurrentPage");
			}
		}

		public Asset selectedAsset
		{
			get
			{
				return asset;
			}
			set
			{
				if (object.Equals(asset, value))
				{
					return;
				}

				asset = value;
				// SubHeaderId is derived from the asset, so its change notice is raised here too.
				OnPropertyChanged("SubHeaderId");
				OnPropertyChanged("selectedAsset");
            }
		}

		public ObservableCollection<Warranty> Items
		{
			get
			{
				return items;
			}
			set
			{
				if (object.Equals(items, value))
				{
					return;
				}

				items = value;
				OnPropertyChanged("Items");
			}
		}

		public override string Title
		{
			get
			{
				return AppResources.TITLE_WARRANTY;
			}
		}

		public string SubHeaderTitle
		{
			get
			{
                return AppResources.UNIT;
			}
		}

		public string SubHeaderId
		{
			get
			{
                return $"#{selectedAsset.UnitId}";
			}
		}
		public bool ListViewLoading
		{
			get
			{
				return listViewLoading;
			}
			set
			{
				if (listViewLoading == value)
				{
					return;
				}

				listViewLoading = value;
				OnPropertyChanged("ListViewLoading");
			}
		}

		private async void GetWarranties(int page = 1)
		{
            showLoader();
            var result = await warrantyService.getAllWaranty(this, kvpForApiUrl, page);

            if (result.IsSuccess)
            {
                var resultData = result.Data;
                this.Count = resultData.Count;
                this.CurrentPage = resultData.CurrentPage;

                // When the response's Count is zero, EmptyWarrantyDataDialogCommand runs, so it
                // must be assigned before that load returns.
                if (Count > 0)
                {
                    foreach (var warranty in resultData.WarrantyList)
                    {
                        this.Items.Add(warranty);
                    }

                }
                else
                {
                    EmptyWarrantyDataDialogCommand.Execute(null);
                }

            }
            else
            {
                ShowError(result.Error);
            }

            this.hideLoader();
		}

		private void showLoader()
		{
			// Items already shown means a further page is loading, so only ListViewLoading is set.
			// An empty list uses the page-wide IsBusy.
			if (this.Items.Count > 0)
			{
				ListViewLoading = true;
			}
			else
			{
				IsBusy = true;
			}
		}

		private void hideLoader()
		{
			// Both flags are cleared after success and failure alike, whichever one showLoader
			// set.
			IsBusy = false;
			ListViewLoading = false;
		}
		public override void OnPullToRefresh()
		{
			base.OnPullToRefresh();
			// Clearing first makes showLoader choose IsBusy and keeps page 1 from being appended
			// after the old rows.
			this.Items.Clear();
			this.GetWarranties(1);
		}

		protected override void OnPageChange(int nextPage)
		{
			base.OnPageChange(nextPage);
			GetWarranties(nextPage);
		}

		/// <summary>
		/// IServiceResponse callbacks passed as this to getAllWaranty. The awaited return value is
		/// used instead, so both are empty.
		/// </summary>
		public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
    }
}

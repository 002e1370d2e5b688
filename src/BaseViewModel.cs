/*
 * Base view model that raises INotifyPropertyChanged for busy, error, title, count, refresh and
 * network state, and follows connectivity from construction on. IsBusyOrHasError and HasError are
 * computed from IsBusy and Error, so their notifications are raised from those setters. Subclasses
 * hook in by overriding OnPullToRefresh, OnPageChange and OnNetworkConnectionResume, which the
 * refresh command, paging command and connectivity handler call. kvpForApiUrl is a per-instance
 * map that derived models fill with URL placeholder values before service calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace Rendator
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy;
        private string title;
        private int count;
        private bool isNetworkConnectionLost;
        private string error;
        private bool isRefreshing;
        public Dictionary<String, String> kvpForApiUrl = new Dictionary<String, String>();

        public BaseViewModel()
        {
            // Count starts at -1 rather than the default 0, and because the values differ this
            // raises a Count notification.
            Count = -1;
            Error = null;
            // The network state is read once here; after that only the ConnectivityChanged event
            // updates it.
            IsNetworkConnectionLost = !CrossConnectivity.Current.IsConnected;
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
        }

        public bool IsBusy
        {
            get { return isBusy; }

            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;

                // IsBusyOrHasError depends on isBusy, so it is notified together with IsBusy.
                OnPropertyChanged("IsBusyOrHasError");
                OnPropertyChanged("IsBusy");
            }
        }

        public virtual string Title
        {
            get { return title; }

            set
            {
                if (String.Equals(title, value, System.StringComparison.Ordinal))
                    return;

                title = value;

                OnPropertyChanged("Title");
            }
        }

        public virtual int Count
        {
            get { return count; }

            set
            {
                if (count == value)
                    return;

                count = value;

                OnPropertyChanged("Count");
            }
        }

        public bool IsNetworkConnectionLost
        {
            get { return isNetworkConnectionLost; }

            set
            {
                if (isNetworkConnectionLost == value)
                    return;

                isNetworkConnectionLost = value;

                OnPropertyChanged("IsNetworkConnectionLost");
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(Error); }

            // The setter stores nothing: HasError always reflects Error, and assigning a value
            // different from the computed one only re-raises the notifications.
            set
            {
                if (HasError == value)
                    return;

                OnPropertyChanged("IsBusyOrHasError");
                OnPropertyChanged("HasError");
            }
        }

        public bool IsBusyOrHasError
        {
            get { return IsBusy || HasError; }

            set
            {
                if (IsBusyOrHasError == value)
                    return;

                OnPropertyChanged("IsBusyOrHasError");
            }
        }

        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsNetworkConnectionLost = !e.IsConnected;
            // OnNetworkConnectionResume runs only when the connection comes back and the app
            // reports an access token; without a token the resume hook is skipped.
            if (e.IsConnected && App.CurrentApp.IsAccessTokenAvailable)
            {
                OnNetworkConnectionResume();
            }
        }

        /// <summary>
        /// Default / fast delay for auto reloading UI for data
        /// (mostly useful to fill in the UI controls bound to
        /// the properties of this ViewModel object)          
        /// </summary>
        public void LazyLoad()
        {
            // Hops to the main thread and holds IsBusy true for 500 ms, giving bound controls a
            // busy-to-idle change to react to.
            Device.BeginInvokeOnMainThread(() => { LazyLoadTrigger(500); });
        }

        public void LazyLoad(short delay)
        {
            Device.BeginInvokeOnMainThread(() => { LazyLoadTrigger(delay); });
        }

        /// <summary>
        /// If IsBusy was already true the first assignment raises nothing, and the closing false
        /// still clears it after the delay.
        /// </summary>
        private async Task LazyLoadTrigger(short delay)
        {
            IsBusy = true;
            await Task.Delay(delay);
            IsBusy = false;
        }

        /// <summary>
        /// Check User NV storage and repopulate Logged In User from there.
        /// </summary>
        public async Task FillUserData()
        {
            // The cached user is read from device storage under a fixed key; a non-empty value is
            // parsed instead of calling the profile service.
            var userRaw = DeviceUtils.GetString("RPqHVwNHvUGX7z5v");
            // LoggedInUser is replaced with a fresh User first, so if the profile call fails it
            // stays an empty User rather than the previous one.
            App.LoggedInUser = new User();
            if (!String.IsNullOrEmpty(userRaw))
            {
                App.LoggedInUser.Parse(userRaw);
            }
            else
            {
                //  Load user from API service call
                ProfileService profileServiceObject = new ProfileService();
                DataTransferObject<ProfileModel> result = await profileServiceObject.GetData(null);
                if (result.IsSuccess)
                {
                    App.LoggedInUser.Set(result.Data);
                }
            }
        }

        public string Error
        {
            get { return error; }

            set
            {
                if (String.Equals(error, value, StringComparison.Ordinal))
                    return;

                error = value;

                OnPropertyChanged("HasError");
                OnPropertyChanged("IsBusyOrHasError");
                OnPropertyChanged("Error");
            }
        }

        protected virtual void ShowError(Error error)
        {
            // Errors with code 599 are not shown in a dialog; every other code shows its message
            // under the error title.
            if (error.Code != 599)
            {
                DialogUtils.instance().show(AppResources.MODAL_TITLE_ERROR, error.Message);
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }

            set
            {
                if (isRefreshing == value)
                    return;

                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ICommand OnRefresh
        {
            get
            {
                // A new Command is built on each read; IsRefreshing is reset before
                // OnPullToRefresh runs, so the pull indicator stops at once.
                return new Command(() =>
                {
                    IsRefreshing = false;
                    OnPullToRefresh();
                });
            }
        }

        public virtual void OnPullToRefresh()
        {
        }

        public ICommand OnPaging
        {
            get
            {
                return new Command((nextPage) =>
                {
                    // The command parameter is unboxed to Int32, so a parameter that is not a
                    // boxed int, such as a string page number, throws InvalidCastException.
                    OnPageChange((Int32)nextPage);
                });
            }
        }

        protected virtual void OnPageChange(int nextPage)
        {
        }

        protected virtual void OnNetworkConnectionResume()
        {
        }

        //---------------------------------------------------------------
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            // Copying the handler to a local keeps a subscriber removed between the null check and
            // the call from causing a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

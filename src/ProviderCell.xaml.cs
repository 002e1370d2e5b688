using System;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A service provider's card: name, address, phone, open status and hours, with select and
    /// active-cases buttons. Its binding context is the ServiceProvider.
    /// </summary>
    public partial class ProviderCell : StackLayout
    {
        /// <summary>
        /// Shared by every card; the page showing cards sets it while visible.
        /// </summary>
        public static IServiceProviderSelector Listener;

        public ProviderCell()
        {
            InitializeComponent();
        }

        public void shouldHideOpeningHours()
        {
            openingHours.IsVisible = false;
        }

        public void slideDown()
        {
            details.IsVisible = false;
        }

        public void slideUp()
        {
            details.IsVisible = true;
        }

        void OnOpeningHoursTapped(object sender, EventArgs e)
        {
            openingHours.IsVisible = !openingHours.IsVisible;
        }

        void OnSelectClicked(object sender, EventArgs e)
        {
            Listener?.onServiceProviderSelected(BindingContext as ServiceProvider, sender);
        }

        void OnActiveCasesClicked(object sender, EventArgs e)
        {
            Listener?.onActiveCasesClicked(BindingContext as ServiceProvider, sender);
        }

        /// <summary>
        /// Dials the provider's phone, then tells the listener.
        /// </summary>
        void OnPhoneNumberClicked(object sender, EventArgs e)
        {
            var provider = BindingContext as ServiceProvider;
            if (!string.IsNullOrEmpty(provider?.Phone))
            {
                Device.OpenUri(new Uri("tel:" + provider.Phone));
            }
            Listener?.onPhoneNumberClicked(sender);
        }
    }
}

using System;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A row of the service provider list. Its binding context is the ServiceProvider.
    /// </summary>
    public partial class ProviderListCell : StackLayout
    {
        /// <summary>
        /// Shared by every row; the list page sets it.
        /// </summary>
        public static IServiceProviderSelector Listener;

        public ProviderListCell()
        {
            InitializeComponent();
        }

        void OnSelectClicked(object sender, EventArgs e)
        {
            Listener?.onServiceProviderSelected(BindingContext as ServiceProvider, sender);
        }
    }
}

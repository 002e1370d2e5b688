using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// An asset's details in a case: year, make, model, mileage, and the VIN when asked for.
    /// Its binding context is the Asset.
    /// </summary>
    public partial class AssetCell : StackLayout
    {
        public AssetCell()
        {
            InitializeComponent();
        }

        public void ShouldShowVin()
        {
            vinLabel.IsVisible = true;
        }
    }
}

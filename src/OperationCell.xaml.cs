using System;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A scheduled maintenance row of the asset overview. Its binding context is the Opeartion.
    /// </summary>
    public partial class OperationCell : StackLayout
    {
        /// <summary>
        /// Shared by every row; the asset overview sets it.
        /// </summary>
        public static OnOpearationCellListener onOpearationCellListener;

        public OperationCell()
        {
            InitializeComponent();
        }

        void OnEditClicked(object sender, EventArgs e)
        {
            onOpearationCellListener?.OnOpeationEditClicked(BindingContext as Opeartion);
        }
    }
}

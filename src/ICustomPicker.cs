/*
 * Callback raised when the selected item of a picker changes.
 */
using Xamarin.Forms;

namespace Rendator
{
    public interface ICustomPicker
    {
        void OnCustomPickerItemChanged(Picker picker);
    }
}

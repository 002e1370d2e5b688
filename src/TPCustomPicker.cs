/*
 * Holds one TPMultiLinePicker in a stack, mirrors its title, adds items to it and reports each
 * selection change to an ICustomPicker listener, along with the picker.
 */
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A picker with a title, which tells its listener when the choice changes.
    /// </summary>
    public class TPCustomPicker : StackLayout
    {
        public TPCustomPicker()
        {
            Picker = new TPMultiLinePicker();
            // Listener is read at each change, so a listener set after construction is still told.
            Picker.SelectedIndexChanged += (sender, e) => Listener?.OnCustomPickerItemChanged(Picker);
            Children.Add(Picker);
        }

        public TPMultiLinePicker Picker { get; }

        public ICustomPicker Listener { get; set; }

        public string Title
        {
            get { return Picker.Title; }
            set { Picker.Title = value; }
        }

        public void AddItems(params string[] items)
        {
            foreach (var item in items)
            {
                Picker.Items.Add(item);
            }
        }
    }
}

/*
 * A grid control where the user picks a group and then ticks that group's recipients. It forwards
 * search text, group taps, select-all and checkbox toggles to an `INoteViewSelectionMode`
 * listener, which owns the selection state. The header checkbox is kept in step with the value the
 * listener returns. A limit check undoes or blocks a tick that would go too far, and shows an
 * error.
 */
using Rendator.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class NoteViewSelectionMode : Grid
    {
        INoteViewSelectionMode listener;
        private Group selectedGroup;
        public NoteViewSelectionMode()
        {
            InitializeComponent();
            // Each text change is passed to the listener on the main thread, carrying the new
            // text.
            receipientEntry.TextChanged += (sender, e) =>{
                Device.BeginInvokeOnMainThread(() => {
                                                Listener.OnSearchEntryTextChanged(e.NewTextValue);
                });
            };

            // Both lists are sized from the screen height, minus fixed offsets for the surrounding
            // layout.
            listGroups.HeightRequest = DeviceUtils.GetScreenHeight() - 170;
            recipientsListView.HeightRequest = DeviceUtils.GetScreenHeight() - 270;
        }

        public INoteViewSelectionMode Listener
        {
            get { return listener; }
            set
            {
                if (object.Equals(listener, value))
                    return;
                listener = value;
                OnPropertyChanged("Listener");
            }
        }

        void OnAllGroupsSelection(object sender, ItemTappedEventArgs e)
        {
            
            // Taps on a null or disabled group are ignored.
            if((e.Item == null) || (((Group)e.Item).IsDisabled)) {
                return;
            }
            // Clears any earlier search and puts the cursor in the entry before the new group
            // loads.
            receipientEntry.Text = String.Empty;
            receipientEntry.Focus();

            if (Listener != null)
            {
                Group item = (Group)e.Item;
                // The group is reset before it is stored and handed to the listener, so it starts
                // with no ticks.
                item.reset();
                selectedGroup = item;
                Listener.OnAllGroupsSelection(item);
                if ((item != null) && (item.HasRecipeints()))
                {
                    // Scrolls the list back to the group's first member.
                    ScrollRecipientsListToItem(item.Recepients[0]);
                }
            }
        }

        void ScrollRecipientsListToItem(Object item)
        {
            // Nothing is scrolled when the list is empty.
            if(recipientsListView.Count == 0) {
                return ;
            }
            // The first action runs on iOS: it waits 50 ms, then jumps to the item without
            // animation. The second runs on Android: it animates until the item is visible.
            Device.OnPlatform(async () =>
            {
                await Task.Delay(50);
                recipientsListView.ScrollTo(item, ScrollToPosition.Start, false);
            }, (() =>
            {
                recipientsListView.ScrollTo(item, ScrollToPosition.MakeVisible, true);
            }));
        }

        void OnToggleRecepients(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                // The listener's return value decides whether the keyboard stays hidden. If not,
                // focus returns to the entry.
                bool shouldHideKeyboard = Listener.OnToggleRecepientsList();
                SetCheckboxValueForAll(Listener.OnCheckboxToggle());
                if (!shouldHideKeyboard)
                {
                    receipientEntry.Focus();
                }
            }
        }
        void OnSelectAllButtonClick(object sender, EventArgs e)
        {
            if(selectedGroup == null) {
                // If no group was tapped, the view model's group-for-edit is used.
                selectedGroup = (BindingContext as ComposeNoteViewModel).SelectedGroupForEdit;
            }
            if (selectedGroup != null) {
                // Blocks the action when the shown list has more than 15 members, or when the
                // listener reports that adding the unticked ones would pass the limit. For
                // example, with 12 shown and 4 selected, it asks about 8 more.
                if (selectedGroup.Recepients.Count > 15 || Listener.IsMaxLimitReached(selectedGroup.Recepients.Count-selectedGroup.SelectedRecepientsCount, true))
                {
                    DialogUtils.instance().show(string.Empty, AppResources.ERROR_NEW_NOTE);
                    return ;
                }
            }
            bool value = checkboxForSelectAll.Checked;
            // The header checkbox is flipped, and the listener gets the same new value.
            SetCheckboxValueForAll(!value);
            if (Listener != null)
            {
                Listener.OnSelectAllRecepient(!value);
            }
        }

        public void ResetAllCheckbox() {
            checkboxForSelectAll.Checked = false;
        }

        public void SetCheckboxValueForAll(bool value) {
            checkboxForSelectAll.Checked = value;
        }

        void OnCheckboxToggle(object sender, EventArgs e)
        {
            ((Recepient)((View)sender).BindingContext).CheckboxToggle();
            // After the tapped recipient's pending tick is toggled, the header checkbox takes the
            // value returned by the listener.
            SetCheckboxValueForAll(Listener.OnCheckboxToggle());

            if(selectedGroup == null) {
                selectedGroup = (BindingContext as ComposeNoteViewModel).SelectedGroupForEdit;
            }

            if(selectedGroup != null) {
                // If more than 15 are now selected, or the listener reports the limit is reached,
                // an error is shown. The same recipient is toggled back and the header refreshed,
                // which undoes the tap.
                if (selectedGroup.SelectedRecepientsCount > 15 || Listener.IsMaxLimitReached(selectedGroup.SelectedRecepientsCount, false))
                {
                    DialogUtils.instance().show(string.Empty, AppResources.ERROR_NEW_NOTE);
                    ((Recepient)((View)sender).BindingContext).CheckboxToggle();
                    SetCheckboxValueForAll(Listener.OnCheckboxToggle());
                }
            }
        }

        public void ClearSearchEntry()
        {
            receipientEntry.Text = String.Empty;
        }
    }
}

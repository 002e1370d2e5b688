/*
 * Models one recipient group for a selection screen and tracks which members are picked. Members
 * are kept twice: a full list that is never filtered, and `Recepients`, which a search can narrow
 * to a subset holding the same objects. Each member has a pending tick (`IsSoftSelected`) and a
 * committed tick (`IsSelected`). Callers change pending ticks, then either commit them with
 * `ForceUpdateRecipients` or undo them with `RolebackRecepients`, and call `UpdateRecepients` to
 * rebuild `SelectedRecepients` and the count shown in the title. Derived display properties raise
 * their own change notices whenever the values they depend on change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Rendator.Converter;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Rendator
{
    public class Group : BaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// The full member list, filled only by `AddRecepient`. Commit, rollback and rebuild all
        /// work from this list, so members hidden by a search are still counted.
        /// </summary>
        List<Recepient> keepRecepients = new List<Recepient>();
        IGroup listener;
        string title;
        bool isSelected;
        bool isSelectedForEdit;
        bool isDisabled;
        int groupId;
        ObservableCollection<Recepient> recepients;
        ObservableCollection<Recepient> selectedRecepients;
        int selectedRecepientsCount;

        public Group()
        {
            SelectedRecepientsCount = 0;
            SelectedRecepients = new ObservableCollection<Recepient>();
        }

        /// <summary>
        /// Setting a new listener also announces `OnGroupSelection` and `OnGroupDelete`, so bound
        /// views fetch fresh commands.
        /// </summary>
        public IGroup Listener
        {
            get { return listener; }
            set
            {
                if (object.Equals(listener, value))
                    return;
                listener = value;
                OnPropertyChanged("OnGroupSelection");
                OnPropertyChanged("OnGroupDelete");
                OnPropertyChanged("Listener");
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                // `TitleWithCount` and `TitleWidth` are computed from `Title`, so both are
                // announced with it.
                OnPropertyChanged("TitleWithCount");
                OnPropertyChanged("TitleWidth");
                OnPropertyChanged("Title");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsSelectedForEdit
        {
            get { return isSelectedForEdit; }
            set
            {
                if (isSelectedForEdit == value)
                    return;
                isSelectedForEdit = value;
                // The mask image and the highlight colour both depend on this flag, so they are
                // announced whenever it changes.
                OnPropertyChanged("RightMaskSource");
                OnPropertyChanged("BackgroundColorForHighlight");
                OnPropertyChanged("IsSelectedForEdit");
            }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                if (isDisabled == value)
                    return;
                isDisabled = value;
                OnPropertyChanged("Opacity");
                OnPropertyChanged("IsDisabled");
            }
        }

        /// <summary>
        /// A disabled group is drawn at 0.3 opacity and an enabled one at full opacity.
        /// </summary>
        public double Opacity
        {
            get
            {
                if (IsDisabled)
                {
                    return 0.3;
                }
                return 1.0;
            }
        }

        public int GroupId
        {
            get { return groupId; }
            set
            {
                if (groupId == value)
                    return;
                groupId = value;
                OnPropertyChanged("GroupId");
            }
        }

        public string RightMaskSource
        {
            get
            {
                if (IsSelectedForEdit)
                    return "right_round_mask_with_cross.png";
                
                return "right_round_mask.png";
                
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        public Color BackgroundColorForHighlight
        {
            get
            {
                // Picks one of two fixed hex colours, depending on whether the group is selected
                // for edit.
                if (IsSelectedForEdit)
                    return Color.FromHex("#D8D7D7");
                else
                {
                    return Color.FromHex("#f5f5f5");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Recepient> Recepients
        {
            get { return recepients; }
            set
            {
                if (object.Equals(recepients, value))
                    return;
                recepients = value;
                OnPropertyChanged("Recepients");
            }
        }

        /// <summary>
        /// Only the members currently in Recepients are touched, so members hidden by a search keep
        /// their pending tick. A group without a recipient list is left as it is.
        /// </summary>
        public void SelectAllRecepient(bool value)
        {
            // `All` serves as a loop here. The lambda always returns true, so every shown member
            // is visited.
            Recepients?.All(Recepient =>
            {
                Recepient.IsSoftSelected = value;
                return true;
            });
        }

        public string TitleWithCount
        {
            get
            {
                // For example, title "Marketing Department" with count 3 gives "Marketing
                // Department (3)", which is 24 characters. On an Android phone that becomes
                // "Marketing" + "..." + "tment (3)", which is 21 characters.
                string resultTitle = string.Format("{0} ({1})", Title, SelectedRecepientsCount);
                // The length is above 18 here, so both 9-character substrings are in range.
                if (resultTitle.Length > 18)
                {
                    if (Device.Idiom != TargetIdiom.Tablet)
                    {
                        if (DeviceUtils.GetOS().Equals("ANDROID"))
                        {
		                    resultTitle = resultTitle.Substring(0, 9) + "..." + resultTitle.Substring(resultTitle.Length - 9, 9);
                        }
                    }
                }
                return resultTitle;
            }
        }

        public double TitleWidth
        {
            get
            {
                if (Device.Idiom != TargetIdiom.Tablet)
                {
                    if (DeviceUtils.GetOS().Equals("ANDROID"))
                    {
                        // The width is three characters more than the title, at 6 units each. For
                        // the 21-character example above, (21 + 3) * 6 = 144.
                        return (TitleWithCount.Length + 3) * 6;
                    }
                }
                // Tablets and non-Android devices get -1.
                return -1;
            }
        }

        public bool HasRecipeints()
        {
            return ((Recepients != null) && (Recepients.Count > 0));
        }

        /// <summary>
        /// Returns false for an empty list, so an empty group never counts as fully selected. Only
        /// the list currently shown is looked at.
        /// </summary>
        public bool HasAllItemsSelcted()
        {
            if (Recepients.Count == 0)
                return false;
            // Only pending ticks are checked; committed ticks are ignored.
            return Recepients.All(x => x.IsSoftSelected);
        }

        public System.Collections.ObjectModel.ObservableCollection<Recepient> SelectedRecepients
        {
            get { return selectedRecepients;}
            set
            {
                if (object.Equals(selectedRecepients, value))
                    return;
                selectedRecepients = value;
                OnPropertyChanged("SelectedRecepients");
            }
        }

        public int SelectedRecepientsCount
        {
            get { return selectedRecepientsCount; }
            set
            {
                if (selectedRecepientsCount == value)
                    return;
                selectedRecepientsCount = value;
                // The count is part of `TitleWithCount`, so the title and its width are announced
                // again.
                OnPropertyChanged("TitleWithCount");
                OnPropertyChanged("TitleWidth");
                OnPropertyChanged("SelectedRecepientsCount");
            }
        }

        /// <summary>
        /// Commits pending ticks by copying `IsSoftSelected` into `IsSelected` for every member,
        /// including those hidden by a search.
        /// </summary>
        public void ForceUpdateRecipients()
        {
           keepRecepients.All(Recepient =>
            {
                Recepient.IsSelected = Recepient.IsSoftSelected;
                return true;
            });
        }

        /// <summary>
        /// Undoes uncommitted changes by copying each member's committed tick back into its pending
        /// tick.
        /// </summary>
        public void RolebackRecepients()
        {
            foreach (Recepient recepient in keepRecepients)
            {
                recepient.IsSoftSelected = recepient.IsSelected;
            }
        }

        /// <summary>
        /// Rebuilds `SelectedRecepients` from the full list using pending ticks, then sets the
        /// count. Call it after ticks change so the title count matches.
        /// </summary>
        public void UpdateRecepients()
        {
            SelectedRecepients.Clear();
            foreach (Recepient recepient in keepRecepients)
            {
                if (recepient.IsSoftSelected)
                {
                    SelectedRecepients.Add(recepient);
                }
            }
            SelectedRecepientsCount = SelectedRecepients.Count;
        }

        public ICommand OnGroupSelection
        {
            get
            {
                // A new command is built on each read. `Listener` is read when the command runs,
                // so a missing listener makes a tap do nothing.
                return new Command(() =>
                {
                    if (Listener != null)
                    {
                        Listener.OnGroupSelection(this);
                    }
                });
            }
        }

        /// <summary>
        /// A null or empty argument returns before `UpdateRecepients`, so `SelectedRecepients` and
        /// the count are left unchanged.
        /// </summary>
        public void PreSelect(ObservableCollection<Recepient> selectedRecepients)
        {
            if ((selectedRecepients == null) || (selectedRecepients.Count == 0))
                return;
            
                foreach (Recepient recepient in selectedRecepients)
                {  
                    // Matching is done by `RecepientId` against the currently shown `Recepients`,
                    // not the full list. Ids with no match are skipped.
                    var matches =  Recepients.Where(x => x.RecepientId == recepient.RecepientId).ToList();
                    if((matches == null) || (matches.Count == 0)) {
                        continue;
                    }

                    var selectedRecepient = matches.ToArray()[0];
                    // Only the first match is ticked, and it is marked both pending and committed,
                    // so a later rollback keeps it.
                    selectedRecepient.IsSoftSelected = selectedRecepient.IsSelected = true;
                }
                // Rebuilt once, after all matches are ticked.
                UpdateRecepients();
        }

        public ICommand OnGroupDelete
        {
            get
            {
                return new Command(() =>
                {
                    if (Listener != null)
                    {
                        Listener.OnGroupDeletion(this);
                    }
                });
            }
        }

        public void AddRecepient(Recepient recepient)
        {
            // The shown list is created on first add.
            if (Recepients == null)
                Recepients = new ObservableCollection<Recepient>();


            Recepients.Add(recepient);
            // The same object goes into both lists, so a tick made through the filtered view is
            // seen by commit and rebuild.
            keepRecepients.Add(recepient);
        }

        /// <summary>
        /// Clears group flags, the selection and the visible members' pending ticks. Committed
        /// ticks are left as they are.
        /// </summary>
        public void reset()
        {
            IsSelectedForEdit = false;
            IsDisabled = false;
            IsSelected = false;
	       
            SelectedRecepientsCount = 0;
            if (SelectedRecepients != null)
            {
                SelectedRecepients.Clear();
            }
            // Only currently shown members are unticked (see `SelectAllRecepient`).
            SelectAllRecepient(false);
        }

        /// <summary>
        /// `Get` returns an empty string and `Set` ignores its input.
        /// </summary>
        public override string Get()
        {
            return String.Empty;
        }

        public override void Set(string input)
        {
        }

        public void Parse(JToken input)
        {
            Title = ParseUtils.StringValue(input, "title");
            // The key is read exactly as spelled, "recepeints".
            var recepients = input["recepeints"];
            foreach (var recipientDict in recepients.Children())
            {
                Recepient recepient = new Recepient();
                recepient.Parse(recipientDict);
                AddRecepient(recepient);
            }
        }

        public void Parse(IGrouping<string, Recipient> items)
        {
            Title = items.Key;
            // The group id is taken from the first item in the grouping.
            GroupId = items.FirstOrDefault().group.id;
            
            foreach (var recipient in items)
            {
                Recepient recepient = new Recepient();
                recepient.Parse(recipient);
                AddRecepient(recepient);
            }
        }

        public int GetSearchFilterRecepients(string text)
        {
            // The shown list is always replaced with a new collection, so bound views get a change
            // notice.
            Recepients = new System.Collections.ObjectModel.ObservableCollection<Recepient>();

            if (text.Equals(String.Empty))
            {
                // Empty text restores a copy of the full list, in its original order.
                Recepients = (new System.Collections.ObjectModel.ObservableCollection<Recepient>(keepRecepients));
                return Recepients.Count();
            }

            foreach (var recepient in keepRecepients)
            {
                // The match is a case-insensitive substring test on `Name`: "an" matches both
                // "Ann" and "Dan". The count of matches is returned.
                if (recepient.Name.ToLower().Contains(text.ToLower()))
                    Recepients.Add(recepient);
            }

            return Recepients.Count();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed on another thread
            // cannot make the call hit null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Models one recipient with a committed tick (`IsSelected`) and a pending tick (`IsSoftSelected`).
 * Checkbox bindings read the pending tick through `CheckboxSource`. Every setter returns early
 * when the value is unchanged, so change notices fire only on real changes. It can be filled from
 * JSON or from a `Recipient` object, and both paths clear both ticks.
 */
using System;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using Rendator.Converter;
using Xamarin.Forms;

namespace Rendator
{
    public class Recepient : BaseEntity, INotifyPropertyChanged
    {
        private string name;
        private string title;
        private bool isSelected;
        private bool isSoftSelected;
        private int recepientId;
        private int recepientGroupId;

        public Recepient()
        {
        }

        public string Name
        {
            get { return name; }
            set
            {
                // Strings are compared ordinally, so a change of case alone counts as a change.
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged("Name");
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

        /// <summary>
        /// The pending tick, which is changed by toggling and by select-all. It becomes
        /// `IsSelected` only when the owning group commits.
        /// </summary>
        public bool IsSoftSelected
        {
            get { return isSoftSelected; }
            set
            {
                if (isSoftSelected == value)
                    return;
                isSoftSelected = value;
                // `CheckboxSource` is derived from this flag, so it is announced first for bound
                // checkboxes.
                OnPropertyChanged("CheckboxSource");
                OnPropertyChanged("IsSoftSelected");
            }
        }

        public int RecepientId
        {
            get { return recepientId; }
            set
            {
                if (recepientId == value)
                    return;
                recepientId = value;
                OnPropertyChanged("RecepientId");
            }
        }

        public int RecepientGroupId
        {
            get { return recepientGroupId; }
            set
            {
                if (recepientGroupId == value)
                    return;
                recepientGroupId = value;
                OnPropertyChanged("RecepientGroupId");
            }
        }

        public bool CheckboxSource
        {
            get { return IsSoftSelected;}
        }

        /// <summary>
        /// Flips only the pending tick; the committed tick is untouched.
        /// </summary>
        public void CheckboxToggle()
        {
            IsSoftSelected = !IsSoftSelected;
        }

        /// <summary>
        /// Reads only "name" and "title"; `RecepientId` and `RecepientGroupId` keep their current
        /// values.
        /// </summary>
        public void Parse(JToken input)
        {
            Name = ParseUtils.StringValue(input, "name");
            Title = ParseUtils.StringValue(input, "title");
            IsSelected = false;
            IsSoftSelected = false;
        }

        public void Parse(Recipient input)
        {
            // The name is built as first name, one space, then last name.
            Name = input.user.firstName + " " + input.user.lastName;
            Title = string.Format("{0}", input.user.email);
            IsSelected = false;
            IsSoftSelected = false;
            // The id is used by `Group.PreSelect` to match recipients, and the group id records
            // which group the recipient came from.
            RecepientId = input.user.id;
            RecepientGroupId = input.group.id;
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

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

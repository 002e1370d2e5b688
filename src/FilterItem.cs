/*
 * Holds one selectable option of a filter together with its selection flags, and raises change
 * notifications so bound views refresh. IsSelected is the live state, IsApplied the state last
 * applied, and IsSelectedByDefault the state restored on a non-clearing reset. Toggling through
 * the command flips IsSelected and then tells the owning listener, which rebuilds its summary
 * text. SetSelection preselects the item whose text matches the current theme's name.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;

using Xamarin.Forms;

namespace Rendator
{
	public class FilterItem : INotifyPropertyChanged
	{
		/// <summary>
		/// Set by SearchFilter.Parse to the owning filter; it is called after each toggle so the
		/// owner can add or remove this item's Value.
		/// </summary>
		public IFilterItem Listener;
		string value;
		bool isApplied;
		bool isSelected;
		bool isSelectedByDefault;

		#region Property
		public FilterItem () {
		}

		public string Value {
			get {
				return value;
			}
			set {
				// The comparison ignores case, so changing "abc" to "ABC" keeps the old text and
				// raises nothing.
				if (string.Equals (this.value, value, StringComparison.InvariantCultureIgnoreCase))
					return;

				this.value = value;
				OnPropertyChanged ("Value");
			}
		}

		public bool IsApplied {
			get {
				return isApplied;
			}
			set {
				if (isApplied == value)
					return;

				isApplied = value;
				OnPropertyChanged ("IsApplied");
			}
		}
		
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				if (isSelected == value)
					return;

				isSelected = value;
				// ImageSource is computed from IsSelected, so its binding must be told to re-read
				// it whenever selection changes.
				OnPropertyChanged ("ImageSource");
				OnPropertyChanged ("ToggleSelection");
				OnPropertyChanged ("IsSelected");
			}
		}
		public bool IsSelectedByDefault {
			get {
				return isSelectedByDefault;
			}
			set {
				if (isSelectedByDefault == value)
					return;

				isSelectedByDefault = value;
				OnPropertyChanged ("IsSelectedByDefault");
			}
		}
		#endregion

		#region ImageSource
		public string ImageSource {
			get {
				if (IsSelected)
					return "check.png";
				return "uncheck.png";
			}
		}
		#endregion
		#region Commands
		#region ToggleSelection Command
		public ICommand ToggleSelection {

			get {
				// Each get returns a new Command. The flip must happen before the listener call,
				// because the listener reads IsSelected to decide between adding and removing
				// Value.
				return new Command (() => {
					IsSelected = !IsSelected;
					if (Listener != null) {
						Listener.OnItemSelectionChange (this);
					}
				});
			}
		}
		#endregion
		#endregion
		#region selection implementation
		/// <summary>
		/// Under either of the two theme types, the item is selected when its Value equals that
		/// theme's resource text, compared in lower case. The result is also copied into
		/// IsSelectedByDefault and IsApplied so a Reset(false) restores it. Under any other theme,
		/// or with no theme, nothing changes.
		/// </summary>
		public void SetSelection ()
		{
			if (App.Theme != null && App.Theme.GetType () == typeof(EllazoTheme)) {
				
				IsSelected = Value.ToLowerInvariant().Equals (Rendator.Resources.AppResources.ELLAZO.ToLowerInvariant());
				var selection = IsSelected;
				IsSelectedByDefault = selection;
				IsApplied = selection;

			} else if (App.Theme != null && App.Theme.GetType () == typeof(TorronixTheme)) {
				
				IsSelected = Value.ToLowerInvariant().Equals (Rendator.Resources.AppResources.TORRONIX.ToLowerInvariant());
				var selection = IsSelected;
				IsSelectedByDefault = selection;
				IsApplied = selection;

			}
		}

		#endregion

		#region INotifyPropertyChanged implementation
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged (string propertyName)
		{
			// Copying to a local means an unsubscribe between the null check and the call cannot
			// leave a null delegate to invoke.
			var handler = PropertyChanged;
			if (handler != null) {
				handler (this, new PropertyChangedEventArgs (propertyName));
			}
		}
		#endregion
	}
}

/*
 * Represents one navigation menu entry with a bindable title, icon, target page type and selection
 * state. Setting IsSelected raises its own notification and then recomputes BackgroundColor and
 * Opacity, which raise their own notifications. Every setter returns early when the value is
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace Rendator
{
	public class MasterPageItem : INotifyPropertyChanged
	{
		string title;

		string iconSource;

		Type targetType;

		bool isSelected;

		Color backgroundColor;

		double opacity;

		public MasterPageItem()
		{
			// isSelected is already false here, so this setter returns early. The explicit
			// SetSelectedState call is what sets the unselected look: transparent background and
			// opacity 0.5.
			IsSelected = false;
			SetSelectedState();
		}

		public string Title
		{
			set
			{
				if (String.Equals(title, value, StringComparison.Ordinal))
					return;

				title = value;
				OnPropertyChanged();
			}
			get { return title; }
		}

		public string IconSource
		{
			set
			{
				if (String.Equals(iconSource, value, StringComparison.Ordinal))
					return;

				iconSource = value;
				OnPropertyChanged();
			}
			get { return iconSource; }
		}

		public Type TargetType
		{
			set
			{
				if (Object.Equals(targetType, value))
					return;

				targetType = value;
				OnPropertyChanged();
			}
			get { return targetType; }
		}

		public bool IsSelected
		{
			set
			{
				if (isSelected == value)
					return;

				isSelected = value;
				OnPropertyChanged();
				// Runs after the IsSelected notification, so listeners see the selection change
				// before the colour and opacity change.
				SetSelectedState();
			}
			get { return isSelected; }
		}

		private void SetSelectedState()
		{
			if (IsSelected)
			{
				Color selectedColor = Color.FromHex(Theme.NavBarItemSelected);
				// On Android or the Ellazo theme, the theme colour is used unchanged; on other
				// platforms it is lightened by 0.05 luminosity.
				BackgroundColor = Device.OS == TargetPlatform.Android || App.ThemeType == Enum.ThemeType.Ellazo ? selectedColor : selectedColor.AddLuminosity(0.05);
				Opacity = 1;
			}
			else
			{
				BackgroundColor = Color.Transparent;
				Opacity = 0.5;
			}
		}

		public Color BackgroundColor
		{
			set
			{
				if (Equals(backgroundColor, value))
					return;

				backgroundColor = value;
				OnPropertyChanged();
			}
			get { return backgroundColor; }
		}

		public double Opacity
		{
			set
			{
				if (opacity == value)
					return;

				opacity = value;
				OnPropertyChanged();
			}
			get { return opacity; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling property's name, so the setters call this without
		/// arguments.
		/// </summary>
		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged == null)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

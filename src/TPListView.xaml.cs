/*
 * A recycling ListView that loads pages on demand. When the row for the last loaded item is set up
 * and TotalCount is still above Count, it runs PageCommand with the next page number. Count,
 * CurrentPage, PageCommand and Loading bind two-way so a view model can report progress.
 * Pull-to-refresh resets CurrentPage to 1, and Loading shows or hides a StackLayout footer.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Rendator
{
    public partial class TPListView : ListView 
    {
		public static readonly BindableProperty TotalCountProperty = BindableProperty.Create(
				propertyName: nameof(TotalCount),
				returnType: typeof(int),
				declaringType: typeof(TPListView),
				defaultValue: 0,
				defaultBindingMode: BindingMode.OneWay
			);

		/// <summary>
		/// Compared with the row index in SetupContent to find the last loaded row.
		/// </summary>
		public static readonly BindableProperty CountProperty = BindableProperty.Create(
			propertyName: nameof(Count),
			returnType: typeof(int),
			declaringType: typeof(TPListView),
			defaultValue: 0,
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty CurrentPageProperty = BindableProperty.Create(
			propertyName: nameof(CurrentPage),
			returnType: typeof(int),
			declaringType: typeof(TPListView),
			defaultValue: 1,
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty PerPageProperty = BindableProperty.Create(
			propertyName: nameof(PerPage),
			returnType: typeof(int),
			declaringType: typeof(TPListView),
			defaultValue: 20
		);

		public static readonly BindableProperty PageCommandProperty = BindableProperty.Create(
			propertyName: nameof(PageCommand),
			returnType: typeof(ICommand),
			declaringType: typeof(TPListView),
			defaultBindingMode: BindingMode.TwoWay
		);

		public static readonly BindableProperty LoadingProperty = BindableProperty.Create(
			propertyName: nameof(Loading),
			returnType: typeof(bool),
			declaringType: typeof(TPListView),
			defaultValue: false,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: onLoadingChanged
		);

		/// <summary>
		/// With RecycleElement, cells are reused, and SetupContent runs for each row as it is
		/// shown.
		/// </summary>
		public TPListView () : base(ListViewCachingStrategy.RecycleElement)
		{
			InitializeComponent ();

			Refreshing += onRefresh;
		}

		void onRefresh (object sender, EventArgs e)
		{
			// After a refresh, the next page request is for page 2.
			CurrentPage = 1;
		}

		public int CurrentPage {
			get {
				return (int)GetValue(CurrentPageProperty);
			}

			set {
				if (CurrentPage == value)
					return;

				SetValue(CurrentPageProperty, value);
				OnPropertyChanged();
			}
		}

		public int TotalCount {
			get {
				return (int)GetValue(TotalCountProperty);
			}

			set {
				if (TotalCount == value)
					return;

				SetValue(TotalCountProperty, value);
				OnPropertyChanged();
			}
		}

		public int Count {
			get {
				return (int)GetValue(CountProperty);
			}

			set {
				if (Count == value)
					return;

				SetValue(CountProperty, value);
				OnPropertyChanged();
			}
		}

		public int PerPage {
			get {
				return (int)GetValue(PerPageProperty);
			}

			set {
				if (PerPage == value)
					return;

				SetValue(PerPageProperty, value);
				OnPropertyChanged();
			}
		}

		public ICommand PageCommand {
			get {
				return (ICommand)GetValue(PageCommandProperty);
			}

			set {
				if (Equals(PageCommand, value))
					return;

				SetValue(PageCommandProperty, value);
				OnPropertyChanged();
			}
		}

		public bool Loading {
			get {
				return (bool)GetValue(LoadingProperty);
			}

			set {
				if (Loading == value)
					return;

				SetValue(LoadingProperty, value);
				OnPropertyChanged();
			}
		}

		protected override void SetupContent (Cell content, int index)
		{
			base.SetupContent (content, index);
			// Example: TotalCount 45, Count 20, CurrentPage 1. When row index 19 is set up,
			// newPage is 2, and the command runs if CanExecute(2) is true and Loading is false.
			if(TotalCount > Count) {
				if (Count - 1 == index) {
					var newPage = CurrentPage + 1;

					// Loading stops a second request while a page is still being fetched.
					if(PageCommand .CanExecute(newPage) && CurrentPage < newPage && !Loading) {
						PageCommand.Execute(newPage);
					}
				}
			}
		}

		static void onLoadingChanged (BindableObject bindable, object oldValue, object newValue)
		{
			var listView = bindable as TPListView;
			if (listView == null)
				return;
			
			// The Footer must be a StackLayout; any other footer makes this cast throw.
			var footer = (StackLayout) listView.Footer;
			footer.IsVisible = (bool) newValue;
			// The footer is 40 units high while loading and collapses to 0 otherwise.
			footer.HeightRequest = (bool) newValue ? 40 : 0;
		}
	}
}

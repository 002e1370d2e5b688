/*
 * Code-behind for a map list cell laid out in XAML. It starts bound to itself; when its binding
 * context changes to a Case and DescriptionEllipsize is on, it writes a shortened description
 * straight into descriptionLabel. ComplaintLabel and UnitLabel expose the labels named in XAML.
 * Two bindable properties control the shortening, with a default length of 40.
 */
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    public partial class MapCaseCell : StackLayout
    {
        public MapCaseCell()
        {
            InitializeComponent();

            // Set the binding context for the first time.
            BindingContext = this;
        }

        public TPLabel ComplaintLabel
        {
            get
            {
                return complaintLabel;
            }

            set
            {
                // An equal value returns early, so PropertyChanged is not raised for it.
                if (Equals(complaintLabel, value))
                    return;

                complaintLabel = value;
                   OnPropertyChanged();
            }
        }


        public TPLabel UnitLabel
        {
            get
            {
                return unitLabel;
            }

            set
            {
                if (Equals(unitLabel, value))
                    return;
                unitLabel = value;
                OnPropertyChanged();
            }
        }


        public bool DescriptionEllipsize
        {
            get { return (bool)GetValue(DescriptionEllipsizeProperty); }
            set
            {
                if (DescriptionEllipsize == value)
                {
                    return;
                }

                SetValue(DescriptionEllipsizeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One-way, with no change callback, so turning this on later has no effect until the
        /// binding context changes again.
        /// </summary>
        public static readonly BindableProperty DescriptionEllipsizeProperty =
                   BindableProperty.Create(nameof(DescriptionEllipsize), typeof(bool), typeof(MapCaseCell),
                   default(bool), BindingMode.OneWay, propertyChanged: null);


        public int EllipsizeLength
        {
            get { return (int)GetValue(EllipsizeLengthProperty); }
            set
            {
                if (EllipsizeLength == value)
                {
                    return;
                }

                SetValue(EllipsizeLengthProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty EllipsizeLengthProperty =
                   BindableProperty.Create(nameof(EllipsizeLength), typeof(int), typeof(MapCaseCell), 40, BindingMode.OneWay);

        /// <summary>
        /// The flag is checked each time the context changes, so it must be set before the context
        /// is assigned.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (DescriptionEllipsize)
            {
                onDescritionEllipize();
            }

            base.OnBindingContextChanged();
        }

        private void onDescritionEllipize()
        {
            // Other contexts, including the cell itself as set in the constructor, are skipped.
            if (BindingContext != null && BindingContext is Case)
            {
                var data = BindingContext as Case;

                // Apply ellipsize to end of the description string
                descriptionLabel.Text = data.Description.Ellipsize(EllipsizeLength);
            }
        }
    }

}

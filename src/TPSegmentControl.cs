/*
 * Lays out one button per string in Segments in a horizontal row, and any change to the collection
 * rebuilds every button. A click stores that button's index as the selected segment, and
 * ValueChanged is raised only when the index differs.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A row of segments of which one is selected; choosing another raises ValueChanged.
    /// </summary>
    public class TPSegmentControl : StackLayout
    {
        /// <summary>
        /// Starts at 0, so choosing the first segment before any other raises no ValueChanged.
        /// </summary>
        int selectedSegment;

        public TPSegmentControl()
        {
            Orientation = StackOrientation.Horizontal;
            Segments.CollectionChanged += (sender, e) => AddSegments();
        }

        public ObservableCollection<string> Segments { get; } = new ObservableCollection<string>();

        public event EventHandler ValueChanged;

        public int SelectedSegment
        {
            get { return selectedSegment; }
            set
            {
                if (selectedSegment == value)
                    return;
                selectedSegment = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void AddSegments()
        {
            Children.Clear();
            for (int i = 0; i < Segments.Count; i++)
            {
                // Copies the loop variable so that each click handler keeps its own index instead
                // of sharing i, which ends at Segments.Count.
                var index = i;
                var segment = new Button { Text = Segments[i], HorizontalOptions = LayoutOptions.FillAndExpand };
                segment.Clicked += (sender, e) => SelectedSegment = index;
                Children.Add(segment);
            }
        }
    }
}

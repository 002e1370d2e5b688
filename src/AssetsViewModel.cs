/*
 * Holds a list of asset items and their count for data binding, titled from the TOTAL_ASSETS
 * resource. Each setter raises a change notification only when the value actually changes.
 */
using System.Collections.Generic;

using Rendator.Resources;

namespace Rendator
{
	public class AssetsViewModel : BaseViewModel
	{
		private List<Item> items;

		private int count;

		public AssetsViewModel()
		{
		}

		public override string Title
		{
			get { return AppResources.TOTAL_ASSETS; }
		}

		public List<Item> Items
		{
			get { return items; }
			set
			{
				// For a List this compares references, so assigning a new list with the same
				// contents still notifies.
				if (Equals(items, value))
					return;

				items = value;
				OnPropertyChanged();
			}
		}

		public override int Count
		{
			set
			{
				if (count == value)
					return;

				count = value;
				OnPropertyChanged();
			}
			get { return count; }
		}
	}
}
